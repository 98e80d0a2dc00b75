/*
 * Implements a doubly linked list of reference-counted gtObject items, addressed by 1-based
 * position or by each item's handle. Insert adds a reference to what it stores, and Remove, Close
 * and Clear release it. Every accessor returning an item adds a reference the caller must release.
 * One cursor, m_current, serves First, Next, Prev, Last and Current. Lookups, Insert, Remove and
 * FindObject also move that cursor, so a walk with Next must not interleave them.
 */
using System.Runtime.InteropServices;

namespace GpsShapeNET
{
    internal class gtLinkedList : gtObject
    {
        private gt_node m_first ;
        private gt_node m_last ;
        private gt_node m_current ;
      
        /// <summary>
        /// Number of nodes, kept in step by Insert and Remove and reset by Close and Clear.
        /// </summary>
        private int m_count ;



        public override void Close()
        {
            // Saves the next link before each node is torn down, releases the node's item, and
            // finally resets the ends, cursor and count. Clear below has the same effect.
            gt_node temp ;
            temp = m_first ;
            if( temp != null )
            {
                while( temp != null )
                {
                    gt_node temp_move = temp.next ;
                    if( temp.@object != null )
                    {
                        if( temp.@object.ReleaseObject() == 0 )
                            temp.@object.__dtor();
                        temp.@object = null ;
                    }
                    
                    temp.__dtor();
                    temp = temp_move ;
                }

            }

            m_first = null ;
            m_last = null ;
            m_current = null ;
            m_count = 0 ;

        }
    
    
        public void Clear()
        {
            
            gt_node temp ;
            temp = m_first ;
            if( temp != null )
            {
                do {
                    if( temp.@object  != null )
                    {
                        if( temp.@object.ReleaseObject() == 0 )
                            temp.@object.__dtor();
                        temp.@object = null ;
                    }
                    
                    gt_node temp_move ;
                    temp_move = temp ;
                    temp = temp.next ;
                    temp_move.__dtor();
                    
                }while ( temp != null) ;
            }
            
            m_first = null ;
            m_last = null ;
            m_current = null ;
            
            m_count = 0 ;
        }
    
        /// <summary>
        /// Calls Close on every stored item while keeping the items in the list. Insert never
        /// stores null, so each node has an item.
        /// </summary>
        public void CloseItems() 
        {
            gt_node temp ;
            temp = m_first ;
            if(temp != null )
            {
                do{
                    temp.@object.Close() ;
                    temp = temp.next ;
                }while( temp != null ) ;
            }
        }
    
    
    
        [return:MarshalAs(UnmanagedType.U1)]
        public bool Remove(gtObject obj)
        {
            // Removal goes by handle, so the first node whose item shares obj's handle is removed,
            // and that item need not be obj itself.
            if(obj != null)
            {
                return Remove(obj.GetHandle());
                
            }
            
            return false ;
        }
        
        [return:MarshalAs(UnmanagedType.U1)]
        public bool Remove(int handle)
        {
            gt_node temp,temp1,temp2 ;
            // Only the first node with a matching handle is unlinked. Its neighbours are rejoined,
            // m_first or m_last moves when the node sat at an end, and removing an only node
            // empties the list.
            temp = m_get_node_by_handle(handle) ;
            if(temp != null)
            {
                temp2 = temp.next ;
                temp1 = temp.prev ;
                
                if( temp2 == null )
                {
                    if( temp1 == null )
                    {
                        m_first =null ;
                        m_last = null ;
                    }
                    else
                    {
                        m_last = temp1 ;
                        temp1.next = null ;
                    }
                }
                else
                    temp2.prev = temp1 ;
                
                if( temp1 == null )
                {
                    if( temp2 != null )
                    {
                        m_first = temp2 ;
                        temp2.prev = null ;
                    }
                }
                else
                    temp1.next = temp2 ;

                if( temp.@object != null )
                {
                    if( temp.@object.ReleaseObject() == 0 )
                        temp.@object.__dtor();
                    temp.@object = null ;
                }
                temp.__dtor();

                m_count-- ;
                
                // The cursor goes back to the head, so a walk in progress restarts from the first
                // item.
                m_current = m_first ;

                return true ;
            }
            return false ;
        
        }
        
        public void Insert(gtObject obj)
        {
            Insert(obj,-1,false); 
        }


        public void Insert(gtObject obj, int index)
        {
            Insert(obj,index,false) ;
        }
        
