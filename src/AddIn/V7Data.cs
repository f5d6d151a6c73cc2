/*
 * Static holder for the host connection. On assignment it is cast once to the event and
 * status-line interfaces that all add-in code shares.
 */
namespace Recar2.AddIn
{
	internal class V7Data
	{
		public static object V7Object
		{
			get { return m_V7Object; }
			set { 
                m_V7Object = value;
                m_AsyncEvent = (IAsyncEvent)value;
                m_StatusLine = (IStatusLine)value;
            }
		}

        public static IAsyncEvent AsyncEvent
		{
			get { return m_AsyncEvent; }
		}
		
		public static IStatusLine StatusLine
		{
			get { return m_StatusLine; }
		}

		static private object m_V7Object;
		static private IAsyncEvent m_AsyncEvent;
		static private IStatusLine m_StatusLine;
	}
}
