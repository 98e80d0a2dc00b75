/*
 * Base comparer whose Compare reports every pair of objects as equal unless a subclass overrides
 * it.
 */
namespace GpsShapeNET
{

    internal class gtICompare
    {
        public virtual int Compare(gtObject obj1, gtObject obj2)
        {
            return 0;
        }

    }
}