        public void Insert(gtObject obj, int priority,
         [MarshalAs(UnmanagedType.U1)] bool use_priority) 
        {

            if(obj != null)
            {
                
                gt_node gt_node1 = new gt_node();
                // The list holds its own reference, which Remove, Close or Clear give back.
                obj.AddReference() ;

                gt_node1.@object = obj ;
                gt_node1.next = null ;
                
                gt_node1.priority = (use_priority?priority:0);
                
                int temp ;
                
                // With use_priority, the new node goes before the first node of higher priority,
                // so equal priorities keep their insert order. Example: priorities 1, 3, 5 and a
                // new 3 stop the walk at position 3 and give 1, 3, 3, 5.
                if( use_priority )
                {
                    gt_node gt_node3 ;
                    int counter = 1 ;

                    if( counter <= m_count )
                    {
                        do 
                        {
                            gt_node3 = m_get_node_by_index(counter) ;
                            if( priority < gt_node3.priority ) break ;
                            counter ++ ;
                        }while(counter <= m_count) ;
                    }

                    temp = counter ;
                }
                else
                    temp = priority ;


                // Without priority, the index is a 1-based position. 0 or 1 inserts at the head, a
                // value from 2 to m_count inserts before the node now at that position, and a
                // negative value or one past m_count appends.
                if( m_first == null )
                {
                    m_first = gt_node1 ;
                    m_last = gt_node1 ;
                    gt_node1.prev = null ;
                }
                else if( temp < 0 || temp > m_count )
                {
                    m_last.next = gt_node1 ;
                    gt_node1.prev = m_last ;
                    m_last = gt_node1 ;
                }
                else 
                {
                    switch( temp )
                    {
                        case 0:
                        case 1:
                            m_first.prev = gt_node1 ;
                            gt_node1.next = m_first ;
                            gt_node1.prev = null ;
                            m_first = gt_node1 ;
                            break ;
                        
                        default:
                            // temp is at least 2 here, so gt_node2 always has a previous node to
                            // link to.
                            gt_node gt_node2 = m_get_node_by_index(temp);
                            gt_node1.prev = gt_node2.prev ;
                            gt_node2.prev.next = gt_node1 ;
                            gt_node1.next = gt_node2 ;
                            gt_node2.prev = gt_node1 ;
                            break ;
                    }
                }

                m_count ++ ;
                m_current = gt_node1 ;

            
            }

        }
    
        /// <summary>
        /// Returns the item with that handle, with an added reference, or null if there is none;
        /// the cursor moves to the match.
        /// </summary>
        public gtObject GetByHandle(int handle)
        {
            gtObject object1 ;
             gt_node temp ;
             temp = m_get_node_by_handle(handle);
             if( temp != null )
                object1 = temp.@object ;
            else 
                object1 = null ;

            if( object1 != null )
                object1.AddReference() ;
            
             return object1 ;
            
        }
    
    
        
        public gtObject GetByIndex(int index)
        {
            
            gtObject obj ;
            gt_node temp ;
            // m_get_node_by_index counts from 1 upward, so 0, a negative index or one past the end
            // finds no node and null is returned.
            temp = m_get_node_by_index(index) ;
         
            if( temp != null )
                obj = temp.@object ;
            else 
                obj = null ;

            if( obj != null )
                obj.AddReference() ;

            return obj ;
            
        }

        

        /// <summary>
        /// Walks the list without moving the cursor and returns 0 when index names no node.
        /// </summary>
        public int GetHandleByIndex(int index)
        {
            gt_node temp ;
            int counter ;

            temp = m_first ;
            counter = 1 ;
            
            if( temp != null )
            {
                do {
                    if( counter == index ) 
                        return temp.@object.GetHandle() ;
                    counter ++ ;
                    temp = temp.next ;
                
                }while( temp != null ) ;
            }
            
            return 0 ;

        }
        


        /// <summary>
        /// Returns the 1-based position of the first item with that handle, or 0 when none matches;
        /// the cursor is not moved.
        /// </summary>
        public int GetIndexByHandle(int handle)
        {
            gt_node temp ;
            int counter ;

            counter = 1 ;
            
            temp = m_first ;
            if( temp != null )
            {
                do{
                    if ( temp.@object.GetHandle() == handle )
                        return counter ;
                    temp = temp.next ;
                    counter ++ ;
                }while(temp != null) ;
            }

            return 0 ;
        }


        public gtObject First()
        {
            m_current = m_first ;
            return Current() ;
        }
        
        public gtObject Next()
        {
            // At the end of the list Next leaves the cursor null, and it stays null until First or
            // Last resets it.
            if( m_current != null )
                m_current = m_current.next ;
            
            return Current() ;
        }

        public gtObject Prev()
        {
            if( m_current != null )
                m_current = m_current.prev ;
            
            return Current() ;
        
        }

        public gtObject Last()
        {
            m_current = m_last ;
            return Current() ;
        }

        public gtObject Current()
        {
            gtObject obj ;
            if( m_current != null )
                obj = m_current.@object ;
            else
                obj = null ;

            if( obj != null )
                obj.AddReference() ;
            
            return obj ;
            
        }
        
        public int Count()
        {
            return m_count ;
        }
        
        public int GetLength()
        {
            return m_count ;
        }


        [return:MarshalAs(UnmanagedType.U1)]
        public bool Exists(int handle)
        {
            return m_get_node_by_handle(handle) == null?false:true ;
        }
        
