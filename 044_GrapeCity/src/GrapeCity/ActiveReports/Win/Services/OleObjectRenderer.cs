/*
 * Renders an OLE object into an image sized from the object's size and the screen DPI. A bitmap is
 * used when trust is not full or the object is in Core_1_0 mode. Otherwise an EMF+ metafile is
 * recorded into a memory stream under a shared lock, with a bitmap as the fallback. The size mode
 * sets the target rectangle. DrawContent then calls the handler's Draw method by reflection on the
 * device context, clipped to the image bounds. The result is returned as a PNG or EMF image.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// Implementation of <see cref="IOleObjectRenderer"/> interface
	/// </summary>
	/// <remarks>
	/// This class is designed to be used via a DI container.
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class OleObjectRenderer : IOleObjectRenderer
	{
		/// <summary>
		/// The singleton instance
		/// </summary>
		public static readonly OleObjectRenderer Instance = new OleObjectRenderer();

		/// <summary>
		/// Renders OLE component
		/// </summary>
		/// <param name="ole">The Ole object</param>
		/// <param name="pageOffset">Position of the Page inside viewer</param>
		/// <param name="startPos">Position of the OLE on the page</param>
		/// <param name="endPos">Position of the OLE on the page</param>
		/// <param name="fullTrust">Skip CAS check or not</param>
		/// <returns>Bitmap with rendered OLE</returns>
		public GrapeCity.ActiveReports.Document.Drawing.Image? Render(OleObject ole, PointF pageOffset, float startPos, float endPos, bool fullTrust)
		{
			// A null object yields no image.
			if (ole == null) return null;

			var reg = new RectangleF();
			reg.X = ole.Location.X + pageOffset.X;
			reg.Y = ole.Location.Y + pageOffset.Y + startPos;
			reg.Width = ole.Size.Width;
			reg.Height = endPos - startPos;

			System.Drawing.Image nonScaledImage;
			float dpiX, dpiY;
			int imgWidth, imgHeight;
			var output = new MemoryStream();
			using (Bitmap refBmp = new Bitmap(1, 1))
			{
				using (Graphics refGfx = Graphics.FromImage(refBmp))
				{
					// The size is multiplied by DPI, so it is treated as inches. For example, 2 at
					// 96 DPI gives 192 px, rounded down.
					imgWidth = (int)Math.Floor(ole.Size.Width * (dpiX = refGfx.DpiX));
					imgHeight = (int)Math.Floor(ole.Size.Height * (dpiY = refGfx.DpiY));

					if (!fullTrust || ole.CompatibilityMode == CompatibilityModes.Core_1_0)
					{
						nonScaledImage = new Bitmap(imgWidth, imgHeight);
						((Bitmap)nonScaledImage).SetResolution(dpiX, dpiY);
					}
					else
					{
						try
						{
							// The shared lock serialises metafile creation with other code that
							// locks the same object.
							lock (DocumentBase<Page>.MetafileLockObject)
							{
								// The metafile records straight into output, so output holds the
								// EMF bytes once the image is disposed.
								nonScaledImage = CreateMetafile(output, refGfx);
							}
						}
						catch
						{
							// Any failure to create the metafile falls back to a bitmap at the
							// same size and DPI.
							nonScaledImage = new Bitmap(imgWidth, imgHeight);
							((Bitmap)nonScaledImage).SetResolution(dpiX, dpiY);
						}
					}
				}
			}

			Graphics gp = Graphics.FromImage(nonScaledImage);

			// rect is where the content is drawn. destinationRect stays the full image and later
			// serves as the clip.
			Rectangle rect = new Rectangle(0, 0, imgWidth, imgHeight);
			Rectangle destinationRect = rect;

			gp.DrawRectangle(Pens.Transparent, rect);

			switch (ole.SizeMode)
			{
				// Keeps the content's aspect ratio and centres it. For example, a 2x1 object with
				// 4x1 content gives factorX 2 and factorY 1, so the else branch runs. There h =
				// 2/4*1*96 = 48, and rect.Y = (96-48)/2 = 24.
				case SizeModes.Zoom:
					var contentSize = ole.ContentSize;

					float factorX = contentSize.Width / ole.Size.Width;
					float factorY = contentSize.Height / ole.Size.Height;

					// A near-zero content size gives a zero width or height instead of dividing by
					// zero.
					float epsilon = 0.0000000001F;
					if (factorX < factorY)
					{
						var w = contentSize.Height > epsilon ? ole.Size.Height / contentSize.Height * contentSize.Width * dpiX : 0;
						rect.X = (int)(rect.Left + ((rect.Width - w) / 2));
						rect.Width = (int)w;
					}
					else
					{
						var h = contentSize.Width > epsilon ? ole.Size.Width / contentSize.Width * contentSize.Height * dpiY : 0;
						rect.Y = (int)(rect.Top + ((rect.Height - h) / 2));
						rect.Height = (int)h;
					}
					break;

				// Draws the content at its natural size, placed by the alignment. Whatever falls
				// outside the image is clipped in DrawContent. Any alignment not listed keeps the
				// top-left position.
				case SizeModes.Clip:
					rect.Width = (int)(ole.ContentSize.Width * dpiX);
					rect.Height = (int)(ole.ContentSize.Height * dpiY);
					switch (ole.PictureAlignment)
					{
						case PictureAlignment.TopRight:
							rect.Offset(destinationRect.Width - rect.Width, 0);
							break;
						case PictureAlignment.Center:
							// For example, a 192 px image with 100 px content is offset by 46.
							rect.Offset((destinationRect.Width - rect.Width) / 2, (destinationRect.Height - rect.Height) / 2);
							break;
						case PictureAlignment.BottomLeft:
							rect.Offset(0, destinationRect.Height - rect.Height);
							break;
						case PictureAlignment.BottomRight:
							rect.Offset(destinationRect.Width - rect.Width, destinationRect.Height - rect.Height);
							break;
						case PictureAlignment.TopLeft:
							break;
					}
					break;
			}

			// In any other size mode, rect still covers the whole image.
			DrawContent(ole, gp, rect, destinationRect);

			// Disposing the Graphics ends metafile recording before the image is saved or
			// disposed.
			gp.Dispose();

			// Bitmap output is encoded as PNG into the same stream.
			if (nonScaledImage is Bitmap)
			{
				nonScaledImage.Save(output, ImageFormat.Png);
				nonScaledImage.Dispose();
				output.Position = 0;
				return GrapeCity.ActiveReports.Document.Drawing.Image.FromStream(output, GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Png, imgWidth, imgHeight, dpiX, dpiY);
			}

			// For a metafile, disposing it completes the EMF data already written to output.
			nonScaledImage.Dispose();
			output.Position = 0;
			return GrapeCity.ActiveReports.Document.Drawing.Image.FromStream(output, GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Emf, imgWidth, imgHeight, dpiX, dpiY);
		}

		/// <summary>
		/// Draws the ole object to GDI surface.
		/// </summary>
		/// <param name="ole">The OLE object.</param>
		/// <param name="graphics">The graphics.</param>
		/// <param name="rectangle">The rectangle.</param>
		/// <param name="clipRect">The clip rect.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DrawContent(OleObject ole, Graphics graphics, Rectangle rectangle, Rectangle clipRect)
		{
			// Without a handler, nothing is drawn.
			if (ole.OleHandler != null)
			{
				bool isClipped = false;
				Region? oldClip = null;

				// The clip is changed only when the content rectangle extends past the clip
				// bounds. The old clip is cloned so it can be restored afterwards.
				if (clipRect.Left > rectangle.Left || clipRect.Top > rectangle.Top || clipRect.Right < rectangle.Right || clipRect.Bottom < rectangle.Bottom)
				{
					isClipped = true;
					oldClip = graphics.Clip.Clone();
					graphics.IntersectClip(clipRect);
				}

				var hdc = graphics.GetHdc();

				try
				{
					// Passes the HDC, the content rectangle and the clip rectangle to the
					// handler's public Draw method. Failures are swallowed both here and inside
					// CallMethod.
					LUtils.CallMethod(ole.OleHandler, "Draw", new object[] { hdc, rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height, clipRect.Left, clipRect.Top, clipRect.Width, clipRect.Height	});
				}
				catch (Exception)
				{
				}

				// The HDC is released before the saved clip is restored.
				graphics.ReleaseHdc(hdc);

				if (isClipped)
				{
					graphics.Clip = oldClip;
					oldClip.Dispose();
				}
			}
		}

		private static class LUtils
		{
			/// <summary>
			/// Looks up a public method by name. It returns null when the method is missing, when
			/// overloads make the lookup ambiguous, or when the call throws.
			/// </summary>
			public static object? CallMethod(object obj, string methodName, object[] parms)
			{
				object? o = null;
				try
				{
					MethodInfo? mi = obj.GetType().GetMethod(methodName);

					if (mi != null)
						o = mi.Invoke(obj, parms);
				}
				catch (Exception)
				{
				}

				return o;
			}
		}

		/// <summary>
		/// Records into the given stream, using refGfx's HDC as the reference device. The HDC is
		/// released right after construction.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static System.Drawing.Image CreateMetafile(Stream stream, Graphics refGfx)
		{
			Metafile image = new Metafile(stream, refGfx.GetHdc(), EmfType.EmfPlusDual);
			refGfx.ReleaseHdc();
			return image;
		}
	}
}
