/*
 * Wraps a ManualResetEvent, created unsignalled, together with two integer tags, a source handle
 * and a type, that callers set and read freely. Because the event is manual-reset, one Set
 * releases every waiter and the event stays signalled until Reset is called.
 */
using System;
using System.Threading;

namespace GpsToolsNET
{
    class gtEvent : gtObject
    {
        public gtEvent()
        {
            m_init();
        }

        public void Set()
        {
            m_event.Set();
        }

        public void Reset()
        {
            m_event.Reset();
        }

        public void Wait()
        {
            m_event.WaitOne();
        }

        public bool WaitTimeout(int timeout)
        {
            // The timeout is in milliseconds, and the result is false if the event was not
            // signalled in time.
            return m_event.WaitOne(timeout);
        }

        public void SetSourceHandle(int handle)
        {
            m_source = handle;
        }

        public int GetSourceHandle()
        {
            return m_source;
        }

        public void SetType(int type)
        {
            m_type = type;
        }

        public int GetType()
        {
            return m_type;
        }

        /// <summary>
        /// Returns the raw OS handle of the same event object that GetNETObject returns.
        /// </summary>
        public IntPtr GetNativeHandle()
        {
            return m_event.Handle;
        }

        public System.Threading.ManualResetEvent GetNETObject()
        {
            return m_event;
        }



        /***********************
		*** PRIVATE FUNCTIONS ***
		***********************/

        private void m_init()
        {
            this.m_source = 0;
            this.m_type = 0;
            this.m_event = new ManualResetEvent(false);
        }


        /********************
		*** MEMBER FIELDS ***
		********************/

        private bool m_state;
        private System.Threading.ManualResetEvent m_event;


        private int m_source;
        private int m_type;
    }
}
