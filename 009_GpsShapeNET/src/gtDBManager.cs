/*
 * Presents many gtDBChunk blocks, kept in a gtLinkedList, as one sequence of records addressed by
 * a global index. A cursor lets m_find_chunk resolve nearby indexes without scanning. It is made
 * of the last looked-up global index, the active chunk, that chunk's zero-based list position and
 * the record offset inside it. m_do_insert places a record in a chunk, opening a new chunk right
 * after a full one and splitting the full one when the insert falls inside it. List accessors
 * return objects with an added reference, which each caller releases once done.
 */
using System.Runtime.InteropServices;

namespace GpsShapeNET
{
    unsafe internal partial class gtDBManager : gtObject
    {
        private int m_iRecordSize;
        private int m_iChunkSize;
        private int m_iTotalUsedRecord;
        private int m_iFirstChunkSize;
        private int m_iSecondChunkSize;
        private gtLinkedList m_pChunkList;
        private gtDBChunk m_pActiveChunk;
        /// <summary>
        /// Zero-based position of m_pActiveChunk in m_pChunkList. The list counts from 1, so
        /// lookups add 1 for the active chunk or 2 for the following one.
        /// </summary>
        private int m_iActiveChunkIndex;
        /// <summary>
        /// m_iLastIndex is the global record index the cursor points at, and m_iActiveRecordIndex
        /// is that record's offset inside m_pActiveChunk. Their difference is the global index of
        /// the chunk's first record.
        /// </summary>
        private int m_iActiveRecordIndex;
        private int m_iLastIndex;




        public gtDBManager Copy()
        {
            if( m_err_num != 0 )
                m_clear_err0() ;

            gtDBChunk temp1 ,temp2,temp3 ;

            gtDBManager result = new gtDBManager(m_iRecordSize,m_iChunkSize); 
            temp2 = null ;

            int temp = 0 ;


            // Each chunk is duplicated in list order. The duplicate at the active position gets an
            // extra reference in temp2, so it survives the releases below until it becomes the
            // copy's active chunk.
            temp3 = m_pChunkList.First() as gtDBChunk ;  
            if( temp3 != null )
            {
                do 
                {
                    temp1 = temp3.Copy() ;
                
                    result.m_add_chunk(temp1) ;

                    if( m_iActiveChunkIndex == temp )
                    {
                        if( temp1 != null )
                            temp1.AddReference() ;

                        if( temp2 != null )
                        {
                            if( temp2.ReleaseObject() == 0 )
                                temp2.__dtor() ; 
                        }
                        temp2 = temp1 ;
                    }

                    temp ++ ;

                    if( temp1 != null )
                    {
                        if( temp1.ReleaseObject() == 0 ) temp1.__dtor() ;    
                    }
                    
                    // First and Next add a reference to what they return, and it is given back
                    // here once the chunk is copied.
                    if( temp3 != null )
                    {
                        if( temp3.ReleaseObject() == 0 ) 
                            temp3.__dtor() ;
                    }
                    
                    temp3 = m_pChunkList.Next() as gtDBChunk  ;
                
                }while( temp3 != null ) ;

                if( temp2 != null )
                {
                    result.m_set_active_chunk(m_iActiveChunkIndex,temp2,m_iActiveRecordIndex ) ;
                    if( temp2.ReleaseObject() == 0 ) temp2.__dtor() ;
                }
            }
            
            // Copying the cursor values as well lets the copy resolve the same index without a
            // fresh scan.
            result.m_set_last_index(m_iLastIndex) ;
            

            return result ;

        }
        
        public override void Close()
        {
            if( m_err_num != 0 )
                m_clear_err0() ;

            if( m_pChunkList != null )
            {
                if( m_pChunkList.ReleaseObject() == 0 )
                    m_pChunkList.__dtor() ;
                m_pChunkList = null ;
            }

            // A fresh empty list replaces the released one, so later inserts and lookups still
            // have a list to use.
            m_pChunkList = new gtLinkedList() ;
            
            
            m_iTotalUsedRecord = 0 ;
            m_set_active_chunk(0,null,0) ;
            m_iLastIndex = 0 ;
        }
     
