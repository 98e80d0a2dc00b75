/*
 * Holds one comma-separated sentence string together with a short and a longer command slice, a
 * field count and a list of field strings keyed by field index. SetSentence resets everything
 * through Close, keeps the new string and counts its fields, leaving the field list unpopulated.
 * SetField calls m_populate_fields first, then replaces one field and marks the sentence as
 * changed. GetCmdStr and GetFullCmdStr add a reference that the caller must release. ParseDDMM
 * splits a degrees-and-minutes number into degrees, whole minutes and seconds.
 */
using System ;


namespace GpsShapeNET
{
    unsafe internal partial class gtNmeaSentence: gtObject
    {
        private gtString m_sentence ;
        private gtString m_sentence_crlf ;
        private gtLinkedList m_fields ;
        private int m_fields_count ;
        private bool m_sentence_dirty ;
        private gtString m_cmd_str ; 
        private gtString m_full_cmd_str ;
        private bool m_fields_populated ;

        public override void Close()
        {
            if ( m_err_num != 0)
               m_clear_err0() ;

            if(m_sentence != null )
            {
                if( m_sentence.ReleaseObject() == 0 )
                    m_sentence.__dtor() ;
                m_sentence = null ;
            }
            
            if(m_sentence_crlf != null )
            {
                if( m_sentence_crlf.ReleaseObject() == 0 )
                    m_sentence_crlf.__dtor() ;
                m_sentence_crlf = null ;
            }
            
            if(m_cmd_str != null )
            {
                if( m_cmd_str.ReleaseObject() == 0 )
                    m_cmd_str.__dtor() ;
                m_cmd_str = null ;
            }
            
            if(m_full_cmd_str != null )
            {
                if( m_full_cmd_str.ReleaseObject() == 0 )
                    m_full_cmd_str.__dtor() ;
                m_full_cmd_str = null ;    
            
            }
            
            m_fields_count = 0 ;
            m_sentence_dirty = false ;
            // With no sentence there is nothing to parse, so the fields count as populated until
            // SetSentence clears the flag.
            m_fields_populated = true ;
            
            // m_fields is emptied but kept, since SetSentence and SetField go on using it; m_init
            // must have created it first.
            m_fields.Close() ;
        }

        public gtString GetSentence()
        {
            return GetSentence(false) ;
        
        }

        public void SetSentence(sbyte* sentence)
        {
            if( m_err_num != 0 )
                m_clear_err0() ;
            // The temporary wrapper is released after the call, and the sentence object adds its
            // own reference if it keeps the string.
            gtString sentence_str = new gtString(sentence) ;
            SetSentence(sentence_str);
            if( sentence_str != null )
                if( sentence_str.ReleaseObject() == 0)
                    sentence_str.__dtor() ;
        }

        public void SetSentence(gtString sentence) 
        {
            if( m_err_num != 0)
                m_clear_err0() ;
            
            Close() ;
            // A null string or one shorter than 6 characters leaves the object in the cleared
            // state that Close produced.
            if( sentence != null && sentence.Len() >= 6 )
            {
                // The caller keeps its own reference, so the stored string needs one of its own.
                sentence.AddReference() ;
                

                if( m_sentence != null )
                {
                    if(m_sentence.ReleaseObject() == 0 )
                        m_sentence.__dtor() ;
                    m_sentence = null ;
                
                }

                m_sentence = sentence;
                m_cmd_str = m_sentence.Mid(3,3) ;
                m_full_cmd_str = m_sentence.Mid(1,5) ;
                int i = m_sentence.Len() ; 
                int j  = 0 ; 
                if( 0 < i) 
                {
                    do {
                        
                        // 44 is the ASCII comma, so the count is the number of commas. For
                        // example, a command followed by three comma-separated values counts 3.
                        if( m_sentence.GetChar(j) == 44  ) 
                            m_fields_count ++ ;
                        
                        j ++ ;
                    
                    }while(j < i) ;
                }
                
                m_fields.Close() ;
                // Fields are only counted here; m_fields stays empty with the populated flag
                // cleared.
                m_fields_populated = false ;

            }
                
        }

