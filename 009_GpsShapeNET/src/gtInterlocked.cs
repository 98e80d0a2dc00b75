/*
 * Static wrappers that atomically add or subtract one from a shared integer and return the
 * resulting value.
 */
namespace GpsShapeNET
{
    internal class gtInterlocked
    {
        public static int Increment(ref int v)
        {
            return System.Threading.Interlocked.Increment(ref v);
        }

        public static int Decrement(ref int v)
        {
            return System.Threading.Interlocked.Decrement(ref v);
        }
    }
}
