/*
 * Reads the Windows registry through advapi32 calls: a small handle wrapper opens subkeys for
 * reading, lists value names and fetches values of two types, returning null when a native call
 * fails. The two shared roots wrap predefined handles that Dispose never closes, while keys from
 * OpenSubKey own their handle and close it on Dispose, after which every method throws.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Drawing.Gc.Support
{
	internal static class RegistryRoots
	{
		public static readonly RegistryKey CurrentUser = new RegistryKey(RegistryKey.HKEY_CURRENT_USER, true);
		public static readonly RegistryKey LocalMachine = new RegistryKey(RegistryKey.HKEY_LOCAL_MACHINE, true);
	}
	internal sealed class RegistryKey : IDisposable
	{
		const int MAX_REG_KEYNAME_SIZE = 260;
		const int MAX_REG_STRING_VALUE_SIZE = 1024;

		internal static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(-2147483647);
		internal static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(-2147483646);

		IntPtr iKey;
		/// <summary>
		/// When set, Dispose leaves the handle open; the roots pass true and opened subkeys pass
		/// false.
		/// </summary>
		private readonly bool m_ReadOnly;

		internal RegistryKey(IntPtr key, bool ReadOnly)
		{
			iKey = key;
			m_ReadOnly = ReadOnly;
		}

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
		static extern int RegOpenKeyEx(IntPtr hKey, string lpSubKey, uint ulOptions, uint samDesired, out IntPtr phkResult);
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		static extern int RegEnumValue(IntPtr hkey, uint index, StringBuilder lpValueName, ref uint lpcchValueName, IntPtr lpReserved, IntPtr lpType, IntPtr lpData, IntPtr lpcbData);
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		static extern int RegQueryValueEx(IntPtr hKey, string lpValueName, int lpReserved, ref uint lpType, IntPtr lpData, ref uint lpcbData);
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		static extern int RegQueryValueEx(IntPtr hKey, string lpValueName, int lpReserved, ref uint lpType, System.Text.StringBuilder lpData, ref uint lpcbData);
		[DllImport("advapi32.dll", SetLastError = true)]
		static extern int RegCloseKey(IntPtr hKey);

		public RegistryKey OpenSubKey(string name)
		{
			if (iKey.Equals(IntPtr.Zero))
				throw new System.ApplicationException("Cannot access a closed registry key");

			IntPtr key;
			// Any nonzero status, such as a missing subkey, yields null rather than an exception.
			if (RegOpenKeyEx(iKey, name, 0, 0x20119 /* KEY_READ */, out key) != 0)
				return null;
			return new RegistryKey(key, false);

		}

		public string[] GetValueNames()
		{
			if (iKey.Equals(IntPtr.Zero))
				throw new System.ApplicationException("Cannot access a closed registry key");


			var list = new List<string>();
			uint index = 0;
			StringBuilder sbName = new StringBuilder(MAX_REG_KEYNAME_SIZE + 1);

			// Enumeration stops at the first nonzero status, which ends the list, or after 10000
			// names; the length is reset each pass because the call overwrites it with the
			// returned name's length.
			do
			{
				uint iNameLen = MAX_REG_KEYNAME_SIZE + 1;
				if (RegEnumValue(iKey, index, sbName, ref iNameLen, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero) != 0)
					break;
				else
					list.Add(sbName.ToString());
				sbName.Clear();
				index++;
			} while (index < 10000);

			return list.ToArray();
		}

		public object GetValue(string valueName)
		{
			if (iKey.Equals(IntPtr.Zero))
				throw new System.ApplicationException("Cannot access a closed registry key");


			uint iValueType = 0;
			uint iDataLen = 0;

			// A first query with no buffer returns only the type and the data size; a failure
			// means the value is absent and yields null.
			if (RegQueryValueEx(iKey, valueName, 0, ref iValueType, IntPtr.Zero, ref iDataLen) != 0)
			{
				return null;
			}
			else if (iValueType == 1)
			{
				StringBuilder sb = new StringBuilder(MAX_REG_STRING_VALUE_SIZE + 1);
				iDataLen = (uint)(MAX_REG_STRING_VALUE_SIZE + 1);
				if (RegQueryValueEx(iKey, valueName, 0, ref iValueType, sb, ref iDataLen) == 0)
					return sb.ToString();
			}
			else if (iValueType == 7)
			{
				var data = Marshal.AllocHGlobal((int)iDataLen);
				try
				{
					if (RegQueryValueEx(iKey, valueName, 0, ref iValueType, data, ref iDataLen) == 0)
					{
						var nativeData = new byte[iDataLen];
						Marshal.Copy(data, nativeData, 0, (int)iDataLen);
						// The bytes are decoded as UTF-16 and split on null characters, so
						// trailing terminators leave empty entries: data "a\0b\0\0" gives "a",
						// "b", "", "".
						return System.Text.Encoding.Unicode.GetString(nativeData).Split('\0');
					}
				}
				finally
				{
					Marshal.FreeHGlobal(data);
				}
			}

			// Other types, and a failed second query, fall through to null.
			return null;
		}

		public void Dispose()
		{
			if (!m_ReadOnly)
				if (!iKey.Equals(IntPtr.Zero))
					RegCloseKey(iKey);
			// Clearing the handle makes later calls throw, and a second Dispose does nothing.
			iKey = IntPtr.Zero;
		}

	}
}
