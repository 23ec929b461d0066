/*
 * Draws a Windows Forms control onto a report page as an image. Render sizes the image from the
 * report control, clips the page to the slice between startPos and endPos, and gets an EMF+
 * metafile or a PNG from CreateControlImage. Both formats paint through DrawControlOnImage. Three
 * chart type names are painted through their own Paint method found by reflection. Any other
 * control is painted through a public OnPaint if present, then by a WM_PRINT message sent to it
 * and, recursively, to each visible child. When the report control holds no live control, a
 * temporary one is created through WinFormsService and destroyed after drawing.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.SectionReportModel;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Reflection;
using GrapeCity.ActiveReports.Export;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using Image = GrapeCity.ActiveReports.Document.Drawing.Image;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class CustomControlRenderer : ICustomControlRenderer
	{
		/// <summary>
		/// The class has no instance fields, so this single instance serves all callers.
		/// </summary>
		public static readonly CustomControlRenderer Instance = new CustomControlRenderer();

		/// <summary>
		/// Asks a window to draw itself into the device context passed as wParam; lParam carries
		/// the PRF_* options.
		/// </summary>
		private const int WM_PRINT = 0x0317;

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Moves the device context origin so WM_PRINT output lands at a child's offset; the
		/// previous origin is written into the last argument.
		/// </summary>
		[DllImport("gdi32", CharSet = CharSet.Auto)]
		private static extern bool SetViewportOrgEx(IntPtr hDC, int x, int y, [In, Out] NativePoint size);

		/// <summary>
		/// Sequential layout lets this class be marshalled by reference as the native POINT that
		/// receives the old origin.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class NativePoint
		{
			public int X;
			public int Y;
			public NativePoint() { }
			public NativePoint(int x, int y)
			{
				this.X = x;
				this.Y = y;
			}
		}

		public void Render(DrawCanvas page, CustomControl control, PointF pageOffset, float startPos, float endPos, bool isFullTrust)
		{
			// Pixel size is the control size times 96, the resolution later given to the metafile;
			// e.g. 2 x 0.5 gives 192 x 48. If either side truncates to zero, nothing is drawn.
			Size imageSize = new Size(
				(int)(control.Size.Width * 96),
				(int)(control.Size.Height * 96)
				);
			if (imageSize.Width <= 0 || imageSize.Height <= 0)
				return;
			// With no live control on the report object, a temporary one is built from its type
			// and size and is destroyed at the end of Render.
			var control1 = control.Control;
			if (control1 == null)
				control1 = WinFormsService.Instance.CreateControl(control.Type, control.Size);
			var drawRect = new Rectangle(0, 0, imageSize.Width, imageSize.Height);

			bool isClipworked = false;
			// calculate the rectangle to be rendered.  The rectangle we are passed is showing the location of 
			// the control on the report.  We then regenerate an image of this size and location and it will 
			// be shown on the page.  We only need to generate that part of the image that will show on the page.
			RectangleF r;
			// The 1x1 bitmap only supplies a Graphics whose device context is the reference for
			// the metafile in RenderToMetafile.
			using (var nonScaledImage = new Bitmap(1, 1))
			using (var g = Graphics.FromImage(nonScaledImage))
			{
				r = new RectangleF(control.Location.X, control.Location.Y, control.Size.Width, control.Size.Height);
				r.Offset(pageOffset);
				// For a control continued from an earlier page, the clip starts startPos below its
				// top and is endPos - startPos high, and r ends back at its original Y. So only
				// the slice from startPos to endPos shows; e.g. top 1, startPos 0.5, endPos 1.5
				// clips to 1.5–2.5 while the image still starts at 1.
				if (startPos > 0)
				{
					page.SaveClip();
					r.Offset(0, startPos);
					page.IntersectClip(r.X, r.Y, r.Width, endPos - startPos);
					r.Y -= startPos;
					isClipworked = true;
				}
				else if (endPos < control.Size.Height)
				{
					// The control starts here but is cut at endPos, so the clip keeps its top
					// endPos - startPos units.
					page.SaveClip();
					page.IntersectClip(r.X, r.Y, r.Width, endPos - startPos);
					isClipworked = true;
				}

				// The image is always drawRect pixels from 0,0 and is drawn into r in page units.
				var image = CreateControlImage(control1, control.CompatibilityMode, g, control.ImageType, drawRect, isFullTrust);
				page.DrawImage(image, r, "", "", "");
				if (isClipworked)
				{
					// RestoreClip runs only after a matching SaveClip.
					page.RestoreClip();
				}
			}
			// Only the temporary control is destroyed; a control owned by the report object is
			// left alone.
			if (control.Control == null && control1 != null)
			{
				WinFormsService.Instance.DestroyControl(control1);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DrawControlOnImage(object winControl, System.Drawing.Image image, Rectangle rect)
		{
			var type = winControl.GetType();
			var typeName = type.ToString();
			switch (typeName)
			{
				case "SoftwareFX.ChartFX.Lite.Chart":
				case "SoftwareFX.ChartFX.Chart":
				case "ChartFX.WinForms.Chart":
					{
						var graphics = Graphics.FromImage(image);
						graphics.DrawRectangle(Pens.Transparent, rect);
						// The enum parameter type is looked up by name in the control's own
						// assembly; if no matching Paint is found, nothing is painted and the
						// generic path is not tried.
						var paint = type.GetMethod("Paint", new[] { typeof(Graphics), typeof(Rectangle), type.Assembly.GetType("ChartFX.WinForms.PaintStyles") });
						if (paint != null)
						{
							// The enum type comes from the found parameter and is parsed
							// case-insensitively: Metafile for one type name, Normal for the
							// others.
							Type psType = paint.GetParameters()[2].ParameterType;
							string psValue = "Normal";
							if (typeName.CompareTo("ChartFX.WinForms.Chart") == 0)
							{
								psValue = "Metafile";
							}
							var psObj = Enum.Parse(psType, psValue, true);
							paint.Invoke(winControl, new[] { graphics, rect, psObj });
						}
						graphics.Dispose();
						return;
					}
			}
			// Any other type takes the generic path, which casts winControl to Control.
			RenderControlOnImage(winControl, image, rect);
		}

		private void RenderControlOnImage(object winControl, System.Drawing.Image image, Rectangle bounds)
		{
			var control = (Control)winControl;
			// WM_PRINT needs a window handle, so one is created if missing, and layout runs so
			// children are positioned first.
			if (!control.IsHandleCreated)
				control.CreateControl();
			control.PerformLayout();

			//Setting initial or terminating values for the rectangle from which the control will be drawn
			int width = Math.Min(control.Width, bounds.Width);
			// The paint area is the smaller size on each axis; e.g. a 300x100 control into 200x150
			// bounds gives 200x100.
			int height = Math.Min(control.Height, bounds.Height);
			using (Graphics refGfx = Graphics.FromImage(image))
			{
				var r = new Rectangle(0, 0, width, height);
				refGfx.DrawRectangle(Pens.Transparent, r);
				PaintEventArgs pa = new PaintEventArgs(refGfx, r);
				// GetMethod by name finds only public methods, so this runs an OnPaint only where
				// the control's type makes one public.
				var paintMethod = control.GetType().GetMethod("OnPaint");
				if (paintMethod != null)
				{
					paintMethod.Invoke(control, new object[] { pa });
				}
				// The same surface then gets WM_PRINT through its HDC, which is released before
				// the Graphics is disposed.
				var hDC = refGfx.GetHdc();
				RenderControlInternal(control, hDC, r);
				refGfx.ReleaseHdc(hDC);
			}
		}

		/// <summary>
		/// Child offsets add up through the recursion; e.g. a child at 10,5 inside a parent drawn
		/// at 20,0 is printed at 30,5.
		/// </summary>
		private static void RenderControlInternal(Control control, IntPtr hdc, Rectangle rect)
		{
			var origin = new NativePoint(0, 0);
			SetViewportOrgEx(hdc, rect.X, rect.Y, origin);
			DrawingOptions option = DrawingOptions.PRF_NONCLIENT | DrawingOptions.PRF_CLIENT | DrawingOptions.PRF_ERASEBKGND;
			// PRF_CHILDREN is added only for a control without children; with children, each
			// visible one is printed by the loop below.
			if (control.Controls == null || control.Controls.Count == 0)
				option |= DrawingOptions.PRF_CHILDREN;

			// From another thread the message is sent on the control's own thread; Invoke and
			// SendMessage both wait, so hdc is still valid afterwards.
			if (control.InvokeRequired)
			{
				control.Invoke(new MethodInvoker(
					delegate
					{
						SendMessage(new HandleRef(control, control.Handle), WM_PRINT, hdc, (IntPtr)(int)option);
					}));
			}
			else
			{
				SendMessage(new HandleRef(control, control.Handle), WM_PRINT, hdc, (IntPtr)(int)option);
			}

			foreach (Control item in control.Controls)
			{
				if (item.Visible)
				{
					Rectangle childRect = item.Bounds;
					childRect.Offset(rect.Location);
					RenderControlInternal(item, hdc, childRect);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Image RenderToMetafile(object winControl, Graphics g, Rectangle drawRect)
		{
			var stream = new MemoryStream();
			// The shared lock serializes metafile recording with the other renderers using it. The
			// HDC is released once the Metafile exists so DrawControlOnImage can open its own
			// Graphics on it.
			lock (Core.Document.DocumentBase<Page>.MetafileLockObject)
			{
				var hdc = g.GetHdc();
				using (var mfImage = new Metafile(stream, hdc, EmfType.EmfPlusDual))
				{
					g.ReleaseHdc(hdc);
					DrawControlOnImage(winControl, mfImage, drawRect);
				}
			}
			stream.Position = 0;
			// The stream is rewound and wrapped as an EMF of drawRect's pixel size at 96 DPI.
			return Image.FromStream(stream, GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Emf, drawRect.Width, drawRect.Height, 96, 96);
		}

		private Image CreateControlImage(object winControl, Document.CompatibilityModes mode, Graphics g, ImageTypes imageType, Rectangle drawRect, bool isFullTrust)
		{
			// Without full trust, or in cross-platform mode, the request is forced to PNG.
			if (!isFullTrust || Document.CompatibilityModes.CrossPlatform == mode)
			{
				imageType = ImageTypes.PNG;
			}

			Image image;
			switch (imageType)
			{
				case ImageTypes.Metafile:
					// If metafile rendering throws, the same PNG path as below is used, so a
					// Metafile request can return a bitmap.
					try
					{
						image = RenderToMetafile(winControl, g, drawRect);
					}
					catch
					{
						using (var nonScaledImage = new Bitmap(drawRect.Size.Width, drawRect.Size.Height))
						{
							DrawControlOnImage(winControl, nonScaledImage, drawRect);
							var stream = new MemoryStream();
							nonScaledImage.Save(stream, ImageFormat.Png);
							stream.Position = 0;
							image = Image.FromStream(stream);
						}
					}
					break;
				case ImageTypes.PNG:
					using (var nonScaledImage = new Bitmap(drawRect.Size.Width, drawRect.Size.Height))
					{
						DrawControlOnImage(winControl, nonScaledImage, drawRect);
						var stream = new MemoryStream();
						nonScaledImage.Save(stream, ImageFormat.Png);
						stream.Position = 0;
						image = Image.FromStream(stream);
					}
					break;
				default:
					// Only Metafile and PNG are accepted.
					throw new InvalidOperationException("Unsupported image type: " + imageType.ToString());
			}
			return image;
		}
	}
}