        [return:MarshalAs(UnmanagedType.U1)]
        public bool Exists(gtObject obj) 
        {
            return 
                obj != null ? 
                (m_get_node_by_handle(obj.GetHandle())==null?false:true) :
                false ;     
        }
        
        public void InsertionSort( gtICompare func)
        {
            InsertionSort(func,false) ;
        }

        /// <summary>
        /// Each node from the second onward is compared backward with every earlier neighbour up to
        /// the head, and items are swapped whenever a pair is out of order. A pair is out of order
        /// when left is greater than right in ascending order, or smaller when desc is true.
        /// Example: 3, 1, 2 becomes 1, 3, 2 after the first pass and 1, 2, 3 after the second.
        /// </summary>
        public void InsertionSort( gtICompare func , [MarshalAs(UnmanagedType.U1)] bool  desc)
        {
            if ( 1 < m_count)
            {
                gt_node temp = m_first.next ;
                
                if( temp != null )
                {
                    gt_node temp_1 ;
                    gt_node temp_2 ;
                    
                    do {
                        temp_1 = temp.prev ;
                        temp_2 = temp ;
                        if( temp_1 != null )
                        {
                            do {
                                int cmp_res = func.Compare(temp_1.@object,temp_2.@object) ;
                                if( 
                                    ( !desc && ( cmp_res > 0 )  ) ||  
                                    ( desc && ( cmp_res < 0 )  ) 
                                )
                                {
                                    // Only the item references are swapped; the nodes, and the
                                    // priority each node carries, stay where they are.
                                    gtObject object1 = temp_2.@object ;
                                    temp_2.@object = temp_1.@object ;
                                    temp_1.@object = object1 ;
                                }
                                
                                temp_2 = temp_1 ;
                                // The backward walk always runs to the head, even once a pair is
                                // found in order.
                                temp_1 = temp_1.prev ;

                            }while(temp_1 != null) ;
                        }
                        
                        temp = temp.next ;
                        
                    }while(temp != null);
                }

            }
        }

        /// <summary>
        /// Returns the first item for which compare reports 0 against target, with an added
        /// reference, and leaves the cursor on it. With no match the cursor ends null. A null
        /// compare or target returns null without touching the cursor.
        /// </summary>
        public gtObject FindObject(gtICompare compare , gtObject target)
        {
            gt_node temp ;
            gtObject obj = null ;
            
            if(  ( compare != null ) && ( target != null ) )
            {
                temp = m_first ;
                if( temp != null ) 
                {
                    do {
                        obj = temp.@object ;
                        if( compare.Compare(obj,target) == 0 )
                            break ;
                        temp = temp.next ;
                        obj = null ;
                    
                    }while(temp != null);    
                }
                
                m_current = temp ;
                if( obj != null )
                    obj.AddReference() ;
                
            }
            return obj ;
        }

        

        [return:MarshalAs(UnmanagedType.U1)]
        public bool EqualObject(gtICompare compare , gtObject target)
        {
            // The reference that FindObject added is given back, since only the yes-or-no answer
            // is needed.
            gtObject temp = FindObject(compare,target);
            bool bResult = temp == null?false:true ;
            
            if( temp != null )
            {
                if( temp.ReleaseObject() == 0 )
                    temp.__dtor() ;

            }

            return bResult;
        }

        
        /// <summary>
        /// Linear search from the head; the cursor is set to the match, or to null when none is
        /// found.
        /// </summary>
        private gt_node m_get_node_by_handle(int handle)
        {
            gt_node temp_first = m_first;
            gt_node temp = temp_first ;
            if( temp != null )
            {
                while( temp.@object.GetHandle() != handle ) {
                    temp = temp.next ;
                    if(temp == null) break ;
                }

            }
            
            m_current = temp ;
            return temp ;
        }
        
        private gt_node m_get_node_by_index(int index)
        {
            gt_node temp_first = m_first;
            gt_node temp = temp_first ;
            if( temp != null ) 
            {
                int counter = 1 ;
                // counter starts at 1 and only grows, so an index below 1 runs past the last node
                // and yields null.
                while( index != counter ) 
                {
                    counter ++ ;
                    temp = temp.next ;
                    if(temp == null) break ;
                }
                
            }
            
            m_current = temp ;
            return temp ;
        }


        public void __dtor()
        {
            System.GC.SuppressFinalize(this);
            Finalize();
        }

    }

    /// <summary>
    /// One list cell holding links to its neighbours, the stored item, and the priority Insert
    /// records when use_priority is set (0 otherwise).
    /// </summary>
    internal class gt_node
    {
        public gt_node next ;
        public gt_node prev ;
        public gtObject @object ;
        public int priority ;


        /// <summary>
        /// The list releases the node's item before calling this.
        /// </summary>
        public void __dtor()
        {
            System.GC.SuppressFinalize(this);
        }

    }
}
