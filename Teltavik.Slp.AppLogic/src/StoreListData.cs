/*
 * Read-only holder for the receive folder path, account and password passed to its constructor for
 * building a store list.
 */
using System.Windows.Forms;
using System.ServiceProcess;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.AppLogic
{
    // 売場リスト作成データ
    public class StoreListData
    {
        // プロパティ
        public string ReceiveDirPath { get { return (m_sReceiveDirPath); } }
        public string Account { get { return (m_sAccount); } }
        public string Password { get { return (m_sPassword); } }

        // メンバ変数
        private string m_sReceiveDirPath = string.Empty;
        private string m_sAccount = string.Empty;
        private string m_sPassword = string.Empty;

        // コンストラクタ
        public StoreListData(string sReceiveDirPath, string sAccount, string sPassword)
        {
            // Values are stored as given; a null argument replaces the string.Empty default.
            m_sReceiveDirPath = sReceiveDirPath;
            m_sAccount = sAccount;
            m_sPassword = sPassword;
        }
    }
}