        public void InsertRecord(int index)
        {
            InsertRecord(index,null); 
        }

        public int GetRecordCount() 
        {
            if( m_err_num != 0 )
                m_clear_err0() ;

            return m_iTotalUsedRecord ; 
        }




        /// <summary>
        /// The new chunk gains its reference before the old one is released. This way, passing the
        /// chunk that is already active cannot drop its count to zero and destroy it in between.
        /// </summary>
        private void m_set_active_chunk(int iChunkIndex,gtDBChunk pDBChunk,int iRecordIndex) 
        {
            m_iActiveRecordIndex = iRecordIndex ;
            m_iActiveChunkIndex = iChunkIndex ;
            if( pDBChunk != null ) pDBChunk.AddReference() ;
            
            if( m_pActiveChunk != null )
            {
                if( m_pActiveChunk.ReleaseObject() == 0 )
                    m_pActiveChunk.__dtor() ;
                m_pActiveChunk = null ;
            }

            m_pActiveChunk = pDBChunk ;
        }


        private void m_add_chunk(gtDBChunk pDBChunk) 
        {
            m_pChunkList.Insert(pDBChunk) ;
            // Insert with no position appends, and the chunk's used records are added to the
            // running total.
            m_iTotalUsedRecord = pDBChunk.GetUsedCount() + m_iTotalUsedRecord ;
        }

        
        [return:MarshalAs(UnmanagedType.U1)]
        private bool m_find_chunk(int index)
        {
            gtDBChunk temp ;  
            int ret_count ,iTotalUsedRecordOld,iTotalUsedRecordNew ;
            int iChunkIndex = -1 ;
            int iTotalUsedRecord = 0 ;
            int n1,n2;
            bool bResult = false ;
            
            if( index == m_iLastIndex && m_pActiveChunk != null )
                return true ;

            
            // Global index range of the active chunk. Example: an active chunk with 10 used
            // records, m_iLastIndex 25 and offset 5 covers 20 to 29, and asking for 27 sets the
            // offset to 27 - 25 + 5 = 7.
            iTotalUsedRecordOld = m_iLastIndex - m_iActiveRecordIndex ;
            iTotalUsedRecordNew = m_iLastIndex + ( 
                ( m_pActiveChunk != null ? m_pActiveChunk.GetUsedCount() : 0 ) - m_iActiveRecordIndex ) - 1;
            
            if ( 
                ( index >= iTotalUsedRecordOld ) && 
                ( index <= iTotalUsedRecordNew )
            ) 
            {
                if( index > m_iLastIndex )
                    m_iActiveRecordIndex = index - m_iLastIndex + m_iActiveRecordIndex ;
                else if ( index < m_iLastIndex )
                    m_iActiveRecordIndex = index - m_iLastIndex + m_iActiveRecordIndex ;
                
                m_iLastIndex = index ;                
                return true ;

            }
                

            if( index == 0 ) 
            {
                temp = m_pChunkList.First() as gtDBChunk ;
        
                if( temp == null ) return false ;
                
                m_set_active_chunk(0,temp,0) ;
                m_iLastIndex = 0 ;
                
                if( temp.ReleaseObject() == 0 ) temp.__dtor() ;
            
                return true ; 
    
            }

            // An index equal to the total record count is the append position. The last chunk
            // becomes active with the offset set to its used count, one past its last record.
            if( index == m_iTotalUsedRecord )
            {
                temp = m_pChunkList.Last() as gtDBChunk ;
                if( temp == null ) return false ;

                int ret_used = temp.GetUsedCount() ;
                ret_count = m_pChunkList.Count() -1 ;
                m_set_active_chunk(ret_count,temp,ret_used) ;
                if( temp.ReleaseObject() == 0 ) temp.__dtor() ;
                m_iLastIndex = index ;
                return true ;
            }


            if( index > iTotalUsedRecordNew ) 
            {
                // GetByIndex is 1-based, so m_iActiveChunkIndex + 2 is the chunk after the active
                // one. The bound computed below is exclusive. Example: an active range ending at
                // 29 and 8 used records in the next chunk give a bound of 38, and index 33 maps to
                // 8 - 38 + 33 = 3.
                temp = m_pChunkList.GetByIndex(m_iActiveChunkIndex + 2) 
                    as gtDBChunk ;
                if( temp != null ) 
                {
                    int ret_count_2 = temp.GetUsedCount() ;
                    iTotalUsedRecordNew = ret_count_2 + iTotalUsedRecordNew + 1 ;
                    
                    if( index < iTotalUsedRecordNew ) 
                    {
                        m_iActiveRecordIndex = 
                            ret_count_2 - iTotalUsedRecordNew + index ;
                        m_set_active_chunk(m_iActiveChunkIndex+1,temp,
                            m_iActiveRecordIndex) ;
                        m_iLastIndex = index ;
                        

                        if( temp.ReleaseObject() == 0 ) temp.__dtor() ;
                        return true ;
                    }

                    if( temp.ReleaseObject() == 0 ) temp.__dtor() ;

                }
                
            }


            if( index < iTotalUsedRecordOld )
            {
                // With 1-based list positions, m_iActiveChunkIndex names the chunk before the
                // active one. Subtracting its used count gives its first global index.
                temp = m_pChunkList.GetByIndex(m_iActiveChunkIndex) 
                    as gtDBChunk ;
                if( temp != null ) 
                {
                    iTotalUsedRecordOld = iTotalUsedRecordOld - temp.GetUsedCount() ;


                    if( index >= iTotalUsedRecordOld ) 
                    {
                        m_iActiveRecordIndex = index - iTotalUsedRecordOld ;
                        m_set_active_chunk(m_iActiveChunkIndex-1,temp,
                            m_iActiveRecordIndex) ;
                        m_iLastIndex = index ;


                        if( temp.ReleaseObject() == 0 ) temp.__dtor() ;
                        return true ;
                    }

                    if( temp.ReleaseObject() == 0 ) temp.__dtor() ;

                }
                    
            }
            

            // The full scan keeps a running sum of used counts and stops at the first chunk whose
            // sum passes index. Example: chunks of 10 and 12 used records and index 15 stop in the
            // second chunk at offset 12 - 22 + 15 = 5.
            temp = m_pChunkList.First() as gtDBChunk ;   
            if( temp != null ) 
            {        
                do {
                
                    iChunkIndex  ++ ;
                    n1 = temp.GetUsedCount() ;
                    iTotalUsedRecord = n1 + iTotalUsedRecord ;
                    if( index < iTotalUsedRecord ) break ;
            
                    if( temp != null)
                    {
                        if( temp.ReleaseObject() == 0 ) temp.__dtor() ;
                    }
                    temp = m_pChunkList.Next() as gtDBChunk ;
                }while( temp != null );

                
                // temp is null only when index lies past every record. In that case the cursor
                // stays as it was and false is returned.
                if( temp != null ) 
                {
                    n2 = n1 - iTotalUsedRecord + index ;
                    bResult = true ;
                
                    m_set_active_chunk(iChunkIndex,temp,n2) ;
                    m_iLastIndex = index ;

                    if( temp.ReleaseObject() == 0 ) temp.__dtor() ;
                }
            }

            return bResult ;
        }   


