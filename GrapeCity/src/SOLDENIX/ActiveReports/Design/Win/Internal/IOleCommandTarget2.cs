/*
 * COM import of a command-target interface that queries the status of commands and executes
 * commands within a command group, identified by GUID.
 */
using System;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[ComImport]
	[ComVisible(true)]
	[Guid("B722BCCB-4E68-101B-A2BC-00AA00404770")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IOleCommandTarget2
	{
		/// <summary>
		/// With PreserveSig and an I4 return, both methods hand back the raw HRESULT as an int, so
		/// failure codes reach the caller as values rather than as exceptions.
		/// </summary>
		[PreserveSig]
		[return: MarshalAs(UnmanagedType.I4)]
		int QueryStatus(ref Guid commandGroup, int commandCount, [In, Out] OleCommandInfo commands, [In, Out] IntPtr commandText);

		[PreserveSig]
		[return: MarshalAs(UnmanagedType.I4)]
		int Exec(ref Guid commandGroup, int commandId, int executeOptions, [In, MarshalAs(UnmanagedType.LPArray)] object[] input, IntPtr output);
	}
}
