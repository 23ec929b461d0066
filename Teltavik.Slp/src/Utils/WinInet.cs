/*
 * Declares WinInet functions and constants for FTP transfers. A caller opens a session with
 * InternetOpen, connects with InternetConnect using INTERNET_SERVICE_FTP, then uploads, downloads
 * or creates directories through that connection handle. Afterwards it closes the connection and
 * session handles with InternetCloseHandle. Handles are ints, and zero means the open or connect
 * failed.
 */
using System.Runtime.InteropServices;


namespace Teltavik.Slp.Utils
{
    public class WinInet
    {
        public const int INTERNET_DEFAULT_FTP_PORT = 21;
        public const int INTERNET_OPEN_TYPE_DIRECT = 1;
        public const int INTERNET_SERVICE_FTP = 1;
        public const int FILE_ATTRIBUTE_NORMAL = 128;
        /// <summary>
        /// Passed as dwFlags to FtpPutFile and FtpGetFile so that files transfer without
        /// line-ending conversion.
        /// </summary>
        public const int FTP_TRANSFER_TYPE_BINARY = 0x00000002;

        [DllImport("Wininet.dll", CharSet = CharSet.Auto)]
        public static extern int InternetOpen(string lpszAgent,
            int dwAccessType,
            string lpszProxyName,
            string lpszProxyBypass,
            int dwFlags);

        [DllImport("Wininet.dll", CharSet = CharSet.Auto)]
        public static extern int InternetConnect(int hInternet,
            string lpszServerName,
            int nServerPort,
            string lpszUsername,
            string lpszPassword,
            int dwService,
            int dwFlags,
            int dwContext);
        [DllImport("Wininet.dll", CharSet = CharSet.Auto)]
        public static extern bool InternetCloseHandle(int hInternet);

        [DllImport("Wininet.dll", CharSet = CharSet.Auto)]
        public static extern bool FtpPutFile(int hConnect, 
            string lpszLocalFile, 
            string lpszNewRemoteFile,
            int dwFlags, 
            int dwContext);

        [DllImport("Wininet.dll", CharSet = CharSet.Auto)]
        public static extern bool FtpCreateDirectory(int hConnect,
            string lpszDirectory);

        /// <summary>
        /// fFailIfExists makes the download fail when the local file already exists, and
        /// FILE_ATTRIBUTE_NORMAL fits dwFlagsAndAttributes.
        /// </summary>
        [DllImport("Wininet.dll", CharSet = CharSet.Auto)]
        public static extern bool FtpGetFile(int hConnect,
            string lpszRemoteFile,
            string lpszNewFile,
            bool fFailIfExists,
            int dwFlagsAndAttributes,
            int dwFlags,
            int dwContext);
    }
}
