using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.Document.Rendering;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.SectionReportModel.CustomControls;
using IImage = GrapeCity.ActiveReports.Document.Drawing.Image;
using Image = System.Drawing.Image;
using ImageFormat = GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// Service for rendering custom (WinForms) controls
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class CustomControlRenderer : ICustomControlRenderer
	{
		/// <summary>
		/// Static instance of CustomControlRenderer using default input parameters.
		/// </summary>
		public static readonly CustomControlRenderer Instance = new CustomControlRenderer();

		/// <summary>
		/// Renders the specified control image on the page.
		/// </summary>
		public void Render(Document.Section.DrawCanvas page, CustomControl control, PointF pageOffset, float startPos, float endPos, bool isFullTrust)
		{
			// Converts the control size to pixels at 96 per unit, e.g. 2.5 x 1 gives 240 x 96. A
			// zero or negative size draws nothing.
			Size imgSize = new Size((int)(control.Size.Width * 96), (int)(control.Size.Height * 96));
			if (imgSize.Width <= 0 || imgSize.Height <= 0)
				return;

			// A control created here is temporary and destroyed after drawing.
			var winControl = control.Control ?? WinFormsService.Instance.CreateControl(control.Type, control.Size);

			Rectangle drawRect = new Rectangle(0, 0, imgSize.Width, imgSize.Height);

			var clipImage = false;

			// The 1x1 bitmap only supplies a Graphics, and its device context, to build metafiles
			// from.
			using (var bmp = new Bitmap(1, 1))
			using (var g = Graphics.FromImage(bmp))
			{
				var bounds = new RectangleF(control.Location.X, control.Location.Y, control.Size.Width, control.Size.Height);
				bounds.Offset(pageOffset);

				// The control continues from a previous page. The clip covers only its slice from
				// startPos to endPos, while the image stays at the control position. For example,
				// startPos 1 and endPos 3 show the part from 1 to 3.
				if (startPos > 0)
				{
					page.SaveClip();
					bounds.Offset(0, startPos);
					page.IntersectClip(bounds.X, bounds.Y, bounds.Width, endPos - startPos);
					bounds.Y -= startPos;
					clipImage = true;
				}
				else if (endPos < control.Size.Height)
				{
					page.SaveClip();
					page.IntersectClip(bounds.X, bounds.Y, bounds.Width, endPos - startPos);
					clipImage = true;
				}

				var img = CreateControlImage(winControl, control.CompatibilityMode, g, control.ImageType, drawRect, isFullTrust);
				page.DrawImage(img, bounds);

				// Restored only when a clip was saved, keeping SaveClip and RestoreClip paired.
				if (clipImage)
					page.RestoreClip();
			}
			// destory windows control created
			if (control.Control == null && winControl != null)
				WinFormsService.Instance.DestroyControl(winControl);
		}

		/// <summary>
		/// Two sequential ints matching the native layout. As a class it is passed by reference and
		/// receives the previous viewport origin.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class SIZE
		{
			public int Width;
			public int Height;

			public SIZE() { }

			public SIZE(int cx, int cy)
			{
				this.Width = cx;
				this.Height = cy;
			}
		}
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("gdi32.dll", CharSet = CharSet.Auto)]
		private static extern bool SetViewportOrgEx(IntPtr hDC, int x, int y, [In, Out]SIZE size);

		/// <summary>
		/// Renders the specified control image on an image.
		/// </summary>
		/// <param name="winControl">Windows control</param>
		/// <param name="image">The image.</param>
		/// <param name="rect">The drawing rectangle.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DrawControlOnImage(object winControl, Image image, Rectangle rect)
		{
			var type = winControl.GetType();
			// Matched by full type name, so these charting assemblies need not be referenced.
			switch (type.ToString())
			{
				case "SoftwareFX.ChartFX.Chart":
				case "SoftwareFX.ChartFX.Lite.Chart":
				case "ChartFX.WinForms.Chart":
					{
						// Using MS nonsupported MetaFile format to render third-part component
						// To render Chart-Fx correctly we need to use its' special method because of scaling issues.
						// Chart-FX creates Size something like 9999x9999 (not exact, but big enough to cause problems).
						// And after rendering using standard techniques (image.Dpi `no matter of above it equals Graphics.Dpi)
						// we have control icon only. So we really need to call Paint method, passing PaintStyles with an
						// appropriate value - Normal or MetaFile to render Chart correctly

						var g = Graphics.FromImage(image);

						// Draws nothing visible, but records an operation over the whole rectangle
						// (see the note in RenderToMetafile).
						g.DrawRectangle(Pens.Transparent, rect);

						// Paint is found by reflection. If no match is found, nothing is drawn and
						// the image stays empty.
						var paintMethod = type.GetMethod("Paint", new Type[] { typeof(Graphics), typeof(Rectangle), type.Assembly.GetType("ChartFX.WinForms.PaintStyles") });
						if (paintMethod != null)
						{
							var paintStyleType = paintMethod.GetParameters()[2].ParameterType;
							var paintStyleString = "Normal";
							// ChartFX.WinForms.Chart is painted in Metafile style and the others
							// in Normal; the enum name is parsed ignoring case.
							if (type.ToString().CompareTo("ChartFX.WinForms.Chart") == 0)
							{
								paintStyleString = "Metafile";
							}
							var paintStyle = Enum.Parse(paintStyleType, paintStyleString, true);

							paintMethod.Invoke(winControl, new object[] { g, rect, paintStyle });
						}

						g.Dispose();
					}
					return;
			}

			// Standard .NET rendering
			RenderControlOnImage(winControl, image, rect);
		}

		private void RenderControlOnImage(object winControl, Image image, Rectangle bounds)
		{
			var control = (Control)winControl;

			// WM_PRINT needs a window handle.
			if (!control.IsHandleCreated)
			{
				control.CreateControl();
			}
			control.PerformLayout();

			// Draws only the area both the control and the target can hold.
			var width = Math.Min(control.Width, bounds.Width);
			var height = Math.Min(control.Height, bounds.Height);

			using (var g = Graphics.FromImage(image))
			{
				var clipRect = new Rectangle(0, 0, width, height);

				g.DrawRectangle(Pens.Transparent, clipRect);

				var me = new PaintEventArgs(g, clipRect);
				var onPaintMethod = control.GetType().GetMethod("OnPaint");
				if (onPaintMethod != null)
					onPaintMethod.Invoke(control, new object[] { me });

				// The HDC is taken after the managed painting. It must be released before g is
				// used again or disposed.
				var hdc = g.GetHdc();

				RenderControlInternal(control, hdc, clipRect);

				g.ReleaseHdc(hdc);
			}
		}

		private static void RenderControlInternal(Control control, IntPtr hdc, Rectangle rect)
		{
			const int WM_PRINT = 0x0317;

			SIZE size = new SIZE(0, 0);

			// Moves the origin so a child paints at its offset inside the parent.
			SetViewportOrgEx(hdc, rect.X, rect.Y, size);

			var options = DrawingOptions.PRF_NONCLIENT | DrawingOptions.PRF_CLIENT | DrawingOptions.PRF_ERASEBKGND;

			// PRF_CHILDREN is used only when there are no child controls. Otherwise visible
			// children are drawn by the recursion below, which avoids drawing them twice.
			if (control.Controls == null || control.Controls.Count == 0)
				options = options | DrawingOptions.PRF_CHILDREN;

			// some win forms control need to be painted in a WindowsForms.Control thread.
			if (control.InvokeRequired)
				control.Invoke((System.Windows.Forms.MethodInvoker)(() =>
				{
					SendMessage(new HandleRef(control, control.Handle), WM_PRINT, hdc, (IntPtr)(int)options);
				}));
			else
				SendMessage(new HandleRef(control, control.Handle), WM_PRINT, hdc, (IntPtr)(int)options);

			foreach (Control subControl in control.Controls)
			{
				if (!subControl.Visible)
					continue;

				var subRect = subControl.Bounds;
				// Child bounds are relative to the parent, so they are shifted by the parent's
				// origin in the shared DC. Recursion depth follows control nesting.
				subRect.Offset(rect.Location);
				RenderControlInternal(subControl, hdc, subRect);
			}
		}

		/// <summary>
		/// Uses 96 when the type has no DeviceDpi property or it returns null.
		/// </summary>
		private static int GetDpi(object control)
			=> (int)(control.GetType().GetProperty("DeviceDpi")?.GetValue(control) ?? 96);

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IImage RenderToMetafile(object winControl, System.Drawing.Graphics g, Rectangle drawRect)
		{
			var mstream = new MemoryStream();
			// The region of metafile's non-transparent pixels does not cover the whole area of metafile,
			// so specified bounds is incorrect after loading from stream.
			// Do not use using here because loading metafile from non-static stream binds it,
			// so we need to hold it till the end of the report
			lock (DocumentBase<Document.Section.Page>.MetafileLockObject)
			{
				var hdc = g.GetHdc();
				// EmfPlusDual writes both EMF+ and plain EMF records. The reference HDC is
				// released before drawing because DrawControlOnImage opens its own Graphics on the
				// metafile.
				using (var metafile = new Metafile(mstream, hdc, EmfType.EmfPlusDual))
				{
					g.ReleaseHdc(hdc);
					DrawControlOnImage(winControl, metafile, drawRect);
				}
			}
			mstream.Position = 0;
			var dpi = (float)GetDpi(winControl);
			// The image takes its size from drawRect and its resolution from the control's DPI.
			return IImage.FromStream(mstream, ImageFormat.Emf, drawRect.Width, drawRect.Height, dpi, dpi);
		}

		private IImage CreateControlImage(object winControl, CompatibilityModes mode, System.Drawing.Graphics g, ImageTypes imageType, Rectangle drawRect, bool isFullTrust)
		{
			// Partial trust or cross-platform mode always forces PNG, whatever type was requested.
			if(!isFullTrust || mode == CompatibilityModes.CrossPlatform)
				imageType = ImageTypes.Png;

			var dpi = (float)GetDpi(winControl);
			IImage img;
			switch (imageType)
			{
				case ImageTypes.Wmf:
					try
					{
						// Any failure while building the metafile falls back to PNG at the same
						// size and DPI.
						img = RenderToMetafile(winControl, g, drawRect);
					}
					catch
					{
						using (var image = new Bitmap(drawRect.Width, drawRect.Height))
						{
							// The saved PNG then reports the control's DPI.
							image.SetResolution(dpi, dpi);
							DrawControlOnImage(winControl, image, drawRect);
							var stream = new MemoryStream();
							image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
							stream.Position = 0;
							img = IImage.FromStream(stream, ImageFormat.Png, drawRect.Width, drawRect.Height, dpi, dpi);
						}
					}
					break;
				case ImageTypes.Png:
					using (var image = new Bitmap(drawRect.Width, drawRect.Height))
					{
						image.SetResolution(dpi, dpi);
						DrawControlOnImage(winControl, image, drawRect);
						var stream = new MemoryStream();
						image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
						stream.Position = 0;
						img = IImage.FromStream(stream, ImageFormat.Png, drawRect.Width, drawRect.Height, dpi, dpi);
					}
					break;
				default:
					// Any other image type is rejected.
					throw new InvalidOperationException("Unsupported image type: " + imageType);
			}
			return img;
		}
	}
}
