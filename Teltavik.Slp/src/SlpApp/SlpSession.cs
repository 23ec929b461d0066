/*
 * Holds one user's session state: its id, user name and settings, the database index it works on
 * and an optional batch index. The constructor gives the start time and the last-access time the
 * same local time.
 */
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using System;

namespace Teltavik.Slp.SlpApp
{
    public class SlpSession
    {
        public int m_nId = -1;
        public int m_nDbIdx = -1;
        /// <summary>
        /// -1 means no batch; IsBatchMode is true for any index of zero or more.
        /// </summary>
        public int m_nBatchIdx = -1;
        public string m_sUserName = "";
        public SlpUser m_UserSettings;

        public DateTime m_dSessionStartTime;
        public DateTime m_dSessionLastAccessTime;

        public bool m_bLog = true;

        public SlpSession(
            SlpUser   userSettings,
            string    sUserName,
            int       nDbIdx, 
            int       nSessionId
          )
        {
            m_nId = nSessionId;
            m_sUserName = sUserName;
            m_nDbIdx = nDbIdx;
            m_dSessionStartTime = DateTime.Now;
            m_dSessionLastAccessTime = m_dSessionStartTime;
            m_UserSettings = userSettings;


        }
        public bool IsBatchMode
        {
            get { return m_nBatchIdx >= 0; }
        }
    }


}
