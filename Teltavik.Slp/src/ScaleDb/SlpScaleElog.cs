/*
 * Takes a serializable snapshot of a scale's id, error lists and alarm flag.
 */
using System;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
    [Serializable]
    public class SlpScaleElog
    {
        public int m_nId;
        public SlpArrayList m_aCommsErrors;
        public SlpArrayList m_aScaleErrors;
        public bool m_bHasAlarm;

        // Constructor
        public SlpScaleElog()
        {
        }

        public SlpScaleElog(SlpScale scale)
        {
            // The lock on the scale object makes the four reads a single step for any other code
            // that locks the same scale.
            lock (scale)
            {
                m_nId = scale.m_nId;
                m_aCommsErrors = new SlpArrayList(scale.m_aCommsErrors);
                m_aScaleErrors = new SlpArrayList(scale.m_aScaleErrors);
                m_bHasAlarm = scale.m_bHasAlarm;
            }
        }
    }
}
