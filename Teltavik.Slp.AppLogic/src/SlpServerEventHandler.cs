namespace Teltavik.Slp.AppLogic
{
    using Teltavik.Slp.Setup;
    using System;
    using System.Runtime.Remoting.Channels;

    // サーバ切断時の通知用例外
    public class SlpServerLostException : Exception
    {
        public SlpServerLostException(string sMsg)
            : base(sMsg)
        {
        }
    }

    // SlpServer側より呼び出し可能なメソッドを定義したクラス
    [Serializable]
    public class SlpServerEventHandler : MarshalByRefObject
    {
        public SetupServer m_SetupServer;
        public bool m_bIgnoreSetupRefresh;
        public int m_nSessionId;

        public SlpServerEventHandler(SetupServer setupServer, int nSessionId)
        {
            m_nSessionId = -1;

            m_SetupServer = setupServer;
            m_nSessionId = nSessionId;

            // Subscribing here keeps this handler reachable from the server's event; RemoveEvent
            // must be called to detach it.
            m_SetupServer.SlpSetupEvent += new SlpSetupEventHandler(this.OnSetupEvent);
        }

        public void RemoveEvent()
        {
            if (this.m_SetupServer != null)
            {
                // A new delegate for the same method and target removes the earlier subscription,
                // since delegates compare by method and target.
                this.m_SetupServer.SlpSetupEvent -= new SlpSetupEventHandler(this.OnSetupEvent);
            }
        }

        public void OnSetupEvent(SlpSetupEventId nEventId)
        {
            if (nEventId == SlpSetupEventId.Refresh)
            {
                // When set, refresh events are dropped without reloading settings or logging.
                if (this.m_bIgnoreSetupRefresh)
                {
                    return;
                }
                try
                {
                    // The refreshed setup is written into the shared static field first, then
                    // copied to the application.
                    this.m_SetupServer.RefreshSetup(this.m_nSessionId, out SlpClient.m_Setup);
                    SlpApp.theApp.theSetup = SlpClient.m_Setup;
                    SlpApp.theApp.m_EventLog = SlpClient.m_EventLog;
                    SlpApp.theApp.m_EventLog.LogMessage("Got setup event : " + nEventId.ToString());
                }
                catch (Exception exception)
                {
                    // Failures during refresh are only logged; with no event log they are silently
                    // discarded.
                    if (SlpClient.m_EventLog != null)
                    {
                        SlpClient.m_EventLog.LogException(exception);
                    }
                }
            }
        }
    }
}
