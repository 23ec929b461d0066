using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using GrapeCity.ActiveReports.SectionReportModel;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using Image = GrapeCity.ActiveReports.Document.Drawing.Image;


namespace GrapeCity.ActiveReports.Win.Services
{
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class OleObjectRenderer : IOleObjectRenderer
	{
		public static readonly OleObjectRenderer Instance = new OleObjectRenderer();

		private class ReflectionInvoker
		{
			/// <summary>
			/// Returns null when the method is missing or throws; exceptions are swallowed.
			/// </summary>
			public static object CallMethod(object obj, string methodName, object[] parms)
			{
				object returnValue = null;
				try
				{
					MethodInfo m = obj.GetType().GetMethod(methodName);
					if (m != null)
					{
						returnValue = m.Invoke(obj, parms);
					}
				}
				catch (Exception)
				{ }
				return returnValue;
			}
		}

		/// <summary>
		/// The returned image always covers the whole object, sized as inches times the screen DPI
		/// of a 1x1 bitmap. The rectangle r built here is not used afterwards.
		/// </summary>
		public Image Render(OleObject ole, PointF pageOffset, float startPos, float endPos, bool fullTrust)
		{
			RectangleF r = RectangleF.Empty;
			r.X = ole.Location.X + pageOffset.X;
			r.Y = ole.Location.Y + pageOffset.Y + startPos;
			r.Width = ole.Size.Width;
			r.Height = endPos - startPos;
			System.Drawing.Image image = null;
			float dpiX, dpiY;
			int width, height;
			// remove the scale so we get a non-scaled version of the image
			var stream = new MemoryStream() ;
			using (var test = new Bitmap(1, 1))
			using (var tempg = Graphics.FromImage(test))
			{
				width = (int)Math.Floor(ole.Size.Width * (dpiX = tempg.DpiX));
				height = (int)Math.Floor(ole.Size.Height * (dpiY = tempg.DpiY));
				// Without full trust, or in cross-platform mode, the result is always a bitmap; a
				// failed metafile creation also falls back to a bitmap.
				if (!fullTrust || ole.CompatibilityMode == Document.CompatibilityModes.CrossPlatform)
				{
					image = new Bitmap(width, height);
				}
				else
				{
					try
					{
						lock (Core.Document.DocumentBase<Document.Section.Page>.MetafileLockObject)
						{
							image = CreateMetafile(stream, tempg);
						}
					}
					catch
					{
						image = new Bitmap(width, height);
					}
				}
			}
			// create our image to draw into
			Graphics g = Graphics.FromImage(image);
			// create a bounding rectangle of the same size
			var imageBounds = new Rectangle(0, 0, width, height);

			// create our image drawing rectangle that we will modify depending upon the SizeModes and PictureAlignments
			var drawRect = imageBounds;

			// create our rectangle that will clip all drawing to the actual image size declared by the user.
			var clipRect = drawRect;

			// fill the whole image with transparent so we see the correct image on the report 
			g.DrawRectangle(Pens.Transparent, drawRect);

			switch (ole.SizeMode)
			{
				case SizeModes.Zoom:
					var contentSize = ole.ContentSize;
					// Ratios compare content size to control size. The axis with the smaller ratio
					// has spare room, so the picture is narrowed or shortened on that axis and
					// centered.
					var ratioX = contentSize.Width / ole.Size.Width;
					var ratioY = contentSize.Height / ole.Size.Height;
					var epsilon = 1e-10F;
					if (ratioX < ratioY)
					{
						float num;
						// A near-zero content dimension gives a zero-size draw rectangle, which
						// avoids dividing by zero.
						if (contentSize.Height > epsilon)
						{
							// Example: a 2x1 inch control with 1x1 content at 96 DPI gives
							// 1/1*1*96 = 96 pixels wide, centered at x = (192-96)/2 = 48.
							num = ole.Size.Height / contentSize.Height * contentSize.Width * dpiX;
						}
						else
						{
							num = 0.0f;
						}
						drawRect.X = (int)(drawRect.Left + (drawRect.Width - num) / 2f);
						drawRect.Width = (int)num;
					}
					else
					{
						float num;
						if (contentSize.Width > epsilon)
						{
							num = ole.Size.Width / contentSize.Width * contentSize.Height * dpiY;
						}
						else
						{
							num = 0.0f;
						}
						drawRect.Y = (int)(drawRect.Top + (drawRect.Height - num) / 2f);
						drawRect.Height = (int)num;
					}
					break;
				case SizeModes.Clip:
					var trueSize = Size.Empty;
					var size = ole.ContentSize;
					// Clip draws the content at its natural size. TopLeft and any other alignment
					// not listed here keep the origin at (0,0).
					trueSize.Width = (int)(size.Width * dpiX);
					trueSize.Height = (int)(size.Height * dpiY);
					drawRect.Width = trueSize.Width;
					drawRect.Height = trueSize.Height;

					switch (ole.PictureAlignment)
					{
						case PictureAlignment.TopRight:
							drawRect.Offset(imageBounds.Width - trueSize.Width, 0);
							break;
						case PictureAlignment.Center:
							// Integer halving can leave the centered picture one pixel off.
							drawRect.Offset((imageBounds.Width - trueSize.Width) / 2, (imageBounds.Height - trueSize.Height) / 2);
							break;
						case PictureAlignment.BottomLeft:
							drawRect.Offset(0, imageBounds.Height - trueSize.Height);
							break;
						case PictureAlignment.BottomRight:
							drawRect.Offset(imageBounds.Width - trueSize.Width, imageBounds.Height - trueSize.Height);
							break;
					}
					break;
				case SizeModes.Stretch:
				default:
					break;
			}

			// call drawing routine to draw the OLE object image onto bitmap. Pass the information like image location in the actual
			// control on report (drawRect) and the clip rect in relationship to the drawRect.  We pass the 2 values separately so we 
			// can clip the calculated drawRect area into the smaller clip area.  We can then call the Win32 API using just calculated 
			// locations and sizes.
			DrawContent(ole, g, drawRect, clipRect);
			g.Dispose();

			// A bitmap is encoded to PNG; a metafile has already written its EMF into the stream,
			// which is complete once the metafile is disposed.
			if(image is Bitmap) {
				image.Save(stream, ImageFormat.Png);
				image.Dispose();
				stream.Position = 0;

				// create a new real image off our image
				return Image.FromStream(stream);
			} else {
				image.Dispose();
				stream.Position = 0;

				return Image.FromStream(stream, GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Emf, width, height, 96f, 96f);
			}
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DrawContent(OleObject ole, Graphics graphics, Rectangle rectangle, Rectangle clipRect)
		{
			if (ole.OleHandler != null)
			{
				bool boolRegion = false;
				Region oldClipRegion = null;
				// The clip is narrowed only when clipRect does not cover the draw rectangle, and
				// the old clip is restored afterwards.
				if ((clipRect.Left > rectangle.Left) || (clipRect.Top > rectangle.Top) || (clipRect.Right < rectangle.Right) || (clipRect.Bottom < rectangle.Bottom))
				{
					boolRegion = true;
					oldClipRegion = graphics.Clip.Clone();
					graphics.IntersectClip(clipRect);
				}
				// get a device context for the image
				// are we using oleFrame or oleControl with hdc to paint with.
				IntPtr hdc = graphics.GetHdc();
				// draw the image into the device context using the Win32 API on the OleFrame.
				try
				{
					// The handler's Draw method is found by name through reflection; any failure
					// or missing method is ignored and leaves the image blank.
					ReflectionInvoker.CallMethod(ole.OleHandler, "Draw", new object[] { hdc, rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height, clipRect.Left, clipRect.Top, clipRect.Width, clipRect.Height });
				}
				catch (Exception)
				{ }

				// we need to return our device context before we close the graphics context.
				graphics.ReleaseHdc(hdc);

				if (boolRegion)
				{
					graphics.Clip = oldClipRegion;
					oldClipRegion.Dispose();
				}
			}
		}

		/// <summary>
		/// Isolates creation of Metafile, so CodeAnalysis does not complain that the method {ApplicationException}
		/// may not be {Serializable} - true statement, but even debugger cannot tell which exception is thrown from 
		/// within CreateMetafile.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static System.Drawing.Image CreateMetafile(Stream stream, Graphics refGfx)
		{
			// Metafile creation is isolated in its own, non-inlined method. The HDC is released
			// right after the metafile is created.
			var metafile = new Metafile(stream, refGfx.GetHdc(), EmfType.EmfPlusDual);
			refGfx.ReleaseHdc();
			return metafile;
		}

	}
}
