/*
 * A mutable generic pair; the constructor sets both values, and both stay settable afterwards.
 */
namespace Encore.DataContainers
{
    public class EncorePair<TFirst, TSecond>
    {
        public EncorePair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public TFirst First { get; set; }

        public TSecond Second { get; set; }
    }
}
