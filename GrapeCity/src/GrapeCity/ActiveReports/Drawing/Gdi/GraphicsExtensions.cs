/*
 * Tells whether a GDI+ Graphics draws to a printer by asking GDI for the device technology of its
 * device context. It needs Windows: on other platforms, or when the query throws, the answer is
 * false.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Drawing.Gdi;

/// <summary>
/// Extension methods for <see cref="Graphics"/>.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class GraphicsExtensions
{
	[DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
	private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

	private const int TECHNOLOGY = 2;
	private const int DT_RASDISPLAY = 1;
	private const int DT_RASPRINTER = 2;
	private const int DT_RASCAMERA = 3;
	private const int DT_CHARSTREAM = 4;
	private const int DT_METAFILE = 5;
	private const int DT_DISPFILE = 6;

	/// <summary>
	/// Determines whether the <see cref="Graphics"/> represents printing layout.
	/// </summary>
	/// <param name="graphics">Graphics instance to check.</param>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static bool IsPrinter(this Graphics graphics)
	{
		if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			return false;
		try
		{
			return IsPrinterImpl(graphics);
		}
#pragma warning disable CC0004 // 'catch' block prevents any exceptions from being raised
		catch // NOSONAR
		{
		}
#pragma warning restore CC0004 // 'catch' block prevents any exceptions from being raised

		return false;
	}

	/// <summary>
	/// Kept out of line so the gdi32 call sits in its own method, which is reached only after the
	/// platform check and inside the caller's try.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool IsPrinterImpl(this Graphics graphics)
	{
		var hdc = graphics.GetHdc();
		var cap = GetDeviceCaps(hdc, TECHNOLOGY);
		// GetHdc must be paired with ReleaseHdc before the Graphics can be drawn on again.
		graphics.ReleaseHdc(hdc);
		// Only raster printers and character-stream devices count as printers; displays, metafiles
		// and other technologies give false.
		return cap == DT_RASPRINTER || cap == DT_CHARSTREAM;
	}
}