        private void m_do_insert(gtDBChunk pDBChunk, int chunkindex,
             int recordindex, void* data) 
        {
         
            int recordcount ;
            // A chunk with a free slot takes the record directly at recordindex; otherwise a new
            // chunk is created first.
            recordcount = pDBChunk.GetFreeCount() ;
            
            if( recordcount > 0 )
                pDBChunk.InsertRecord(recordindex,data) ; 
            else
            {
                gtDBChunk temp ;
                // The second chunk in the list is sized by m_iSecondChunkSize, and any later one
                // by m_iChunkSize.
                if( m_pChunkList.Count() == 1 )
                {  
                    temp = new gtDBChunk(m_iRecordSize,
                        m_iSecondChunkSize)  as gtDBChunk ;      
                }
                else
                {
                    temp = new gtDBChunk(
                        m_iRecordSize,m_iChunkSize) as gtDBChunk ;
                }
                        

                // A nonzero result from m_copy_err on the new chunk releases that chunk and leaves
                // the record uninserted.
                if( m_copy_err(temp) != 0 ) 
                {
                    if( temp != null )
                    if( temp.ReleaseObject() == 0 ) temp.__dtor() ;
                    return ;
                    
                }
                
                // Position chunkindex + 2 in the 1-based list puts the new chunk directly after
                // the full one.
                m_pChunkList.Insert(temp,chunkindex+2) ;
                
                // Inserting at the end of the full chunk goes into the new, empty
                // chunk instead of splitting.
                if( recordindex == pDBChunk.GetTotalCount() ) 
                {
                   temp.InsertRecord(0,data) ;
                   m_set_active_chunk(chunkindex+1,temp,0) ;
                   if( temp != null )
                   {
                       if( temp.ReleaseObject() == 0 )
                           temp.__dtor() ;
                   }

                }
                else 
                {
                    // m_split moves the cursor to whichever half holds the insert position. The
                    // record then goes in through m_pActiveChunk and m_iActiveRecordIndex, not
                    // through the original chunk and offset.
                    m_split(pDBChunk,temp,m_iActiveRecordIndex) ;
                    // The list and the cursor each hold their own reference, so the one from
                    // construction is dropped.
                    if( temp != null ) 
                        if( temp.ReleaseObject() == 0 ) temp.__dtor() ;
                    m_pActiveChunk.InsertRecord(m_iActiveRecordIndex,data) ;

                }
            }
        }

