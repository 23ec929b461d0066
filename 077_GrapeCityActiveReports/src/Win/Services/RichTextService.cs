/*
 * Converts HTML to RTF and measures, cuts and renders RTF into PNG bitmaps or EMF metafiles, all
 * through hidden Windows Forms controls. HTML is loaded into a WebBrowser that lives on a private
 * STA message-loop thread, then selected and copied, and its RTF form is read back from the
 * clipboard. Measuring, cutting and rendering follow one pattern: a borderless rich text box is
 * sized to a width in device pixels, its Rtf is set, and the content height reported by
 * ContentsResized drives the result. Positions going in and out are inches, converted with the
 * control's DeviceDpi.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Win.Internal;
using Image = GrapeCity.ActiveReports.Document.Drawing.Image;
using DocumentImageFormat = GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat;
using Microsoft.Win32;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// Contains all logic regarding rich text behavior such as HTML to RTF conversion,
	/// measuring RTF size, rendering and cutting RTF.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class RichTextService : IRichTextService
	{
		/// <summary>
		/// Single shared instance created by the static constructor; the constructor is private, so
		/// callers go through this field.
		/// </summary>
		public static readonly IRichTextService Instance;
		/// <summary>
		/// True when the environment variable checked in the static constructor is non-empty;
		/// HtmlToRtf then returns null without touching the browser.
		/// </summary>
		private static readonly bool IsOnTeamCity;

		/// <summary>
		/// Runs a Windows Forms message loop on its own STA thread and lets callers run delegates
		/// there synchronously; the WebBrowser and clipboard calls in HtmlToRtf all go through it.
		/// </summary>
		private class MessageLoopApartment : IDisposable
		{
			/// <summary>
			/// Blocks the calling thread until the new thread's message loop is running and its
			/// scheduler has been handed back through the TaskCompletionSource.
			/// </summary>
			public MessageLoopApartment()
			{
				var tcs = new TaskCompletionSource<TaskScheduler>();
				_thread = new Thread(startArg =>
				{
					EventHandler idleHandler = null;
					idleHandler = (s, e) =>
					{
						// handle Application.Idle just once
						Application.Idle -= idleHandler;
						// return the task scheduler
						tcs.SetResult(TaskScheduler.FromCurrentSynchronizationContext());
					};

					// handle Application.Idle just once
					// to make sure we're inside the message loop
					// and SynchronizationContext has been correctly installed
					Application.Idle += idleHandler;
					// Blocks this thread in the message loop until Application.ExitThread is run
					// on it from Dispose.
					Application.Run();
				});

				// STA is required by the WebBrowser control and the clipboard; a background thread
				// will not keep the process alive if Dispose is skipped.
				_thread.SetApartmentState(ApartmentState.STA);
				_thread.IsBackground = true;
				_thread.Start();
				_taskScheduler = tcs.Task.Result;
			}

			/// <summary>
			/// Clearing the scheduler first makes a second Dispose a no-op. ExitThread has to run
			/// on the loop thread itself, and Join then waits for Application.Run to return.
			/// </summary>
			public void Dispose()
			{
				if (_taskScheduler != null)
				{
					var taskScheduler = _taskScheduler;
					_taskScheduler = null;

					// execute Application.ExitThread() on the message loop thread
					Task.Factory.StartNew(() => Application.ExitThread(),
						CancellationToken.None, TaskCreationOptions.None, taskScheduler).Wait();

					// wait for the message loop thread to exit
					_thread.Join();
					_thread = null;
				}
			}

			/// <summary>
			/// Queues the action on the loop thread and blocks until it finishes; an exception
			/// thrown by the action comes back wrapped in an AggregateException by Wait. Calling
			/// this after Dispose passes a null scheduler to StartNew.
			/// </summary>
			public void Invoke(Action action)
			{
				Task.Factory.StartNew(action,
					CancellationToken.None, TaskCreationOptions.None, _taskScheduler).Wait();
			}

			/// <summary>
			/// Same as Invoke above, but returns the delegate's value through Result.
			/// </summary>
			public TResult Invoke<TResult>(Func<TResult> action)
			{
				return Task.Factory.StartNew(action,
					CancellationToken.None, TaskCreationOptions.None, _taskScheduler).Result;
			}

			private Thread _thread;
			private TaskScheduler _taskScheduler;
		}

		static RichTextService()
		{
			Instance = new RichTextService();
			try {
				// Any exception while reading the variable is swallowed and the flag stays false.
				var tcVersion = Environment.GetEnvironmentVariable("TEAMCITY_VERSION");
				if (!string.IsNullOrEmpty(tcVersion)) {
					IsOnTeamCity = true;
				}
			}
			catch
			{
			}
		}

		private RichTextService()
		{
			var ml = Application.MessageLoop;
		}

		/// <summary>
		/// Returns null when the flag is set. Otherwise it returns the clipboard's RTF text, or
		/// null if the clipboard held no RTF string. Each call writes registry settings, strips
		/// script blocks and creates and tears down its own apartment thread.
		/// </summary>
		public string HtmlToRtf(string htmlContent, float widthInInches)
		{
			if (IsOnTeamCity)
				return null; // test on TeamCity doesn't work

			// The feature value is written before the browser control is created further down.
			const uint ieDefaultEmulation = 11000;
			SetBrowserFeature("FEATURE_BROWSER_EMULATION", ieDefaultEmulation);
			AllowBrowserClipboard();
			htmlContent = TrimScript(htmlContent);
			using (var apartmentThread = new MessageLoopApartment()) {
				// Overwritten inside the lambda on the loop thread. It can be read afterwards
				// because Invoke blocks until the lambda has returned.
				int version = 7;

				// WebBrowser instance has to be initialized inside an apartment thread
				var browser = apartmentThread.Invoke(() => {
					var b = new WebBrowser
					{
						IsWebBrowserContextMenuEnabled = false,
						ScrollBarsEnabled = false,
						ScriptErrorsSuppressed = true,
						CausesValidation = false,
						AllowNavigation = false,
						WebBrowserShortcutsEnabled = false,
						AllowWebBrowserDrop = false,
						IsAccessible = false,
						TabStop = false
					};
					b.CreateControl();
					version = b.Version.Major;
					return b;
				});
				if (version < 9)
					throw new Exception("Install new browser: http://windows.microsoft.com/en-us/internet-explorer/ie-9-worldwide-languages");
				// Width in pixels is floor(inches × DeviceDpi), for example 6.5 in at 96 dpi gives
				// 624. Wait(1000) waits at most one second for DocumentCompleted, and the copy
				// below runs whether or not it fired.
				apartmentThread.Invoke(() => {
					browser.Width = (int)Math.Floor(widthInInches * browser.DeviceDpi);
					// loading the page is an asynchronous task
					var pageLoadedTcs = new TaskCompletionSource<bool>();
					// Attached before DocumentText is assigned; TrySetResult tolerates the event
					// firing more than once.
					browser.DocumentCompleted += (s, e) => pageLoadedTcs.TrySetResult(true);

					browser.DocumentText = htmlContent;

					return pageLoadedTcs.Task;
				}).Wait(1000);

				// copy HTML to clipboard and read it as RTF
				string rtfContent = string.Empty;
				// Select and copy go through the loaded document. Afterwards the clipboard is
				// replaced with empty Unicode text, so whatever it held before this call is not
				// restored.
				apartmentThread.Invoke(() => {
					browser.Document.ExecCommand("SelectAll", false, null);
					browser.Document.ExecCommand("Copy", false, null);

					rtfContent = Clipboard.GetData(DataFormats.Rtf) as string;

					// clear clipboard
					Clipboard.SetData(DataFormats.UnicodeText, string.Empty);
				});

				// The control is disposed on the thread that created it, before the apartment's
				// Dispose ends that thread.
				apartmentThread.Invoke(() => browser.Dispose());

				return rtfContent;
			}
		}

		/// <summary>
		/// Writes a per-user DWORD under the feature-control key named by feature. The value name
		/// is the current executable's file name, so the setting applies to this program only.
		/// </summary>
		private static void SetBrowserFeature(string feature, uint value) {
			var appName = Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);

			Registry.SetValue(
				@"HKEY_CURRENT_USER\Software\Microsoft\Internet Explorer\Main\FeatureControl\" + feature,
				appName,
				value,
				RegistryValueKind.DWord
			);
		}

		/// <summary>
		/// Writes the DWORD 3 to the named values under zones 0, 1 and 2 of the current user's
		/// internet settings. These writes persist after the process exits and are repeated on
		/// every HtmlToRtf call.
		/// </summary>
		private static void AllowBrowserClipboard() {
			Registry.SetValue(
				@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\0",
				"1407",
				3,
				RegistryValueKind.DWord
			);

			Registry.SetValue(
				@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\1",
				"1407",
				3,
				RegistryValueKind.DWord
			);

			Registry.SetValue(
				@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\1",
				"AllowClipboardLocal",
				3,
				RegistryValueKind.DWord
			);

			Registry.SetValue(
				@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\2",
				"1407",
				3,
				RegistryValueKind.DWord
			);

			Registry.SetValue(
				@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\2",
				"AllowClipboardTrusted",
				3,
				RegistryValueKind.DWord
			);
		}

		/// <summary>
		/// Removes each script element from its opening tag through its closing tag, ignoring case.
		/// For example "&lt;p&gt;a&lt;script&gt;x&lt;/script&gt;b" has start 4 and closing 13, so
		/// end is 22, 18 characters are removed, and the result is "&lt;p&gt;ab". An unclosed tag
		/// removes everything to the end of the string.
		/// </summary>
		private string TrimScript(string htmlContent)
		{
			while (htmlContent.ToLower().IndexOf("<script") > -1)
			{
				var start = htmlContent.ToLower().IndexOf("<script");
				var closing = htmlContent.ToLower().IndexOf("</script>", start);
				// 9 is the length of "</script>", so the closing tag is removed along with the
				// block.
				var end = closing > -1 ? closing + 9 : htmlContent.Length;
				htmlContent = htmlContent.Remove(start, end - start);
			}

			return htmlContent;
		}

		/// <summary>
		/// Returns the content height in inches. The handler records the height that
		/// ContentsResized reports when Rtf is assigned, and it stays 0 if the event never fires.
		/// For example, at 96 dpi a reported height of 480 px gives 5 in.
		/// </summary>
		public float MeasureRtf(string rtfContent, float widthInInches)
		{
			using (var box = new TransparentRichTextBox(false)) {
				box.BorderStyle = BorderStyle.None;
				box.ScrollBars = RichTextBoxScrollBars.None;
				box.CreateControl();
				var dpi = box.DeviceDpi;
				box.Width = (int)Math.Floor(widthInInches * dpi);
				int height = 0;
				box.ContentsResized += (s, e) => { height = e.NewRectangle.Height; };
				box.Rtf = rtfContent;

				return (float)height / dpi;
			}
		}

		/// <summary>
		/// Renders the whole content at its natural height into a new Bitmap, which the caller
		/// owns. The box is resized to the reported height first so DrawToBitmap captures all of
		/// it.
		/// </summary>
		private static Bitmap RenderBitmapInternal(string rtfContent, float widthInInches, bool isBackgroundTransparent)
		{
			using (var box = new TransparentRichTextBox(isBackgroundTransparent)) {
				box.BorderStyle = BorderStyle.None;
				box.ScrollBars = RichTextBoxScrollBars.None;
				box.CreateControl();
				var dpi = box.DeviceDpi;
				box.Width = (int)(widthInInches * dpi);
				int height = 0;
				box.ContentsResized += (s, e) => { height = e.NewRectangle.Height; };
				box.Rtf = rtfContent;
				box.Height = height;
				var bitmap = new Bitmap(box.Width, height);
				box.DrawToBitmap(bitmap, new Rectangle(0, 0, box.Width, height));

				return bitmap;
			}
		}

		/// <summary>
		/// Renders the content to a PNG Image. When the background is transparent, the alpha
		/// channel is derived from two renders. The result is then cropped to the startPos–endPos
		/// band in inches, but only when that band is positive and the crop would actually remove
		/// something.
		/// </summary>
		public Image RenderBitmap(
			string rtfContent,
			float widthInInches,
			bool isBackgroundTransparent,
			float startPos,
			float endPos,
			float dpiY
		)
		{
			Bitmap bitmap;
			if (!isBackgroundTransparent)
			{
				bitmap = RenderBitmapInternal(rtfContent, widthInInches, false);
			}
			else
			{
				// to create a bitmap with transparent background:
				// 1. render both with transparent and solid white background
				// 2. calculate diff
				// 3. generate third bitmap with transparent background and apply result of the diff calculation as an alpha channel
				int width, height;
				float horResolution, verResolution;
				byte[] transparentBitmap, whiteBitmap;
				using (var transparentBackgroundBitmap = RenderBitmapInternal(rtfContent, widthInInches, true))
				{
					width = transparentBackgroundBitmap.Width;
					height = transparentBackgroundBitmap.Height;
					horResolution = transparentBackgroundBitmap.HorizontalResolution;
					verResolution = transparentBackgroundBitmap.VerticalResolution;
					transparentBitmap = BitmapExtensions.ToBytes(transparentBackgroundBitmap);
				}
				using (var whiteBackgroundBitmap = RenderBitmapInternal(rtfContent, widthInInches, false))
				{
					whiteBitmap = BitmapExtensions.ToBytes(whiteBackgroundBitmap);
				}
				for (int j = 0; j < height; j++)
					for (int i = 0; i < width; i++)
					{
						// Assumes 4 bytes per pixel packed row after row with no padding, for
						// example pixel (2, 1) in a 100-wide image starts at byte (2 + 100) × 4 =
						// 408.
						int offset = (i + j * width) * 4;
						if (transparentBitmap[offset + 3] < 10)
							continue; // transparent pixel is pure black - do not calculate diff
						// Alpha comes from the first byte of each pixel in the two renders. Equal
						// bytes give 255 (opaque), and a byte of 255 on white against 0 on
						// transparent gives 0. The clamp keeps the value in byte range.
						float alpha = (1 - Math.Abs(whiteBitmap[offset] - transparentBitmap[offset]) / 255f) * 255f;
						byte val = alpha < 0 ? (byte)0 : alpha > 255 ? (byte)255 : (byte)alpha;
						transparentBitmap[offset + 3] = val;
					}

				bitmap = new Bitmap(width, height);
				bitmap.SetResolution(horResolution, verResolution);
				var imgData = bitmap.LockBits(new Rectangle(0, 0,
					bitmap.Width, bitmap.Height),
					ImageLockMode.ReadOnly, bitmap.PixelFormat);
				var bytes = imgData.Stride * imgData.Height;
				Marshal.Copy(transparentBitmap, 0, imgData.Scan0, bytes);
				bitmap.UnlockBits(imgData);
			}

			// This is a pixel count, inches times vertical resolution: startPos 1 and endPos 3 at
			// 96 dpi give 192. Drawing at y = -96 then places source rows 96 to 287 into the
			// 192-pixel-high crop.
			float bmpHeightInInches = (endPos - startPos) * bitmap.VerticalResolution;
			Bitmap splitBitmap;
			if (bmpHeightInInches > 0 && (startPos > 0 || bitmap.Height > bmpHeightInInches + 1))
			{
				splitBitmap = new Bitmap(bitmap.Width, (int)bmpHeightInInches);
				bitmap.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
				using (var gr = Graphics.FromImage(splitBitmap))
				{
					gr.DrawImage(bitmap, new Point(0, (int)(-startPos * bitmap.VerticalResolution)));
				}
				bitmap.Dispose();
			}
			else
			{
				splitBitmap = bitmap;
			}
			var ms = new MemoryStream();
			splitBitmap.Save(ms, ImageFormat.Png);
			ms.Position = 0;
			// Width, height and resolution are read before the using block disposes splitBitmap;
			// the PNG data already lives in ms, which goes to the returned Image.
			using (splitBitmap)
			    return Image.FromStream(
					    ms, DocumentImageFormat.Png, splitBitmap.Width, splitBitmap.Height,
					    splitBitmap.HorizontalResolution, splitBitmap.VerticalResolution);
		}

		/// <summary>
		/// Produces an EMF Image by having the rich edit control print itself into a metafile page
		/// by page, copying the result into a stream-backed metafile, and optionally cutting it to
		/// the startPos–endPos band.
		/// </summary>
		public Image RenderMetafile(string rtfContent, float widthInInches, float startPos, float endPos, float dpiY)
		{
			// Serializes metafile creation with other code that locks the same shared object.
			lock (DocumentBase<Document.Section.Page>.MetafileLockObject)
			{
				using (var box = new TransparentRichTextBox(true)) {
					box.BorderStyle = BorderStyle.None;
					box.ScrollBars = RichTextBoxScrollBars.None;
					box.CreateControl();
					var dpi = box.DeviceDpi;
					box.Width = (int)(widthInInches * dpi);
					int height = 0;
					box.ContentsResized += (s, e) => { height = e.NewRectangle.Height; };
					box.Rtf = rtfContent;
					box.Height = height;

					using (var gr = box.CreateGraphics())
					{
						var ptr = gr.GetHdc();
						// The reference metafile takes its frame from the box's device context and
						// is sized to the box in pixels.
						var metafile = new Metafile(ptr,
							new RectangleF(PointF.Empty, new Size(box.Width, box.Height)),
							MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
						gr.ReleaseHdc(ptr);
						using (var g = Graphics.FromImage(metafile))
						{
							ptr = IntPtr.Zero;
							IntPtr lParam = IntPtr.Zero;
							IntPtr wParam = IntPtr.Zero;

							try
							{
								CHARRANGE charRange = new CHARRANGE();
								lParam = Marshal.AllocCoTaskMem(Marshal.SizeOf(charRange));

								// Selects all text and reads the selection back, so cpMax gives
								// the end of the character range to print.
								SendMessage(box.Handle, EM_SETSEL, 0, new IntPtr(-1));
								SendMessage(box.Handle, EM_EXGETSEL, 0, lParam);

								charRange = (CHARRANGE)Marshal.PtrToStructure(lParam, typeof(CHARRANGE));

								FORMATRANGE fmtRange = new FORMATRANGE();
								ptr = g.GetHdc();
								fmtRange.hdc = fmtRange.hdcTarget = ptr;
								wParam = Marshal.AllocCoTaskMem(Marshal.SizeOf(fmtRange));

								// EM_FORMATRANGE rectangles are in twips, 1440 per inch: 6.5 in
								// becomes 9360, and 480 px at 96 dpi becomes 7200.
								fmtRange.rc.right = fmtRange.rcPage.right = (int)Math.Ceiling(widthInInches * 1440);
								fmtRange.rc.bottom = fmtRange.rcPage.bottom = (int)(Math.Ceiling((double)height / dpi * 1440));

								fmtRange.chrg.cpMin = 0;
								fmtRange.chrg.cpMax = charRange.cpMax;

								// Each pass prints as much as fits into rc and returns the index
								// of the first character not printed. The loop stops when all
								// characters are done, no room is left, or the index goes
								// backwards.
								while (fmtRange.chrg.cpMin < fmtRange.chrg.cpMax && fmtRange.rc.top < fmtRange.rc.bottom)
								{
									Marshal.StructureToPtr(fmtRange, wParam, false);

									// wParam 1 means render rather than only measure; the buffer
									// named wParam is sent as the message's lParam.
									int res = SendMessage(box.Handle, EM_FORMATRANGE, 1, wParam);

									if (res < fmtRange.chrg.cpMin)
										break;

									// reset wParam on each structure
									fmtRange = (FORMATRANGE)Marshal.PtrToStructure(wParam, typeof(FORMATRANGE));
									// The control writes back the rectangle it actually used, so
									// top moves past the printed part and the next pass continues
									// from character res.
									fmtRange.chrg.cpMin = res;

									int sizeToCopy = fmtRange.rc.bottom - fmtRange.rc.top;
									fmtRange.rc.top += sizeToCopy;
									fmtRange.rc.bottom = fmtRange.rcPage.bottom;
								}
							}
							finally
							{
								// The HDC and both unmanaged buffers are released even when a
								// message call throws.
								if (ptr != IntPtr.Zero)
								{
									g.ReleaseHdc(ptr);
								}
								if (lParam != IntPtr.Zero)
								{
									Marshal.FreeCoTaskMem(lParam);
								}
								if (wParam != IntPtr.Zero)
								{
									Marshal.FreeCoTaskMem(wParam);
								}
							}
						}

						MemoryStream resizedMetafileStream;
						// resize metafile
						using (Bitmap frameBitmap = new Bitmap(1, 1))
						using (Graphics frameGr = Graphics.FromImage(frameBitmap))
						{
							IntPtr frameHdc = frameGr.GetHdc();
							resizedMetafileStream = new MemoryStream();
							// The recorded metafile is redrawn into a same-sized metafile backed
							// by resizedMetafileStream, and that stream is what gets returned when
							// no split is needed.
							Metafile resizedMetafile = new Metafile(resizedMetafileStream, frameHdc, new RectangleF(0, 0, metafile.Width, metafile.Height), MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
							frameGr.ReleaseHdc(frameHdc);
							using (var gr2 = Graphics.FromImage(resizedMetafile))
							{
								gr2.DrawImage(metafile, new Rectangle(0, 0, metafile.Width, metafile.Height));
							}

							// Band limits in pixels, for example 1 in and 3 in at 96 dpi give 96
							// and 288.
							int start = (int)(startPos * dpi);
							int end = (int)(endPos * dpi);

							// split metafile
							if (start > 0 || resizedMetafile.Height > (end - start) + 1)
							{
								MemoryStream ms = new MemoryStream();
								var splitMetafile = SplitMetafile(ms, metafile, start, end);
								resizedMetafile.Dispose();
								resizedMetafileStream.Dispose();
								using (splitMetafile)
								    return Image.FromStream(ms, DocumentImageFormat.Emf,
									    splitMetafile.Width, splitMetafile.Height, dpi, dpi);

							}
							metafile = resizedMetafile;
							using (metafile)
							    return Image.FromStream(resizedMetafileStream, DocumentImageFormat.Emf,
								    metafile.Width, metafile.Height, dpi, dpi);
						}
					}
				}
			}
		}

		/// <summary>
		/// Records a new metafile into ms with height end - start, drawing the source shifted up by
		/// start so only that band falls inside the frame.
		/// </summary>
		private System.Drawing.Image SplitMetafile(MemoryStream ms, System.Drawing.Image metafile, int start, int end)
		{
			using (Bitmap frameBitmap = new Bitmap(1, 1))
			using (Graphics frameGr = Graphics.FromImage(frameBitmap))
			{
				IntPtr frameHdc = frameGr.GetHdc();
				Metafile newMetafile = new Metafile(ms, frameHdc, new RectangleF(0, 0, metafile.Width, end - start), MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
				frameGr.ReleaseHdc(frameHdc);

				using (var gr2 = Graphics.FromImage(newMetafile))
				{
					gr2.DrawImage(metafile, new Rectangle(0, -start, metafile.Width, metafile.Height));
				}

				return newMetafile;
			}
		}

		public IRichText CreateRichText()
		{
			return new RichTextDocument();
		}

		/// <summary>
		/// Returns a box whose ContentsResized handler resizes it to fit its content; the caller
		/// disposes it. dpi is the box's DeviceDpi.
		/// </summary>
		private TransparentRichTextBox CreateRichTextBoxFixed(float widthInInches, out int dpi)
		{
			var box = new TransparentRichTextBox(false)
			{
				BorderStyle = BorderStyle.None,
				ScrollBars = RichTextBoxScrollBars.None
			};
			box.CreateControl();
			dpi = box.DeviceDpi;
			box.Width = (int)Math.Floor(widthInInches * dpi);
			box.ContentsResized += (s, e) => (s as TransparentRichTextBox).Height = e.NewRectangle.Height;
			return box;
		}

		/// <summary>
		/// Returns, in inches, the top of the lowest line that starts at or above endPos, which is
		/// where the text can be cut.
		/// </summary>
		public float CutRtf(string rtfContent, float widthInInches, float endPos)
		{
			int dpi;
			using (var box = CreateRichTextBoxFixed(widthInInches, out dpi)) {
				box.Rtf = rtfContent;
				int lastLine = box.GetLineFromCharIndex(box.TextLength - 1);
				const int magicShift = 5; // magic number to protect from broken lines
				var end = (int)(endPos * dpi);
				// Finds the character nearest the left edge at the cut height, then starts the
				// search five lines below its line.
				int index = box.GetCharIndexFromPosition(new Point(0, end));
				int prevLine = box.GetLineFromCharIndex(index) + magicShift;
				int topShift = 0;
				// Each pass looks at the line after prevLine, or at the last character once past
				// the final line, and stops at the first position whose Y is at or above end. For
				// example, with end 192 and lines starting at Y 180 and 200, the result is 180 /
				// 96 = 1.875 in.
				for (; prevLine > 0; prevLine--)
				{
					if (prevLine < lastLine)
						index = box.GetFirstCharIndexFromLine(prevLine + 1);
					else
						index = box.TextLength - 1;
					var point = box.GetPositionFromCharIndex(index);
					topShift = point.Y;
					if (point.Y <= end)
						break;
				}

				return (float)topShift / dpi;
			}
		}

		#region External code

		/// <summary>
		/// Sequential layouts with fields in this exact order are marshaled as the native
		/// structures the rich edit messages read and write.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		[StructLayout(LayoutKind.Sequential)]
		struct CHARRANGE
		{
			public int cpMin;
			public int cpMax;
		}

		[StructLayout(LayoutKind.Sequential)]
		struct FORMATRANGE
		{
			public IntPtr hdc;
			public IntPtr hdcTarget;
			public RECT rc;
			public RECT rcPage;
			public CHARRANGE chrg;
		}

		/// <summary>
		/// Returns the message result as an int; for EM_FORMATRANGE this is the next character
		/// index.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

		private const int EM_FORMATRANGE = 1081;
		private const int EM_SETSEL = 177;
		private const int EM_EXGETSEL = 1076;

		#endregion
	}
}
