/*
 * Holds a fixed-capacity block of equal-size records in one unmanaged buffer of record size times
 * capacity bytes, with the used records packed at the front. Copy duplicates the buffer and used
 * count into a new chunk. The single-argument insert builds a zero-filled temporary record and
 * hands it on. DeleteRecord removes one record and returns the remaining count. The counting,
 * copy, insert and delete methods first clear any pending error left by an earlier call.
 */
namespace GpsShapeNET
{
    unsafe internal partial class gtDBChunk : gtObject
    {
        private int m_iRecordSize;
        private int m_iChunkSize;
        private int m_iUsedRecords;
        private byte* m_pChunk;

        /// <summary>
        /// Copies capacity-many records, not only the used ones, so unused slots carry over too;
        /// m_set_chunk then points the new chunk at this copy.
        /// </summary>
        public gtDBChunk Copy()
        {
            if( m_err_num != 0 )
                m_clear_err0() ;

            gtDBChunk result = new gtDBChunk(m_iRecordSize,m_iChunkSize) ;
            int temp = m_iRecordSize * m_iChunkSize ;
            
            // The copy is made byte by byte, so it stays within the stated size of both buffers.
            byte* pChunk = (byte*)Module.@new((uint)temp) ;
            int* temp1 = (int *)m_pChunk ;
            int* temp2 = (int *)pChunk ;
            uint temp4 ;
            if( 0 < temp ) 
            {
                temp4 = 0 ;
                do   
                {
                    ((byte*)temp2)[temp4] = ((byte*)temp1)[temp4] ;

                    
                    temp4 ++ ;
                }while( temp4 < (uint)temp ) ;
            }

            result.m_set_chunk( pChunk ) ;
            result.m_set_used_count( m_iUsedRecords ) ;

            return result ;
        }

        public int GetUsedCount()
        {
            if( m_err_num != 0 )
                m_clear_err0() ;

            return m_iUsedRecords ;
        }
        
        public int GetFreeCount()
        {
            int temp = m_iChunkSize - m_iUsedRecords ;
            if( m_err_num != 0 )
                m_clear_err0() ;

            return temp ;
        }
        
        public int GetTotalCount()
        {
            if( m_err_num != 0 )
                m_clear_err0() ;

            return m_iChunkSize ;
        }


        public void InsertRecord(int chunk_index)
        {
            if( m_err_num != 0 )
                m_clear_err0() ;
            
            int temp ;
            int* temp1 ;
            // Example: a 10-byte record gets (13 >> 2) << 2 = 12 bytes, and the loop below writes
            // three zero words at offsets 0, 4 and 8.
            void* temp_obj = Module.@new((uint)( ( ( m_iRecordSize + 3 ) >> 2 ) << 2 )) ;

            temp1 = (int *)temp_obj ;
            temp = 0 ;
            // The zeroed record is written in 4-byte steps, so the allocation is rounded up to
            // whole words.
            if( 0 < m_iRecordSize ) 
            {
                do {
                    *temp1 = 0 ;
                    temp1 ++ ;
                    temp = temp + 4;
                }while( temp < m_iRecordSize ) ;
            }

            // The callee gets a pointer to the zeroed record, and the temporary is freed right
            // after the call, so it must not keep that pointer.
            InsertRecord(chunk_index,temp_obj) ;
            Module.delete(temp_obj) ;

        }

        public int DeleteRecord(int chunk_index)
        {
            if( m_err_num != 0 )
                m_clear_err0() ;
            
            int temp ;
            int* temp2 ;
            // An index at or past the used count is rejected with error 10004, and the count is
            // returned unchanged.
            if( chunk_index >= m_iUsedRecords )
            {
                m_set_err(10004,Module.ERRMSG_OUT_OF_BOUNDS) ;
                return m_iUsedRecords ;
            }


            // Removing the last used record needs no shifting: its bytes are zeroed in place and
            // the count drops. Deleting from the top down, as gtDBManager's split does, always
            // takes this path.
            if( chunk_index == ( m_iUsedRecords - 1 ) ||
                ( m_iUsedRecords == 1 && chunk_index == 0 ) )
            {
                temp2 = (int*)( m_iRecordSize * chunk_index + 
                    (byte *)( m_pChunk ) ) ;
                temp = 0 ;
                if( 0 < m_iRecordSize ) do
                {
                    ((byte*)temp2)[temp] = 0 ;
                    temp ++ ;
                }while( temp < m_iRecordSize ) ;
                
                m_iUsedRecords -- ;
                return m_iUsedRecords ;
            }

            // Any earlier record is handed to m_move with 1 and the index, and the count is
            // lowered afterwards.
            m_move(1,chunk_index) ;
            m_iUsedRecords -- ;
            return m_iUsedRecords ;
            
        }

        private void m_set_chunk(byte * pChunk) 
        {
            m_pChunk = pChunk ;
        }

        private void m_set_used_count(int iUsedCount)
        {
            if( m_err_num != 0 )
                m_clear_err0() ;

            m_iUsedRecords = iUsedCount ;
        }

        public void __dtor()
        {
            // SuppressFinalize stops the collector from running the finalizer again once Finalize
            // has been called here directly.
            System.GC.SuppressFinalize(this);
            Finalize();
        }

    }
}
