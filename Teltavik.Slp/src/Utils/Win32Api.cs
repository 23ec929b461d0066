/*
 * Declares native Windows functions and structures for P/Invoke: serial port access through
 * kernel32 file handles and comm state, keyboard state, special folder lookup, system error text,
 * mapped network drives, and four functions exported by SELicense.dll. Handles are passed as int
 * rather than IntPtr. Most functions return the raw Win32 result, so callers must check return
 * values themselves. Only SHGetSpecialFolderPath has managed code, which wraps the native call
 * with a buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Teltavik.Slp.Utils
{
    /// <summary>
    /// Win32Api
    /// </summary>
    public class Win32Api
    {
        public const int VK_SHIFT = 0x10;
        public const int VK_CONTROL = 0x11;

        /// <summary>
        /// The opened handle comes back as an int and is released with CloseHandle;
        /// INVALID_HANDLE_VALUE arrives as -1.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int CreateFile(string sFileName, uint dwDesiredAccess, uint dwShareMode, uint lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, uint hTemplateFile);

        [DllImport("kernel32.dll")]
        public static extern int CloseHandle(int nHandle);

        /// <summary>
        /// Passing the first element of a byte array by ref hands the native side the array's
        /// address, so the byte count must not exceed the elements available from that element on.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int WriteFile(int nHandle, ref byte aBytes, int nNumberOfBytesToWrite, ref int NumberOfBytesWritten, int lpOverlapped);
        [DllImport("kernel32.dll")]
        public static extern int ReadFile(int nHandle, ref byte aBytes, int nNumberOfBytesToRead, ref int NumberOfBytesRead, int lpOverlapped);

        [DllImport("kernel32.dll")]
        public static extern int GetCommState(int nHandle, ref DCB dcb);

        [DllImport("kernel32.dll")]
        public static extern int BuildCommDCB(string sPortSettings, ref DCB dcb);

        [DllImport("kernel32.dll")]
        public static extern int SetCommState(int nHandle, ref DCB dcb);

        [DllImport("kernel32.dll")]
        public static extern int SetCommTimeouts(int nHandle, ref COMMTIMEOUTS commtimeouts);

        public struct COMMTIMEOUTS
        {
            public uint ReadIntervalTimeout;
            public uint ReadTotalTimeoutMultiplier;
            public uint ReadTotalTimeoutConstant;
            public uint WriteTotalTimeoutMultiplier;
            public uint WriteTotalTimeoutConstant;
        }

        /// <summary>
        /// Field order and sizes follow the native DCB; DCBlength must hold the structure's size,
        /// and reading with GetCommState, editing, then writing back with SetCommState keeps the
        /// settings that were not changed.
        /// </summary>
        public struct DCB
        {
            public uint DCBlength;
            public uint BaudRate;
            /// <summary>
            /// Packs the native one-bit and two-bit flag fields, whose positions are given by
            /// DcbFlags.
            /// </summary>
            public uint fFlag;
            public ushort wReserved;
            public ushort XonLim;
            public ushort XoffLim;
            public byte ByteSize;
            public byte Parity;
            public byte StopBits;
            public byte XonChar;
            public byte XoffChar;
            public byte ErrorChar;
            public byte EofChar;
            public byte EvtChar;

            public ushort wReserved1;
        }

        /// <summary>
        /// Values are bit indices, not masks: fOutX = 8 means mask 1 &lt;&lt; 8 = 256. DTR control
        /// spans bits 4 and 5 and RTS control spans bits 12 and 13, each a two-bit value.
        /// </summary>
        public enum DcbFlags
        {
            fBinary = 0,
            fParity = 1,
            fOutxCtsFlow = 2,
            fOutxDsrFlow = 3,
            fDtrControlLower = 4,
            fDtrControlUpper = 5,
            fDsrSensitivity = 6,
            fTXContinueOnXoff = 7,
            fOutX = 8,
            fInX = 9,
            fErrorChar = 10,
            fNull = 11,
            fRtsControlLower = 12,
            fRtsControlUpper = 13,
            fAbortOnError = 14
        }
        /// <summary>
        /// The high-order bit of the result is set while the key is down, so a negative return
        /// means the key is pressed.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern short GetKeyState(int nVirtKey);

        /// <summary>
        /// Passed as nFolder to select the Startup folder.
        /// </summary>
        public const int StartupFolder = 7;
        [DllImport("shell32.dll", EntryPoint = "SHGetSpecialFolderPath")]
        private static extern int SHGetSpecialFolderPathNative(int nHandle, StringBuilder sPath, int nFolder, int bCreate);

        public static int SHGetSpecialFolderPath(int nHandle, ref string sPath, int nFolder, int bCreate)
        {
            // 260 characters is MAX_PATH, the minimum buffer size the native function requires.
            StringBuilder buffer = new StringBuilder(260);
            // A nonzero result means success; sPath receives the buffer contents whether or not
            // the call succeeded.
            int result = SHGetSpecialFolderPathNative(nHandle, buffer, nFolder, bCreate);
            sPath = buffer.ToString();
            return result;
        }

        [DllImport("SELicense.dll", CharSet = CharSet.Unicode)]
        public static extern bool SE_CheckLicenseFF(string lpszAppName, int unLimitDay);

        [DllImport("SELicense.dll", CharSet = CharSet.Unicode)]
        public static extern bool SE_UpdateLicense(string lpszAppName);

        [DllImport("SELicense.dll", CharSet = CharSet.Unicode)]
        public static extern bool SE_CheckLicenseNoDialogFF(string lpszAppName, int unLimitDay);

        [DllImport("SELicense.dll", CharSet = CharSet.Unicode)]
        public static extern int SE_CheckExpiryPeriodFF(string lpszAppName, int unExpiryPeriod);

        /// <summary>
        /// With FORMAT_MESSAGE_FROM_SYSTEM, dwMessageId is a system error code and the text is
        /// written into lpBuffer, whose capacity goes in nSize; the return value is the number of
        /// characters written, or zero on failure.
        /// </summary>
        [DllImport("kernel32.dll",
            CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern uint FormatMessage(
         // Formatting options
            uint dwFlags,
         // Location of message definition
            IntPtr lpSource,
         // Message definition
            uint dwMessageId,
         // Desired language
            uint dwLanguageId,
         // Output buffer
            System.Text.StringBuilder lpBuffer,
         // Size of output buffer
         int nSize,   // Placeholder arguments
         IntPtr Arguments);

        public const uint FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;

        #region 修改网络盘路径
        #region Win32 API

        /// <summary>
        /// The sequential Unicode layout with LPWStr strings matches the wide-character structure
        /// that WNetAddConnection2 reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct NETRESOURCE
        {
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpLocalName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpRemoteName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpComment;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpProvider;
        }

        /// <summary>
        /// Returns zero on success and a Win32 error code otherwise; fForce drops the connection
        /// even while files are open.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        public static extern int WNetCancelConnection2(
            string lpName,
            int dwFlags,
            bool fForce);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        public static extern int WNetAddConnection2(
            ref NETRESOURCE lpNetResource,
            string lpPassword,
            string lpUsername,
            int dwFlags);

        #endregion
        #endregion
    }
}
