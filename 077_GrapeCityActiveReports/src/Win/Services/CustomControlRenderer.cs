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
using GrapeCity.ActiveReports.SectionReportModel;
using Image = GrapeCity.ActiveReports.Document.Drawing.Image;
using ImageFormat = GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Win.Services
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class CustomControlRenderer : ICustomControlRenderer
	{
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[StructLayout(LayoutKind.Sequential)]
		private class SIZE
		{
			public int cx;
			public int cy;

			public SIZE()
			{
			}

			public SIZE(int cx, int cy)
			{
				this.cx = cx;
				this.cy = cy;
			}
		}

		[DllImport("gdi32.dll", CharSet = CharSet.Auto)]
		private static extern bool SetViewportOrgEx(IntPtr hDC, int x, int y,
			[In] [Out] SIZE size);

		/// <summary>
		/// Draws a control on the section
		/// </summary>
		/// <param name="page">A page where the control will be drawn on</param>
		/// <param name="control">A control to be drawn</param>
		/// <param name="pageOffset">An offset</param>
		/// <param name="startPos">A start position of the control. It will be different from 0 only if the control will be split between the pages</param>
		/// <param name="endPos">An end position of the control. It will be different from control height only if the control will be split between the pages</param>
		/// <param name="isFullTrust">Shows whether we are run in FullTrust or not</param>
		public void Render(DrawCanvas page, CustomControl control, PointF pageOffset,
			float startPos, float endPos, bool isFullTrust)
		{
			// Control size is taken to be in inches and converted to 96 DPI pixels, e.g. 2.5 in ->
			// 240 px; a result of zero or less draws nothing.
			var controlSize = new Size((int) (control.Size.Width * 96), (int) (control.Size.Height * 96));
			if (controlSize.Width <= 0 || controlSize.Height <= 0)
				return;

			var winControl = control.Control;
			if (winControl == null)
			{
				// A control created here is destroyed once drawing ends.
				winControl = WinFormsService.Instance.CreateControl(control.Type, control.Size);
			}

			var drawRect = new Rectangle(0, 0, controlSize.Width, controlSize.Height);
			// The 1x1 bitmap only supplies a reference Graphics for the metafile device context.
			using (var imageToDraw = new Bitmap(1, 1))
			using (var graphics = Graphics.FromImage(imageToDraw))
			{
				var controlRect = new RectangleF(control.Location.X, control.Location.Y,
					control.Size.Width, control.Size.Height);
				controlRect.Offset(pageOffset);
				var clippedCanvas = false;
				// For a later page slice, the clip is set from startPos down endPos - startPos
				// units, then the image is moved up by startPos so only that slice shows.
				if (startPos > 0)
				{
					page.SaveClip();
					controlRect.Offset(0, startPos);
					page.IntersectClip(controlRect.X, controlRect.Y, controlRect.Width, endPos - startPos);
					controlRect.Y -= startPos;
					clippedCanvas = true;
				}
				else if (endPos < control.Size.Height)
				{
					page.SaveClip();
					page.IntersectClip(controlRect.X, controlRect.Y, controlRect.Width, endPos - startPos);
					clippedCanvas = true;
				}

				var img = CreateControlImage(winControl, control.CompatibilityMode, graphics, control.ImageType,
					drawRect, isFullTrust);
				page.DrawImage(img, controlRect, "", "", "");
				// Each SaveClip above is paired with exactly one RestoreClip here.
				if (clippedCanvas)
					page.RestoreClip();
			}

			// Only controls created in this method are destroyed; a control supplied by the caller
			// is left alone.
			if (control.Control == null && winControl != null)
			{
				WinFormsService.Instance.DestroyControl(winControl);
			}
		}

		/// <summary>
		/// Draws control on the image
		/// </summary>
		/// <param name="winControl">a control</param>
		/// <param name="image">an image to draw control on</param>
		/// <param name="rect">destination rectangle</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DrawControlOnImage(object winControl, System.Drawing.Image image, Rectangle rect)
		{
			var t = winControl.GetType();
			var name = t.ToString();
			// Chart controls matched by type name are painted through their own Paint method,
			// found by reflection, not through WM_PRINT.
			if (name.CompareTo("SoftwareFX.ChartFX.Chart") == 0 ||
				name.CompareTo("SoftwareFX.ChartFX.Lite.Chart") == 0 ||
				name.CompareTo("ChartFX.WinForms.Chart") == 0)
			{
				var g = Graphics.FromImage(image);
				//need to ensure alpha channel is populated
				g.DrawRectangle(Pens.Transparent, rect);
				var mi = t.GetMethod("Paint", new[]
				{
					typeof(Graphics),
					typeof(Rectangle),
					t.Assembly.GetType("ChartFX.WinForms.PaintStyles")
				});
				// If no matching Paint overload exists, only the transparent rectangle gets drawn.
				if (mi != null)
				{
					var paintStylesType = mi.GetParameters()[2].ParameterType;
					var paintStyleName = "Normal";
					// The ChartFX.WinForms chart paints with the Metafile style; the other two use
					// Normal.
					if (name.CompareTo("ChartFX.WinForms.Chart") == 0)
						paintStyleName = "Metafile";
					var paintStyles = Enum.Parse(paintStylesType, paintStyleName, true);
					mi.Invoke(winControl, new[] {g, rect, paintStyles});
				}

				g.Dispose();
			}
			else
				RenderControlOnImage(winControl, image, rect);
		}

		private void RenderControlOnImage(object winControl, System.Drawing.Image image, Rectangle bounds)
		{
			var ctrl = (Control) winControl;
			// A window handle is needed before WM_PRINT can be sent.
			if (!ctrl.IsHandleCreated)
				ctrl.CreateControl();
			ctrl.PerformLayout();
			// The painted area is limited to the smaller of the control and the target bounds.
			var width = Math.Min(ctrl.Width, bounds.Width);
			var height = Math.Min(ctrl.Height, bounds.Height);
			using (var g = Graphics.FromImage(image))
			{
				var rect = new Rectangle(0, 0, width, height);
				g.DrawRectangle(Pens.Transparent,
					rect); //need to ensure alpha channel is populated
				var e = new PaintEventArgs(g, rect);
				// Only a public OnPaint is found by this lookup; the protected Control.OnPaint is
				// not.
				var onPaint = ctrl.GetType().GetMethod("OnPaint");
				if (onPaint != null)
					onPaint.Invoke(ctrl, new object[] {e});
				// The device context is held only during the WM_PRINT calls and released before
				// the Graphics is disposed.
				var hDC = g.GetHdc();
				RenderControlInternal(ctrl, hDC, rect);
				g.ReleaseHdc(hDC);
			}
		}

		private static void RenderControlInternal(Control control, IntPtr hdc, Rectangle rect)
		{
			var sz = new SIZE(0, 0);
			SetViewportOrgEx(hdc, rect.X, rect.Y, sz);
			// PRF_CHILDREN is asked for only when there are no child controls, because the loop
			// below prints visible children itself, offset by their bounds.
			var option = DrawingOptions.PRF_NONCLIENT | DrawingOptions.PRF_CLIENT | DrawingOptions.PRF_ERASEBKGND;
			if (control.Controls == null || control.Controls.Count == 0)
				option |= DrawingOptions.PRF_CHILDREN;
			// WM_PRINT is sent on the thread that owns the control.
			if (control.InvokeRequired)
				control.Invoke((MethodInvoker) delegate
				{
					SendMessage(new HandleRef(control, control.Handle), 791 /*WM_PRINT*/, hdc, (IntPtr) (int) option);
				});
			else
				SendMessage(new HandleRef(control, control.Handle), 791 /*WM_PRINT*/, hdc, (IntPtr) (int) option);
			foreach (Control c in control.Controls)
			{
				if (c.Visible)
				{
					var r = c.Bounds;
					r.Offset(rect.Location);
					RenderControlInternal(c, hdc, r);
				}
			}
		}

		private static int GetDpi(object control)
		{
			// Falls back to 96 when DeviceDpi is missing or not an int.
			return control.GetType().GetProperty("DeviceDpi")?.GetValue(control) is int dpi ? dpi : 96;
		}

		/// <summary>
		/// Draws control on the image represented with metafile
		/// </summary>
		/// <param name="winControl">a control</param>
		/// <param name="g">the graphics</param>
		/// <param name="drawRect">destination rectangle</param>
		/// <remarks>
		/// Implementation of this method cannot be inlined because it is an optional part of control rendering and this kind of rendering
		/// is declared obsolete in Windows Forms.
		/// </remarks>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Image RenderToMetafile(object winControl, Graphics g, Rectangle drawRect)
		{
			var ms = new MemoryStream();
			// need lock to prevent distortion in the control image
			lock (DocumentBase<Page>.MetafileLockObject)
			{
				var hdc = g.GetHdc();
				using (var metaFile = new Metafile(ms, hdc, EmfType.EmfPlusDual))
				{
					// The HDC is released before drawing into the metafile, because the metafile
					// gets its own Graphics.
					g.ReleaseHdc(hdc);
					DrawControlOnImage(winControl, metaFile, drawRect);
				}
			}
			// The stream is rewound so the image is read from the start.
			ms.Position = 0;
			// The control's DeviceDpi is read with reflection; controls without it use 96 DPI.
			var deviceDpi = GetDpi(winControl);
			return Image.FromStream(ms, ImageFormat.Emf, drawRect.Width, drawRect.Height, deviceDpi, deviceDpi);
		}

		private Image CreateControlImage(object winControl, CompatibilityModes mode, Graphics g,
			ImageTypes imageType, Rectangle drawRect, bool isFullTrust)
		{
			// Without full trust or in cross-platform mode, PNG is always used.
			if (!isFullTrust || mode == CompatibilityModes.CrossPlatform)
				imageType = ImageTypes.PNG;
			var deviceDpi = GetDpi(winControl);
			Image img;
			switch (imageType)
			{
				case ImageTypes.Metafile:
				{
					try
					{
						img = RenderToMetafile(winControl, g, drawRect);
					}
					catch
					{
						using (var image = new Bitmap(drawRect.Width, drawRect.Height))
						{
							image.SetResolution(deviceDpi, deviceDpi);
							DrawControlOnImage(winControl, image, drawRect);
							var ms = new MemoryStream();
							image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
							ms.Position = 0;
							img = Image.FromStream(ms, ImageFormat.Png, drawRect.Width, drawRect.Height, deviceDpi, deviceDpi);
							break;
						}
					}

					break;
				}
				case ImageTypes.PNG:
				{
					using (var image = new Bitmap(drawRect.Width, drawRect.Height))
					{
						image.SetResolution(deviceDpi, deviceDpi);
						DrawControlOnImage(winControl, image, drawRect);
						var ms = new MemoryStream();
						image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
						ms.Position = 0;
						img = Image.FromStream(ms, ImageFormat.Png, drawRect.Width, drawRect.Height, deviceDpi, deviceDpi);
					}

					break;
				}
				default:
				{
					throw new InvalidOperationException("Unsupported image type: " + imageType);
				}
			}

			return img;
		}

		/// <summary>The singleton instance of the <see cref="CustomControlRenderer"/>.</summary>
		public static readonly CustomControlRenderer Instance = new CustomControlRenderer();
	}
}