        public void SetField(int inx, double v, int decimals)
        {
            
            // The number is turned into text with the given number of decimal places and stored
            // like any other field.
            gtString field_str = new gtString(v,decimals) ;
            SetField(inx,field_str);
            if( field_str != null )
                if( field_str.ReleaseObject() == 0)
                    field_str.__dtor() ;
        }

        public void SetField(int inx, int v)
        {
            gtString field_str = new gtString(v) ;
            SetField(inx,field_str);
            if( field_str != null )
                if( field_str.ReleaseObject() == 0)
                    field_str.__dtor() ;
        
        }

        public void SetField(int inx, sbyte *field)
        {
            
            gtString field_str = new gtString(field) ;
            SetField(inx,field_str);
            if( field_str != null )
                if( field_str.ReleaseObject() == 0)
                    field_str.__dtor() ;
        }

        public void SetField(int inx, gtString field)
        {
            if( m_err_num != 0 )
                m_clear_err0() ;

            m_populate_fields() ;

            // The field's handle becomes its index in the list, so setting an index that already
            // exists replaces the earlier string. The caller's own object is the one stored, and
            // its handle is changed.
            field.SetHandle(inx) ;
            if ( m_fields.Exists(inx) ) 
                m_fields.Remove(inx) ;
            
            m_fields.Insert(field) ;

            int new_count ;
            // The count grows to inx when a field past the current count is set, for example count
            // 5 and inx 8 give 8; it never shrinks here.
            if( m_fields_count > inx ) 
                new_count = m_fields_count ;
            else
                new_count = inx ;

            m_fields_count = new_count ;

            m_sentence_dirty = true ;
        
        }

        public short GetCount()
        {
            if( m_err_num != 0 ) 
                m_clear_err0() ;
            
            return (short)m_fields_count ;
        
        }

        public gtString GetCmdStr()
        {
            if( m_err_num != 0 )
                m_clear_err0() ;

            // Returns the stored slice with an added reference, or null when no sentence of at
            // least 6 characters has been set.
            if( m_cmd_str != null )
                m_cmd_str.AddReference() ;
            
            return m_cmd_str ;

        }

        public void SetCmdStr(sbyte *cmd)
        {
            
            gtString cmd_str = new gtString(cmd) ;
            SetCmdStr(cmd_str);
            if( cmd_str != null )
                if( cmd_str.ReleaseObject() == 0)
                    cmd_str.__dtor() ;
        }

        public gtString GetFullCmdStr()
        {
            if( m_err_num != 0 )
                m_clear_err0() ;

            if( m_full_cmd_str != null )
                m_full_cmd_str.AddReference() ;
            
            return m_full_cmd_str ;
        }
        
        public static void ParseDDMM(gtString nmea_str ,
            ref short degrees ,ref short minutes , ref double seconds)
        {
            short n1 ; 
            double n3, n4 ;
            int n2 ;
             
            n1 = 0 ; 
            n4 = 0d ;
            degrees = 0 ;
            // A null string yields zero for all three outputs.
            if ( null != nmea_str )
            {
                // Example: 4807.038 gives n2 = 4807, minutes 7, degrees 48 and seconds 0.038 * 60
                // = 2.28. Negative values keep the sign in all three parts, because the int cast,
                // % and / truncate toward zero.
                n3 = nmea_str.ToDouble() ;
                n2 = (int)n3 ;
                
                n1 =  (short)(n2 % 100) ;
                
                degrees = (short)((n2 - n1) / 100) ;
                n4  = (n3 - n2) * 60 ;
            }
            
            minutes = n1 ;
            seconds = n4 ;
        }

        private void m_init()
        {
            m_sentence = null ;
            m_sentence_crlf = null ;
            // The field list is created once here and afterwards only emptied by Close.
            m_fields = new gtLinkedList() ; 
            
            m_cmd_str = null ;
            m_full_cmd_str = null ;

            m_fields_count = 0 ;
            m_sentence_dirty = false ;
            m_fields_populated = true ;
        }


        public void __dtor()
        {
            System.GC.SuppressFinalize(this);
            Finalize();
        }
    }
}
