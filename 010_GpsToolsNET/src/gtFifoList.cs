/*
 * Keeps a queue of gtObject items on top of a gtLinkedList. Insert passes position -1 to the list.
 * Peek and Get read the list's First item, and Get then removes that item by its handle. Count and
 * GetLength return the same value.
 */
using System;

namespace GpsToolsNET
{
    class gtFifoList : gtObject
    {
        public gtFifoList()
        {
            m_linked_list = new gtLinkedList();
        }

        public override void Close()
        {
            m_linked_list.Close();
        }

        public void CloseItems()
        {
            m_linked_list.CloseItems();
        }

        public void Insert(gtObject obj)
        {
            m_linked_list.Insert(obj, -1);
        }

        public gtObject Peek(int index)
        {
            // The list index is one more than the argument, so Peek(0) asks GetByIndex for index
            // 1.
            return m_linked_list.GetByIndex(index + 1);
        }

        public gtObject Peek()
        {
            return m_linked_list.First();
        }

        public gtObject Get()
        {
            gtObject obj;

            obj = m_linked_list.First();
            // An empty list yields null, and nothing is removed.
            if (obj != null)
                m_linked_list.Remove(obj.GetHandle());

            return obj;
        }

        public int Count()
        {
            return m_linked_list.Count();
        }

        public int GetLength()
        {
            return m_linked_list.Count();
        }



        /********************
		*** MEMBER FIELDS ***
		********************/

        private gtLinkedList m_linked_list;
    }
}
