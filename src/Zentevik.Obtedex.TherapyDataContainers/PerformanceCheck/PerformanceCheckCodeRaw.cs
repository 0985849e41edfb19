using System.Collections.Generic;

namespace Zentevik.Obtedex.TherapyDataContainers.PerformanceCheck
{
    /// <summary>
    /// One code of a device performance check as the device reported it.
    /// </summary>
    public class PerformanceCheckCodeRaw
    {
        public PerformanceCheckCodeRaw(byte codeNumber, byte sequence, List<byte> rawCode, string obfuscatedCode)
        {
            CodeNumber = codeNumber;
            Sequence = sequence;
            RawCode = rawCode;
            ObfuscatedCode = obfuscatedCode;
        }

        public byte CodeNumber { get; private set; }

        public byte Sequence { get; private set; }

        public List<byte> RawCode { get; private set; }

        public string ObfuscatedCode { get; private set; }
    }
}
