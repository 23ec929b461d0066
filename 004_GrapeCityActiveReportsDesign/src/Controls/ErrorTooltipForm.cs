/*
 * Shows a borderless balloon beside a given control, with an error icon, a message, a close button
 * and a tail pointing at the control. The constructor builds the child controls and places the
 * form just below the control's top-left corner. InitalizeLocation then moves the form left or
 * above the control when it would leave the screen's working area, and records the resulting
 * placement. That placement drives both the tail points cached in Tail and the balloon outline
 * drawn in OnPaint. While the form is visible, an application-wide message filter closes it when a
 * key or mouse button is pressed on the affected control or its descendants; closing raises
 * TooltipClosed.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WM = GrapeCity.ActiveReports.Design.WindowMessage;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal class ErrorTooltipForm : Form
	{

		#region Private Fields
		private Label _errorText;
		private readonly ControlRendering _controlRendering;
		/// <summary>
		/// The control the balloon points at: its screen position anchors the form, and its handle
		/// tree decides which input closes the balloon.
		/// </summary>
		protected readonly Control _affectedControl;
		private ErrorTooltipMessageFilter _filter;
		/// <summary>
		/// Set by InitalizeLocation in the constructor; the tail and outline geometry read it
		/// afterwards.
		/// </summary>
		protected TooltipPlacement _tooltipPlacement;

		#endregion

		#region Protected Fields
		protected enum TooltipPlacement
		{
			BottomRight,
			BottomLeft,
			TopRight,
			TopLeft
		}

		/// <summary>
		/// The five corners of the balloon edge that carries the tail, in drawing order; the third
		/// is always the tip, 15 pixels beyond that edge.
		/// </summary>
		protected class TailInfo
		{
			public Point FirstPoint, SecondPoint, ThirdPoint, FourthPoint, FifthPoint;
		}

		#endregion

		private readonly IServiceProvider _serviceProvider;

		#region Constructor

		public ErrorTooltipForm(IServiceProvider serviceProvider, string tooltipMessage, Control affectedControl)
		{
			_serviceProvider = serviceProvider;
			_controlRendering = new ControlRendering(serviceProvider);
			_affectedControl = affectedControl;
			_affectedControl.Disposed += OnAffectedControlDisposed;

			InitializeComponent(serviceProvider, tooltipMessage);
			// InitalizeLocation reads Right, Bottom and Height, so it has to run after
			// InitializeComponent has set Location and ClientSize.
			InitalizeLocation();
		}

		private void OnAffectedControlDisposed(object sender, EventArgs e)
		{
			// Sometimes ToolTip Form objects are orphanized when the affected control goes away.
			Close();
		}
		#endregion

		#region Controls
		private ErrorTooltipForm.TooltipCloseButton _closeButton;
		/// <summary>
		/// The client height is the text height plus this and _tailGap (15 + 15), which leaves room
		/// for the tail on either edge.
		/// </summary>
		private const int _tailHeight = 15;
		/// <summary>
		/// bottomLineY is balloonTop plus the balloon height minus twice this, that is minus 6
		/// pixels.
		/// </summary>
		private const int _tailOffset = 3;
		private const int _tailGap = 15;
		/// <summary>
		/// Fixed balloon width; the child positions, tail points and outline arcs are all computed
		/// from it.
		/// </summary>
		private const int _balloonWidth = 268;
		private const int _cornerWidth = 10;
		private PictureBox _errorImage;
		private const int _imageWidth = 24;
		private const int _imageHeight = 24;
		private const int _closeButtonWidth = 18;
		private const int _closeButtonHeight = 18;
		private const int TooltipGap = 5;
		/// <summary>
		/// Added to TooltipGap to give the form's initial offset below the control's top: 15 + 5 =
		/// 20 pixels.
		/// </summary>
		private const int BalloonControlPadding = 15;

		/// <summary>
		/// Icon, close button and label all sit at y = 25, five pixels under the balloon top of 20
		/// used in the bottom placements. The close button is right-aligned at x = 268 - 10 -
		/// ControlIndent - 18. InitTextControl must come after both siblings are placed, because it
		/// sizes the label to the gap between them. Magenta fills the background and is also the
		/// TransparencyKey, so only what OnPaint draws stays visible.
		/// </summary>
		private void InitializeComponent(IServiceProvider serviceProvider, string tooltipMessage)
		{
			_errorText = GetTextControl(serviceProvider);
			_errorImage = new PictureBox();
			_closeButton = new TooltipCloseButton();
			SuspendLayout();

			// errorImage 
			_errorImage.Size = new Size(_imageWidth, _imageHeight);
			_errorImage.BackColor = _controlRendering.Colors.Info;
			_errorImage.Location = new Point(_controlRendering.ControlIndent + _cornerWidth, 25);
			_errorImage.SizeMode = PictureBoxSizeMode.StretchImage;
			_errorImage.Image = GetImage().MakeTransparentCopy();

			// TooltipCloseButton
			_closeButton.Text = CommonResources.ErrorTooltipForm_CloseButtonText;

			_closeButton.Location = new Point(_balloonWidth - _cornerWidth - _controlRendering.ControlIndent - _closeButtonWidth, 25);
			_closeButton.Size = new Size(_closeButtonWidth, _closeButtonHeight);
			_closeButton.Click += OnCloseButtonClick;
			_closeButton.BackColor = _controlRendering.Colors.Info;
			_closeButton.ForeColor = _controlRendering.Colors.InfoText;
			_closeButton.Font = _controlRendering.Fonts.Tooltip;

			InitTextControl(_errorText, tooltipMessage);
			Point balloonAffectedControlPoint = _affectedControl.PointToScreen(new Point(0, 0));

			Location = new Point(balloonAffectedControlPoint.X, balloonAffectedControlPoint.Y + BalloonControlPadding + TooltipGap);
			AutoScaleBaseSize = new Size(5, 13);
			BackColor = Color.Magenta;
			ClientSize = new Size(_balloonWidth, _errorText.Height + _tailHeight + _tailGap);
			FormBorderStyle = FormBorderStyle.None;
			Text = CommonResources.ErrorTooltipForm_InitializeComponent_TooltipWindow;
			StartPosition = FormStartPosition.Manual;
			TransparencyKey = Color.Magenta;
			ShowInTaskbar = false;
			Controls.Add(_errorText);
			Controls.Add(_errorImage);
			Controls.Add(_closeButton);

			Closed += OnClosed;
			ResumeLayout(false);
		}

		/// <summary>
		/// Spans the label from the icon's right edge plus ControlIndent to the close button's left
		/// edge minus ControlIndent. Width is set before Height because GetTextHeight wraps the
		/// text at the label's current width.
		/// </summary>
		protected virtual void InitTextControl(Label control, string tooltipMessage)
		{
			control.Text = tooltipMessage;
			control.BackColor = _controlRendering.Colors.Info;
			control.UseCompatibleTextRendering = true;
			control.ForeColor = _controlRendering.Colors.InfoText;
			control.Font = _controlRendering.Fonts.Tooltip;
			control.Width = _closeButton.Left - _controlRendering.ControlIndent - (_errorImage.Right + _controlRendering.ControlIndent);
			control.Height = GetTextHeight();
			control.Location = new Point(_errorImage.Right + _controlRendering.ControlIndent, 25);
		}
		#endregion

		#region Customized by factories

		/// <summary>
		/// Bitmap for the icon at the left; whatever is returned is stretched to 24 by 24.
		/// </summary>
		protected virtual Bitmap GetImage()
		{
			return CommonResources.error;
		}

		/// <summary>
		/// Called first in InitializeComponent; InitTextControl then styles, sizes and places
		/// whatever label this returns.
		/// </summary>
		protected virtual Label GetTextControl(IServiceProvider serviceProvider)
		{
			return new LabelEx(serviceProvider);
		}

		/// <summary>
		/// Starts from the position below the control that InitializeComponent set. If the form
		/// passes the working area's right edge, it moves left so its right edge lines up with the
		/// control's right edge. If it passes the bottom, it moves above the control with a 5-pixel
		/// gap. Moving up gives a Top placement, moving left a Right placement, and neither gives
		/// BottomLeft.
		/// </summary>
		protected virtual void InitalizeLocation()
		{
			bool horizontally = false;
			bool vertically = false;

			Screen screen = GetScreen();

			Point point = _affectedControl.PointToScreen(new Point(0, 0));
			// Example: if Right exceeds the working area, Left becomes the control's screen right
			// minus 268.
			if (Right - screen.WorkingArea.Right > 0) //М.б. придётся сдвинуть влево
			{
				Left = point.X + _affectedControl.Width - _balloonWidth;
				horizontally = true;
			}

			if (Bottom - screen.WorkingArea.Bottom > 0) //М.б. придётся сдвинуть вверх
			{
				Top = point.Y - (TooltipGap + Height);
				vertically = true;
			}

			if (vertically && horizontally)
			{
				_tooltipPlacement = TooltipPlacement.TopRight;
			}
			else if (vertically)
			{
				_tooltipPlacement = TooltipPlacement.TopLeft;
			}
			else if (horizontally)
			{
				_tooltipPlacement = TooltipPlacement.BottomRight;
			}
			else
			{
				_tooltipPlacement = TooltipPlacement.BottomLeft;
			}

			// If we shift the text down to accomodate a tail, then we have to shift the error image back up.
			if (_tooltipPlacement == TooltipPlacement.TopLeft || _tooltipPlacement == TooltipPlacement.TopRight)
			{
				// All three children move up 15 pixels, from y = 25 to 10, to match the balloon
				// top of 5 used when the tail is at the bottom.
				_errorText.Top = _errorText.Top - _tailHeight;
				_errorImage.Top = _errorImage.Top - _tailHeight;
				_closeButton.Top = _closeButton.Top - _tailHeight;
			}
		}

		/// <summary>
		/// Takes the screen from the designer's dialog owner window when a UI service supplies one,
		/// trying CoreUIService before IUIService; otherwise it uses this form's own handle.
		/// </summary>
		private Screen GetScreen()
		{
			if (
				!(_serviceProvider.GetService(typeof(CoreUIService)) is IUIService uiService))
			{
				uiService = _serviceProvider.GetService(typeof(IUIService)) as IUIService;
			}

			// Reading Handle creates the native window if it does not exist yet.
			IntPtr nativeWindow = Handle;

			if (uiService != null)
			{
				IWin32Window window = uiService.GetDialogOwnerWindow();
				if (window != null)
				{
					nativeWindow = window.Handle;
				}
			}

			return Screen.FromHandle(nativeWindow);
		}
		#endregion

		/// <summary>
		/// Unregisters the filter so the application's message loop stops calling into a disposed
		/// form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				RemoveMessageFilter();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The filter follows visibility: showing registers a fresh one and hiding unregisters it,
		/// so a hidden balloon ignores input.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			if (Visible)
			{
				AddMessageFilter();
			}
			else
			{
				RemoveMessageFilter();
			}
		}

		#region Private Methods

		private void RemoveMessageFilter()
		{
			if (_filter != null)
			{
				Application.RemoveMessageFilter(_filter);
			}
		}

		private void AddMessageFilter()
		{
			// Drops any earlier filter first, so a form shown twice is not registered twice.
			RemoveMessageFilter();
			_filter = new ErrorTooltipMessageFilter(this);
			Application.AddMessageFilter(_filter);
		}

		/// <summary>
		/// An implementation of IMessageFilter that closes this form when messages that cause blur on 
		/// the owner forms are received. 
		/// 
		/// A typical ErrorTooltipForm usage scenario starts with some situation associated with error occurrence.
		/// In reaction, ErrorTooltipForm instance is created and immediately shown. But shown of a non-modal form doesn't 
		/// lead to blur on the owner; the owner has one exception: it's its initial blur upon the form construction.
		/// 
		/// So messages observed by this filter are mouse and keyboard events which point or focus forms other than 
		/// this ErrorTooltipForm instance. 
		/// </summary>
		private sealed class ErrorTooltipMessageFilter : IMessageFilter
		{
			public ErrorTooltipMessageFilter(ErrorTooltipForm tooltipForm)
			{
				_tooltipForm = tooltipForm;
			}

			/// <summary>
			/// Returns false in every case, so the message still reaches its target. The balloon
			/// closes only on key down, system key down, or a left, right or middle button down
			/// aimed at the affected control or one of its descendants.
			/// </summary>
			public bool PreFilterMessage(ref Message m)
			{
				WM handle = (WM) m.Msg;

				if( IsControlMatch(m.HWnd) &&
				(
					(handle == WM.KEYFIRST) || (handle == WM.SYSKEYDOWN)    // key presses. Notice: WM.KEYFIRST == WM.KEYDOWN
						   || 
					(handle == WM.LBUTTONDOWN) || (handle == WM.RBUTTONDOWN) || (handle == WM.MBUTTONDOWN)    // some mouse presses
				))
				{
					_tooltipForm.Close();
				}
				return false;
			}

			/// <summary>
			/// Compares the handle with the affected control's own handle first, then searches the
			/// control's child tree depth-first.
			/// </summary>
			private bool IsControlMatch(IntPtr handle)
			{
				if(handle == _tooltipForm.AffectedControl.Handle)
				{
					return true;
				}
				
				if(_tooltipForm.AffectedControl.Controls.Count == 0)
				{
					return false;
				}

				return IsChildControlMatch(handle, _tooltipForm.AffectedControl.Controls);
			}

			private static bool IsChildControlMatch(IntPtr handle, Control.ControlCollection controls)
			{
				foreach (Control child in controls)
				{
					if(child.Handle == handle)
					{
						return true;
					}

					if (child.Controls.Count > 0)
					{
						if(IsChildControlMatch(handle, child.Controls))
						{
							return true;
						}
					}
				}
				return false;
			}

			private readonly ErrorTooltipForm _tooltipForm;
		}

		#endregion

		#region Paint tooltip form
		protected override void OnPaint(PaintEventArgs e)
		{
			Region clipRegion = new Region(new Rectangle(0, 0, _balloonWidth, Height));
			e.Graphics.SetClip(clipRegion, CombineMode.Replace);
			// CreateFormPath reads Tail, whose points come from the placement chosen in the
			// constructor.
			GraphicsPath path = CreateFormPath();

			using (Brush backgroundBrush = new SolidBrush(SystemColors.Info))
			{
				using (Pen borderPen = new Pen(Color.Black, 1f))
				{
					// Filled with SystemColors.Info and outlined in black; around the path the
					// Magenta background remains and shows through.
					e.Graphics.FillPath(backgroundBrush, path);
					e.Graphics.DrawPath(borderPen, path);
				}
			}

			using (Region pathRegion = new Region(path))
			{
				e.Graphics.ExcludeClip(pathRegion);
			}
			e.Graphics.ResetClip();
		}

		/// <summary>
		/// Traces the balloon clockwise: the top edge (with the tail in bottom placements), the
		/// top-right arc, the bottom-right arc, the bottom edge (with the tail in top placements),
		/// the bottom-left arc and the top-left arc. Example for a 24-pixel text height in a bottom
		/// placement: height = 39, balloonTop = 20 and bottomLineY = 53. The bottom arcs' 20-pixel
		/// boxes start at 33, so they end on the bottom line.
		/// </summary>
		private GraphicsPath CreateFormPath()
		{
			int height = GetTextHeight() + _tailHeight;
			int balloonTop = TooltipGap + (_tooltipPlacement == TooltipPlacement.BottomLeft || _tooltipPlacement == TooltipPlacement.BottomRight ? _tailHeight : 0);
			int bottomLineY = balloonTop + height - 2 * _tailOffset;
			int availableLineHeight = balloonTop + height - 2 * _tailOffset - 10 - 10;

			GraphicsPath path = new GraphicsPath();
			AddTopLineToPath(path, lineStartX: 25, lineEndX: _balloonWidth - 20 - 5, balloonTop: balloonTop);
			path.AddArc(_balloonWidth - 20 - 5, balloonTop, 20, 20, 270, 90);
			path.AddArc(_balloonWidth - 20 - 5, availableLineHeight, 20, 20, 360, 90);
			AddBottomLineToPath(path, lineStartX: 25, lineEndX: _balloonWidth - 20 - 5, padding: 5, bottomLineY: bottomLineY);
			path.AddArc(5, availableLineHeight, 20, 20, 90, 90);
			path.AddArc(5, balloonTop, 20, 20, 180, 90);
			path.CloseAllFigures();
			return path;
		}

		/// <summary>
		/// In bottom placements the tail points run from x = 25 to 243 along balloonTop, so they
		/// take the place of the straight edge.
		/// </summary>
		private void AddTopLineToPath(GraphicsPath path, int lineStartX, int lineEndX, int balloonTop)
		{
			// If Tooltip is placed on top of the control, then only a straight line is required
			if (_tooltipPlacement == TooltipPlacement.BottomLeft || _tooltipPlacement == TooltipPlacement.BottomRight)
			{
				path.AddLine(Tail.FirstPoint, Tail.SecondPoint);
				path.AddLine(Tail.SecondPoint, Tail.ThirdPoint);
				path.AddLine(Tail.ThirdPoint, Tail.FourthPoint);
				path.AddLine(Tail.FourthPoint, Tail.FifthPoint);
			}
			else
			{
				path.AddLine(lineStartX, balloonTop, lineEndX, balloonTop);
			}
		}

		/// <summary>
		/// The straight edge runs right to left along bottomLineY, from 243 + 5 + 2 = 250 to 25 - 7
		/// = 18. In top placements the tail points replace it, running from 250 to 25.
		/// </summary>
		private void AddBottomLineToPath(GraphicsPath path, int lineStartX, int lineEndX, int padding, int bottomLineY)
		{
			int lineStartY = lineEndX + padding + 2;

			if (_tooltipPlacement == TooltipPlacement.TopLeft || _tooltipPlacement == TooltipPlacement.TopRight)
			{
				path.AddLine(Tail.FirstPoint, Tail.SecondPoint);
				path.AddLine(Tail.SecondPoint, Tail.ThirdPoint);
				path.AddLine(Tail.ThirdPoint, Tail.FourthPoint);
				path.AddLine(Tail.FourthPoint, Tail.FifthPoint);
			}
			else
			{
				path.AddLine(lineStartY, bottomLineY, lineStartX - (padding + 2), bottomLineY);
			}
		}

		private TailInfo _tailInfo;

		/// <summary>
		/// Computed on first access and then reused, so it reflects the placement in force at that
		/// moment.
		/// </summary>
		protected TailInfo Tail => _tailInfo ?? (_tailInfo = GetTailInfo());

		/// <summary>
		/// Repeats CreateFormPath's balloonTop and bottomLineY arithmetic so the tail joins the
		/// outline. Example for BottomLeft with a 24-pixel text height: the points are (25,20),
		/// (28,20), (28,5), (43,20) and (243,20). This gives a right-angled tail with its vertical
		/// side at x = 28 and its tip 5 pixels below the form top.
		/// </summary>
		private TailInfo GetTailInfo()
		{
			int height = GetTextHeight() + _tailHeight;
			int balloonTop = TooltipGap + (_tooltipPlacement == TooltipPlacement.BottomLeft || _tooltipPlacement == TooltipPlacement.BottomRight ? _tailHeight : 0);
			int bottomLineY = balloonTop + height - 2 * _tailOffset;

			TailInfo tailInfo = new TailInfo();

			switch (_tooltipPlacement)
			{
				case TooltipPlacement.BottomLeft:
					tailInfo.FirstPoint = new Point(25, balloonTop);
					tailInfo.SecondPoint = new Point(28, balloonTop);
					tailInfo.ThirdPoint = new Point(28, balloonTop - _tailHeight);
					tailInfo.FourthPoint = new Point(43, balloonTop);
					tailInfo.FifthPoint = new Point(_balloonWidth - 25, balloonTop);
					break;
				case TooltipPlacement.BottomRight:
					tailInfo.FirstPoint = new Point(25, balloonTop);
					tailInfo.SecondPoint = new Point(_balloonWidth - 43, balloonTop);
					tailInfo.ThirdPoint = new Point(_balloonWidth - 28, balloonTop - _tailHeight);
					tailInfo.FourthPoint = new Point(_balloonWidth - 28, balloonTop);
					tailInfo.FifthPoint = new Point(_balloonWidth - 25, balloonTop);
					break;
				case TooltipPlacement.TopLeft:
					tailInfo.FirstPoint = new Point(_balloonWidth - 18, bottomLineY);
					tailInfo.SecondPoint = new Point(43, bottomLineY);
					tailInfo.ThirdPoint = new Point(28, bottomLineY + _tailHeight);
					tailInfo.FourthPoint = new Point(28, bottomLineY);
					tailInfo.FifthPoint = new Point(25, bottomLineY);
					break;
				case TooltipPlacement.TopRight:
					tailInfo.FirstPoint = new Point(_balloonWidth - 18, bottomLineY);
					tailInfo.SecondPoint = new Point(_balloonWidth - 21, bottomLineY);
					tailInfo.ThirdPoint = new Point(_balloonWidth - 21, bottomLineY + _tailHeight);
					tailInfo.FourthPoint = new Point(_balloonWidth - 36, bottomLineY);
					tailInfo.FifthPoint = new Point(25, bottomLineY);
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(_tooltipPlacement));
			}

			return tailInfo;
		}

		#endregion

		#region Misc Methods

		/// <summary>
		/// Forwards the form's own Closed event as TooltipClosed, passing the original sender.
		/// </summary>
		private void OnClosed(object sender, EventArgs e)
		{
			TooltipClosed?.Invoke(sender, EventArgs.Empty);
		}

		private void OnCloseButtonClick(object sender, EventArgs e)
		{
			Close();
		}

		private Control AffectedControl => _affectedControl;

		/// <summary>
		/// Returns 0 until the label exists. Otherwise it returns the label text's wrapped height
		/// at the label's width and font, rounded to whole pixels and never below 24. Example: a
		/// measured 13.4 becomes 13, so 24 is returned.
		/// </summary>
		private int GetTextHeight()
		{
			if (_errorText == null)
			{
				return 0;
			}

			string originalText = _errorText.Text;
			Font textFont = _errorText.Font;
			int textWidth = _errorText.Width;

			using (Graphics g = CreateGraphics())
			{
				SizeF textSize = g.MeasureString(originalText, textFont, textWidth);
				int statusTextHeight = Convert.ToInt32(textSize.Height);
				return statusTextHeight > _imageHeight ? statusTextHeight : _imageHeight;
			}
		}

		/// <summary>
		/// Shows the window without activating it, so keyboard focus stays where it was.
		/// </summary>
		internal void ShowWithoutFocus()
		{
			try
			{
				NativeMethods.ShowWindow(Handle, NativeMethods.SW_SHOWNOACTIVATE);
			}
			catch (EntryPointNotFoundException)
			{
				// No user32 ShowWindow (Mono off Windows): shown through WinForms.
				Show();
			}
		}

		#endregion

		#region Events

		public event EventHandler TooltipClosed;

		/// <summary>
		/// Hand-drawn close button: a light fill, a 1-pixel border with open corners, and an X that
		/// darkens while the pointer is over it.
		/// </summary>
		private sealed class TooltipCloseButton : Control
		{
			private static Color AdjustedBackColor => ControlPaint.Light(SystemColors.Info, 1.4f);

			/// <summary>
			/// Entering and leaving only trigger a repaint; OnPaint reads IsMouseOver to pick the X
			/// color.
			/// </summary>
			protected override void OnMouseEnter(EventArgs e)
			{
				Invalidate();
			}

			protected override void OnMouseLeave(EventArgs e)
			{
				Invalidate();
			}

			private static Color BorderColor => ControlPaint.Light(SystemColors.InfoText, 1f);

			private Color XColor => IsMouseOver ? SystemColors.InfoText : ControlPaint.Light(SystemColors.InfoText, 1f);

			private static void PaintBackground(PaintEventArgs e, Rectangle rect)
			{
				using (var backgroundBrush = new SolidBrush(AdjustedBackColor))
				{
					e.Graphics.FillRectangle(backgroundBrush, rect.Left + 1, rect.Top + 1, rect.Width - 1, rect.Height - 1);
				}
			}

			/// <summary>
			/// Works on a rectangle one pixel smaller than the client area, so Right and Bottom are
			/// drawable pixels, and each border line stops one pixel short of the corners. The X
			/// spans a centered half-size box: for an 18 by 18 button, rect is 17 by 17 and the box
			/// is 8 by 8 at (4, 4).
			/// </summary>
			protected override void OnPaint(PaintEventArgs e)
			{
				Rectangle rect = new Rectangle
				{
					X = ClientRectangle.Left,
					Y = ClientRectangle.Top,
					Width = ClientRectangle.Width - 1,
					Height = ClientRectangle.Height - 1
				};

				PaintBackground(e, rect);

				using (Pen myPen = new Pen(XColor, 2f))
				{
					using (Pen borderPen = new Pen(BorderColor, 1f))
					{
						e.Graphics.DrawLine(borderPen, rect.Left + 1, rect.Top, rect.Right - 1, rect.Top);
						e.Graphics.DrawLine(borderPen, rect.Right, rect.Top + 1, rect.Right, rect.Bottom - 1);
						e.Graphics.DrawLine(borderPen, rect.Right - 1, rect.Bottom, rect.Left + 1, rect.Bottom);
						e.Graphics.DrawLine(borderPen, rect.Left, rect.Bottom - 1, rect.Left, rect.Top + 1);

						e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
						myPen.EndCap = LineCap.Triangle;
						int xWidth = rect.Width / 2;
						int xHeight = rect.Height / 2;
						Rectangle innerButtonRect = new Rectangle((rect.Width - xWidth) / 2, (rect.Height - xHeight) / 2, xWidth, xHeight);
						e.Graphics.DrawLine(myPen, innerButtonRect.Left, innerButtonRect.Top, innerButtonRect.Right, innerButtonRect.Bottom);
						e.Graphics.DrawLine(myPen, innerButtonRect.Left, innerButtonRect.Bottom, innerButtonRect.Right, innerButtonRect.Top);
					}
				}
			}

			/// <summary>
			/// Uses the live cursor position rather than the last mouse event, so the result holds
			/// at paint time.
			/// </summary>
			private bool IsMouseOver => ClientRectangle.Contains(PointToClient(Cursor.Position));
		}
		#endregion
	}
}
