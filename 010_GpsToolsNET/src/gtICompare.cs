namespace GpsToolsNET;

/// <summary>
/// The base comparer treats every pair as equal. Override Compare to get any ordering.
/// </summary>
internal class gtICompare
{
    public virtual int Compare(gtObject? obj1, gtObject? obj2)
    {
        return 0;
    }
}
