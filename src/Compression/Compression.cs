/*
 * Converts a byte array to or from its compressed form according to a CompressionTypes value.
 * DeflateCompressed and GZip run the bytes through a framework compression stream over a
 * MemoryStream. NoCompression and Raw return a copy, and any other value throws ArgumentException.
 * Both directions get their stream from Open.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Compression
{
    /// <summary>
    /// Compresses and decompresses blobs with .NET's Deflate and GZip streams; NoCompression and Raw pass the bytes through.
    /// </summary>
    public static class Compression
    {
        public static byte[] Compress(byte[] data, CompressionTypes compressionType)
        {
            // The null check comes before the switch, so a null blob returns null even for
            // Unknown, SuspectData or Invalid, which otherwise throw.
            if (data == null)
            {
                return null;
            }

            switch (compressionType)
            {
                case CompressionTypes.DeflateCompressed:
                case CompressionTypes.GZip:
                    using (MemoryStream output = new MemoryStream())
                    {
                        using (Stream compressor = Open(output, compressionType, CompressionMode.Compress))
                        {
                            compressor.Write(data, 0, data.Length);
                        }

                        // This runs only after the compressor is disposed, which is when it writes
                        // its final block (and, for GZip, the trailer). ToArray still works on the
                        // MemoryStream that disposal closed.
                        return output.ToArray();
                    }
                case CompressionTypes.NoCompression:
                case CompressionTypes.Raw:
                    // The result is a clone, so it never shares an array with the input.
                    return (byte[])data.Clone();
                default:
                    throw new ArgumentException("Cannot compress with compression type " + compressionType, "compressionType");
            }
        }

        public static byte[] Decompress(byte[] data, CompressionTypes compressionType)
        {
            if (data == null)
            {
                return null;
            }

            switch (compressionType)
            {
                case CompressionTypes.DeflateCompressed:
                case CompressionTypes.GZip:
                    using (MemoryStream output = new MemoryStream())
                    {
                        // Closing the decompressor also closes the MemoryStream over the input.
                        // Bytes that are not in the chosen format make CopyTo throw.
                        using (Stream decompressor = Open(new MemoryStream(data), compressionType, CompressionMode.Decompress))
                        {
                            decompressor.CopyTo(output);
                        }

                        return output.ToArray();
                    }
                case CompressionTypes.NoCompression:
                case CompressionTypes.Raw:
                    return (byte[])data.Clone();
                default:
                    throw new ArgumentException("Cannot decompress compression type " + compressionType, "compressionType");
            }
        }

        /// <summary>
        /// Every type other than GZip gets a DeflateStream. Both callers reach this method only for
        /// DeflateCompressed or GZip.
        /// </summary>
        private static Stream Open(Stream stream, CompressionTypes compressionType, CompressionMode mode)
        {
            if (compressionType == CompressionTypes.GZip)
            {
                return new GZipStream(stream, mode);
            }

            return new DeflateStream(stream, mode);
        }
    }
}
