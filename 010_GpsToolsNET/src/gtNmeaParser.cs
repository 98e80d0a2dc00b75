/*
 * Finds NMEA sentences in a byte stream held in a 512-byte ring buffer. Write appends raw bytes at
 * m_buf_end. Parse scans from m_buf_start for a '$' followed later by CR LF, checks the checksum,
 * and on success records where the sentence lies and moves m_buf_start past it. ReadSentence
 * copies that span out without its CR LF. All four positions are ushort counters that only grow
 * and are reduced modulo BUF_LEN on each use; because 65536 is a multiple of 512, their wraparound
 * lands on the same slots.
 */
namespace GpsToolsNET
{
    internal class gtNmeaParser : gtObject
    {
        public gtNmeaParser()
        {
            m_buf = new sbyte[BUF_LEN];
        }

        /// <summary>
        /// The sentence found by the last successful Parse, without its CR LF; the caller releases it.
        /// </summary>
        public gtNmeaSentence ReadSentence()
        {
            // Reads straight from the ring rather than from a saved copy, so call it before later
            // Write calls wrap around onto the sentence's bytes.
            short len = m_sentence_len();
            char[] text = new char[len];
            for (int i = 0; i < len; i++)
                text[i] = (char)(byte)m_buf[(m_sentence_start + i) % BUF_LEN];

            gtString str = new gtString(new string(text));
            gtNmeaSentence sentence = new gtNmeaSentence(str);
            if (str.ReleaseObject() == 0)
                str.__dtor();
            return sentence;
        }

        public void Reset()
        {
            // Setting both ends equal marks the buffer empty. The old bytes stay in memory but are
            // never read again, and the checksum setting is kept.
            m_buf_end = 0;
            m_buf_start = 0;

            m_sentence_end = 0;
            m_sentence_start = 0;
        }

        public bool Parse()
        {
            if (m_err_num != 0)
                m_clear_err0();

            ushort i;

            // Start and end are equal modulo BUF_LEN once every buffered byte has been scanned.
            while (m_buf_start % BUF_LEN != m_buf_end % BUF_LEN)
            {
                sbyte v1, v2;

                /* Might be start of sentence? */
                if (m_buf[m_buf_start % BUF_LEN] != '$')
                {
                    m_buf_start++;
                    continue;
                }

                /* Check for CRLF as end of sentence */
                i = m_buf_start;
                v2 = 0;

                while (true)
                {
                    ushort inx;

                    /* Check EOB */
                    inx = (ushort)(i % BUF_LEN);
                    // Reaching the write end without CR LF means the sentence is incomplete.
                    // m_buf_start is left on its '$', so the next Parse, after more Write calls,
                    // scans it again.
                    if (inx == m_buf_end % BUF_LEN)
                        return false;


                    /* Go to next character */
                    v1 = m_buf[inx];
                    // The loop stops only on a LF that comes right after a CR. A '$' met first
                    // moves m_buf_start onto it, so a cut-off sentence gives way to the newer one.
                    if (v2 == '\r' && v1 == '\n')
                        break;

                    /* Check if new start of sentence? */
                    if (v1 == '$')
                        m_buf_start = i;

                    /* Next character */
                    i++;
                    v2 = v1;
                }


                /* Check checksum */
                if (m_check_checksum((short)m_buf_start) == false)
                {
                    // A failed checksum discards the whole sentence, and scanning resumes just
                    // after its LF.
                    m_buf_start = (ushort)(i + 1);
                    continue;
                }

                // m_sentence_end is i + 1, one past the LF, and the next scan starts from there.
                m_sentence_start = m_buf_start;

                /* Found */
                m_sentence_end = (ushort)(i + 1);

                /* Adjust start position to after sentence */
                m_buf_start = m_sentence_end;

                return true;
            }

            return false;
        }


        public bool Write(gtString str)
        {
            if (m_err_num != 0)
                m_clear_err0();

            short len;
            bool sentence_written = false;

            len = str.Len();
            if (len > 0)
            {
                int i;
                uint n;
                sbyte v;

                n = (uint)len;
                for (i = 0; n > 0; n--, i++)
                {
                    v = str.GetChar(i);

                    m_buf[m_buf_end % BUF_LEN] = (sbyte)v;
                    m_buf_end++;

                    // The result only says that a LF arrived; Parse still has to find and check
                    // the sentence.
                    if (v == '\n')
                        sentence_written = true;
                }
            }

            return sentence_written;
        }

        public unsafe bool Write(sbyte* buf, int len)
        {
            if (m_err_num != 0)
                m_clear_err0();

            int i;
            bool sentence_written = false;

            for (i = 0; i < len; i++)
            {
                sbyte v = buf[i];

                m_buf[m_buf_end % BUF_LEN] = v;
                m_buf_end++;

                if (v == '\n')
                    sentence_written = true;
            }

            return sentence_written;
        }

        public void SetChecksumMandatory(bool v)
        {
            // Off by default. While it is off, a sentence with no '*' before its CR is accepted
            // without a check.
            m_checksum_manatory = v;
        }


        /***********************
        *** PRIVATE FUNCTIONS ***
        ***********************/

        private bool m_check_checksum(short inx)
        {
            int checksum_idx;
            sbyte v, v1, v2;
            sbyte checksum = 0;

            // inx came from the ushort start through a short, so a start above 32767 arrives
            // negative; casting inx + 1 back to ushort restores the real position just after the
            // '$'.
            checksum_idx = (ushort)(inx + 1) % BUF_LEN;

            v = m_buf[checksum_idx];
            // XORs every character after the '$' up to, but not including, the '*'. The loop
            // leaves checksum_idx one past the '*', on the first hex digit.
            for (checksum_idx++; v != '*'; checksum_idx++)
            {
                /* Not a valid sentence */
                if (v == '\r')
                    return (m_checksum_manatory == false);

                checksum ^= v;

                v = m_buf[checksum_idx % BUF_LEN];
            }

            v = m_buf[(checksum_idx + 0) % BUF_LEN];
            // Expects digits and upper-case A to F. For example, "*4A" gives 4 * 16 + 10 = 74,
            // that is 0x4A. Values of 128 and up are compared as their sbyte bit pattern, which is
            // also what the XOR produces.
            v1 = (sbyte)((v >= '0' && v <= '9') ? (v - '0') : (v - 'A' + 0x0A));

            v = m_buf[(checksum_idx + 1) % BUF_LEN];
            v2 = (sbyte)((v >= '0' && v <= '9') ? (v - '0') : (v - 'A' + 0x0A));

            if (checksum == (sbyte)(v1 * 16 + v2))
                return true;
            else
                return false;
        }


        private short m_sentence_len()
        {
            short end, start;

            // end is one past the LF, so 2 is subtracted for the CR LF. With wrap, start 500 and
            // end 10 give 10 - 500 + 510 = 20 characters.
            start = (short)(m_sentence_start % BUF_LEN);
            end = (short)(m_sentence_end % BUF_LEN);
            if (end > start)
                return (short)((end - start) - 2);
            else
                return (short)((end - start) + (BUF_LEN - 2));
        }


        /********************
        *** MEMBER FIELDS ***
        ********************/

        private const int BUF_LEN = 512;

        private sbyte[] m_buf;
        /// <summary>
        /// m_buf_end is where Write puts the next byte and m_buf_start is where Parse resumes; the
        /// two sentence positions bound the last sentence found.
        /// </summary>
        private ushort m_buf_end;
        private ushort m_sentence_end;
        private ushort m_buf_start;
        private ushort m_sentence_start;
        private bool m_checksum_manatory;
    }
}
