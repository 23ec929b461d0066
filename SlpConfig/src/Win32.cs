/*
 * Declares shell32 and kernel32 entry points for P/Invoke: resolving special shell folder paths by
 * CSIDL value and reading strings from INI-style profile files.
 */
using System.Runtime.InteropServices; 


using System.Text;


namespace SlpConfig
{
	/*Win32接口 API*/
	public class Win32
	{

		//special directory
		public const long CSIDL_COMMON_PROGRAMS = 0x17;
		/// <summary>
		/// Like CSIDL_COMMON_PROGRAMS, this is a value for the nFolder argument of
		/// SHGetSpecialFolderPath; it selects the all-users desktop directory.
		/// </summary>
		public const long CSIDL_COMMON_DESKTOPDIRECTORY = 0x19;

		/*Shell .DLL */
		[ DllImport ( "shell32.dll", CharSet = CharSet.Auto ) ]

		public static extern bool  SHGetSpecialFolderPath ( int hWnd, string path , long nFolder ,bool fCreate );

		/*Kernel .DLL*/
		[ DllImport ( "kernel32.dll" , CharSet = CharSet.Unicode )]

		public static extern uint GetPrivateProfileStringW ( string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName );
	}
}