        private void m_split(gtDBChunk pDBFromChunk, 
            gtDBChunk pDBToChunk, int index)
        {
            int n2,n3,n4,n5 ;
            void* n6 ;

            n3 = pDBFromChunk.GetTotalCount() ;
            // The first half keeps total / 2 records, rounded down. Example: a full chunk of 7
            // gives n2 = 3, so records 3 to 6 are copied to slots 0 to 3 of the new chunk.
            n2 = ((n3-n3%2)/2) ;
            n4 = n2 ;
             
            // n6 is a one-record scratch buffer for the copy loop.
            n6 = Module.@new((uint)m_iRecordSize) ;
            
            n5 = 0 ;
            if( 
                n2 < pDBFromChunk.GetTotalCount() 
            ) 
            {
                
                do {
                    pDBFromChunk.GetRecord(n4,n6) ;
                    pDBToChunk.InsertRecord(n5,n6) ;
                    n5 ++ ;
                    n4 ++ ;
                    
                }while( n4 < pDBFromChunk.GetTotalCount() );
            
            }

            Module.delete(n6) ;
            
            
            // Deleting from the last record down means each DeleteRecord removes the final used
            // record, which only zeroes it and shifts nothing.
            n4 = pDBFromChunk.GetTotalCount() - 1 ;
            if( n2 <= n4 ) 
            {
                do {
                    pDBFromChunk.DeleteRecord(n4) ;
                    n4 -- ;
                }while( n4 >= n2 );
            }

            // An offset up to n2 stays in the first half, where n2 itself is the new end. A larger
            // offset moves to the new chunk, so with n2 = 3 an offset of 5 becomes 2 there.
            if( index <= n2 ) 
                m_set_active_chunk(m_iActiveChunkIndex,pDBFromChunk,index) ;
            else
                m_set_active_chunk(m_iActiveChunkIndex+1,pDBToChunk,
                    index-n2) ;                

        }
        
        private void m_set_last_index(int iLastIndex) 
        {
            m_iLastIndex = iLastIndex ;
        }


        public void __dtor()
        {
            System.GC.SuppressFinalize(this);
            Finalize();
        }
    }
}
