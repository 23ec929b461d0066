/*
 * Reports whether a fixed number of milliseconds has passed since construction, measured on the
 * local wall clock, so clock adjustments shift the result.
 */
using System;

namespace Teltavik.Slp.Utils
{
	/// <summary>
	/// Summary description for Timer
	/// </summary>
    public class SlpTimer
	{
		System.DateTime m_StartTime;
        long m_millisecondTimeout;

        public SlpTimer(long millisecondTimeout)
		{
			m_StartTime = System.DateTime.Now;
			m_millisecondTimeout = millisecondTimeout;
		}

		public bool IsTimedOut()
		{
			// The comparison is strict: with a 1000 ms timeout, exactly 1000.0 elapsed
			// milliseconds is not yet timed out.
			return ((System.DateTime.Now - m_StartTime).TotalMilliseconds > m_millisecondTimeout);
		}
	}
}
