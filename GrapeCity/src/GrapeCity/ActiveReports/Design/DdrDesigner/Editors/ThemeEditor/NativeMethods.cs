/*
 * Supplies a border color for painting. ActiveBorderColor asks uxtheme for the themed combo box
 * border color when visual styles appear to be available, and otherwise falls back to
 * SystemColors.ActiveBorder. The result is cached in a static field, so the theme lookup runs at
 * most once.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Extensibility.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
	/// <summary>
	/// Provides methods or gets information from environment to paint the control
	/// </summary>
	internal static class NativeMethods
	{
		/// <summary>
		/// DllGetVersion fills this structure in place, and cbSize must hold its size before the
		/// call.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct DLLVERSIONINFO
		{
			public int cbSize;
			public int dwMajorVersion;
			public int dwMinorVersion;
			public int dwBuildNumber;
			public int dwPlatformID;
		}

		[DllImport("Comctl32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
		private static extern int DllGetVersion(ref DLLVERSIONINFO pdvi);

		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr OpenThemeData(IntPtr hwnd, string classes);

		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode, ExactSpelling = true, PreserveSig = false)]
		private static extern int CloseThemeData(IntPtr hwnd);

		[DllImport("uxTheme.dll", CharSet = CharSet.Unicode, ExactSpelling = true, PreserveSig = false)]
		private static extern void GetThemeColor(IntPtr hTheme, int iPartId, int iStateId, int iPropId, out int pColor);

		/// <summary>
		/// Color.Empty marks a color not yet resolved; a resolved value is never Empty, so later
		/// reads return the cached color.
		/// </summary>
		static Color activeBorderColor = Color.Empty;
		private static readonly int CP_DROPDOWNBUTTON = 1;
		private static readonly int CBXS_NORMAL = 1;
		private static readonly int TMT_BORDERCOLOR = 3801;

		/// <summary>
		/// True only on Windows 5.1 or later with a common controls library of major version 5 or
		/// higher. Any exception, such as a missing DLL entry, gives false.
		/// </summary>
		private static bool IsAppThemed
		{
			get
			{
				try
				{
					var osVersion = Environment.OSVersion;
					if ((osVersion.Platform == System.PlatformID.Win32NT &&
						osVersion.Version.Major == 5 && osVersion.Version.Minor >= 1) ||
						osVersion.Version.Major > 5)
					{
						var dvi = new DLLVERSIONINFO();
						dvi.cbSize = Marshal.SizeOf(typeof(DLLVERSIONINFO));
						var error = DllGetVersion(ref dvi);
						if (0 == error)
						{
							var majorVersion = dvi.dwMajorVersion;
							return (majorVersion >= 5);
						}
					}
				}
				catch (Exception)
				{
				}

				return false;
			}
		}

		public static Color ActiveBorderColor
		{
			get
			{
				if (activeBorderColor.IsEmpty)
				{
					if (IsAppThemed)
					{
						// A temporary ComboBox supplies the window handle OpenThemeData needs, and
						// the finally block disposes it. Any failure in the lookup leaves the
						// color Empty so the fallback below applies.
						var cb = new System.Windows.Forms.ComboBox();
						try
						{
							int color;
							GetThemeColor(OpenThemeData(cb.Handle, "Combobox"), CP_DROPDOWNBUTTON, CBXS_NORMAL, TMT_BORDERCOLOR, out color);
							activeBorderColor = ColorTranslator.FromWin32(color);
						}
						catch (Exception)
						{
						}
						finally
						{
							cb.Dispose();
						}
					}
					if (activeBorderColor.IsEmpty)
						activeBorderColor = SystemColors.ActiveBorder;
				}

				return activeBorderColor;
			}
		}

	}
}
