/*
 * Runs a single call of a gtObject's Callback on a background thread, passing the thread wrapper
 * and an optional parameter object. Open starts the thread once and holds a reference to the
 * parameter. Close waits for the callback to return, then drops the parameter and the callback.
 * IsOpened reports m_running, which stays true from Open until Close, even after the callback has
 * finished.
 */
using System.Threading;

namespace GpsToolsNET
{
    class gtThread : gtObject
    {
        public void Open(gtObject callback, gtObject param)
        {
            // While a thread object exists, further Open calls are ignored until Close clears it.
            if (m_native_thread == null)
            {
                m_running = true;
                m_callback = callback;
                if (param != null)
                    param.AddReference();
                
                if (m_param != null)
                {
                    if (m_param.ReleaseObject() == 0)
                        m_param.__dtor();

                    m_param = null;
                }
                
                m_param = param;
                m_native_thread = new System.Threading.Thread(m_thread_stub);
                // A background thread does not keep the process running once all foreground
                // threads have ended.
                m_native_thread.IsBackground = true;
                m_native_thread.Start();
            }
        }

        public void Open(gtObject callback)
        {
            this.Open(callback, null);
        }

        public override void Close()
        {
            if (m_native_thread != null)
            {
                // Blocks until the callback returns, so a callback that never ends keeps Close
                // waiting.
                m_native_thread.Join();
                m_native_thread = null;
            }

            if (m_param != null)
            {
                if (m_param.ReleaseObject() == 0)
                    m_param.__dtor();

                m_param = null;
            }

            m_callback = null;

            m_running = false;
        }

        public bool IsOpened()
        {
            return m_running;
        }


        /***********************
		*** PRIVATE FUNCTIONS ***
		***********************/

        void m_thread_stub()
        {
            // Does only handle gtObject callbacks
            this.m_callback.Callback(this, this.m_param);
        }


        /********************
		*** MEMBER FIELDS ***
		********************/

        System.Threading.Thread m_native_thread;
        gtObject m_callback;
        gtObject m_param;

        bool m_running;
    }
}
