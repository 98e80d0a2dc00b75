using System;

namespace GpsToolsNET;

/// <summary>
/// This is a doubly linked list node whose priority field carries the ordering value. next and prev
/// are null at the ends of the list.
/// </summary>
internal class gt_node
{
    public gt_node? next;

    public gt_node? prev;

    public gtObject? @object;

    public int priority;

    public void __dtor()
    {
        GC.SuppressFinalize(this);
    }
}
