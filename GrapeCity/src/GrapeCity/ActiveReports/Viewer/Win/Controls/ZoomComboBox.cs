/*
 * A toolbar combo box for zoom, offering preset percentages plus page-width and full-page
 * captions. BindToModel ties its text to the toolbar model's ZoomValue and ZoomMode, and its
 * Enabled state to IsPagedScrolling and IsUIEnabled. User choices go back to the model through
 * SetZoomFromText on Enter or on a selection change. Two flags stop the feedback loop between
 * these directions. The constructor sizes the width to the widest caption and the item heights for
 * mouse or touch input at the current DPI.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;
using GrapeCity.ActiveReports.Viewer.Win.Internal.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    internal class ZoomComboBox : ColorableToolStripComboBox
    {
        private const float ExtraWidth = 0.175f;
        internal const int MouseModeControlHeight = 17;
        internal const int MouseModeItemHeight = 15;
        internal const int MouseModeItemsGap = 0;
        /// <summary>
        /// Item heights and gaps are in pixels at 96 DPI and are scaled by DpiX / 96 in
        /// SetComboBoxSize.
        /// </summary>
        internal const int TouchModeItemHeight = 52;
        internal const int TouchModeItemsGap = 10;
        internal const int StandardDPI = 96;
        internal const int DropDownHeightComplement = 2;

        private static readonly string PageWidthText = strings.PageWidth;
        private static readonly string FullPageText = strings.FullPage;

        protected static readonly string[] ZoomCaptions =
        {
            Resources.Percent10,
            Resources.Percent25,
            Resources.Percent50,
            Resources.Percent75,
            Resources.Percent100,
            Resources.Percent200,
            Resources.Percent400,
            Resources.Percent800,
            PageWidthText,
            FullPageText
        };

        /// <summary>
        /// Keeps Dispose from running twice and stops the binding callbacks from touching the
        /// control after disposal.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Set while the model pushes text into the box, so SetZoomFromText does not send that text
        /// straight back.
        /// </summary>
        private bool _inModelZoomChanged;
        /// <summary>
        /// Set when the box runs a zoom-mode command, so the model's resulting notification does
        /// not overwrite the box's text.
        /// </summary>
        private bool _inViewZoomChanged;
        private readonly ToolTip _toolTip = new ToolTip();

        private float _dpiX;

        public ZoomComboBox()
        {
            FlatStyle = FlatStyle.Flat;
            Items.AddRange(ZoomCaptions);
            AdjustWidth(ZoomCaptions);

            // Variable owner-draw mode lets each item have its own height, which SetComboBoxSize
            // sets per index.
            DrawMode = DrawMode.OwnerDrawVariable;
            SetComboBoxSize();

            AccessibleName = "Zoom";

            _toolTip.SetToolTip(this, Resources.ZoomComboBoxToolTipText);

            // Width is recomputed whenever the font changes, since caption widths depend on it.
            FontChanged += (a, b) => AdjustWidth(ZoomCaptions);
        }

        private void AdjustWidth(System.Collections.Generic.IEnumerable<string> captions)
        {
            // The widest measured caption plus 16.8 pixels, rounded up; a widest caption of 80
            // pixels gives 96.8, which becomes 97. Null captions are measured as empty.
            int newWidth = (int)Math.Ceiling(captions.Max(col => TextRenderer.MeasureText(col ?? string.Empty, this.Font).Width + 16.8f));
            Size = new Size(newWidth, Size.Height);
        }

        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _toolTip.Dispose();
            }

            base.Dispose(disposing);
            this._disposed = true;
        }

        public virtual void BindToModel(ToolbarViewModel model)
        {

            var currentModel = model;
            this.Bind(currentModel, m => m.ZoomValue, (ZoomComboBox cb, string zoomValue) =>
            {
                _inModelZoomChanged = true;
                // The notification came from a mode command run by this box, so the text update is
                // skipped once and the flag is cleared.
                if (_inViewZoomChanged)
                {
                    _inViewZoomChanged = false;
                }
                else
                {
                    if (!_disposed)
                    {
                        string zoomText;
                        // The fit modes show their localized caption instead of the numeric zoom
                        // value.
                        if (currentModel.ZoomMode == ZoomMode.FitPage)
                        {
                            zoomText = FullPageText;
                        }
                        else if (currentModel.ZoomMode == ZoomMode.FitWidth)
                        {
                            zoomText = PageWidthText;
                        }
                        else
                        {
                            zoomText = zoomValue;
                        }

                        // The text is written only when it differs, which avoids setting the same
                        // text again.
                        if (!string.Equals(zoomText, cb.Text))
                        {
                            Viewer.SafeWin32Call(() => cb.Text = zoomText);
                        }
                    }
                }
                _inModelZoomChanged = false;
            });

            // Paged scrolling disables the box while the UI is enabled; hidden boxes are left
            // alone.
            this.Bind(currentModel, m => m.IsPagedScrolling, (ZoomComboBox cb, bool pagedScrolling) =>
            {
                if (!_disposed)
                {
                    if (cb.Visible)
                    {
                        if (currentModel.IsUIEnabled)
                        {
                            // Enabled equal to pagedScrolling means the state is wrong, so it is
                            // flipped.
                            if (cb.Enabled == pagedScrolling)
                            {
                                cb.Enabled = !pagedScrolling;
                            }
                        }
                    }
                }
            });

            this.Bind(currentModel, m => m.IsUIEnabled, (ZoomComboBox cb, bool uiIsEnabled) =>
            {
                // With paged scrolling on, an enabled UI must not re-enable the box, so the
                // paged-scrolling binding keeps control of it.
                if (currentModel.IsPagedScrolling & uiIsEnabled)
                {
                    return;
                }
                if (!_disposed)
                {
                    if (cb.Visible)
                    {
                        if (cb.Enabled != uiIsEnabled)
                        {
                            cb.Enabled = uiIsEnabled;
                        }
                    }
                }
            });


            // Enter commits typed text as the zoom.
            KeyUp += (object sender, KeyEventArgs e) =>
            {
                if (e.KeyCode == Keys.Return)
                {
                    this.SetZoomFromText(currentModel);
                }
            };

            this.SelectedIndexChanged += (sender, args) => this.SetZoomFromText(currentModel);
        }

        /// <summary>
        /// Matches the text against the fit-mode captions, ignoring case under the current culture;
        /// any other text is handed to the model as ZoomValue unchanged. Model-driven changes are
        /// ignored.
        /// </summary>
        protected void SetZoomFromText(ToolbarViewModel viewModel)
        {
            if (this._inModelZoomChanged)
            {
                return;
            }

            if (string.Equals(Text, strings.PageWidth, StringComparison.CurrentCultureIgnoreCase))
            {
                if (viewModel.SetZoomMode.CanExecute(ZoomMode.FitWidth))
                {
                    // The flag is set before Execute because the model's notification can arrive
                    // during the call.
                    _inViewZoomChanged = true;
                    viewModel.SetZoomMode.Execute(ZoomMode.FitWidth);
                }
            }
            else if (string.Equals(Text, strings.FullPage, StringComparison.CurrentCultureIgnoreCase))
            {
                if (viewModel.SetZoomMode.CanExecute(ZoomMode.FitPage))
                {
                    _inViewZoomChanged = true;
                    viewModel.SetZoomMode.Execute(ZoomMode.FitPage);
                }
            }
            else
            {
                viewModel.ZoomValue = Text;
            }
        }

        internal virtual bool IsTouchAction => NativeMethods.IsMouseEventFromTouch;

        private int ItemsGap { get; set; }

        /// <summary>
        /// Read lazily and cached; 0 means the DPI has not been read yet. CreateGraphics needs the
        /// control's window handle.
        /// </summary>
        internal float DpiX
        {
            get
            {
                if (_dpiX == 0.0f)
                {
                    using (var gr = CreateGraphics())
                    {
                        _dpiX = gr.DpiX;
                    }
                }
                return _dpiX;
            }
        }

        private void SetComboBoxSize()
        {
            // Example at 144 DPI: the factor is 1.5, the mouse item height is 15 × 1.5 = 22, and
            // DropDownHeight is 10 items × 22 + 3 = 223.
            float scalingFactorX = DpiX / StandardDPI;
            ItemsGap = (int)((IsTouchAction ? TouchModeItemsGap : MouseModeItemsGap) * scalingFactorX);
            int itemHeight = (int)((IsTouchAction ? TouchModeItemHeight : MouseModeItemHeight) * scalingFactorX);
            DropDownHeight = (Items.Count * itemHeight) + (int)(DropDownHeightComplement * scalingFactorX);
            for (int i = 0; i < Items.Count; i++)
            {
                // Each item's height is set through a native message by index. Reading Handle
                // creates the window if it does not exist yet.
                NativeMethods.SendMessage(Handle, (uint)NativeMethods.Message.CB_SETITEMHEIGHT, (UIntPtr)(uint)i, (IntPtr)itemHeight);
            }
        }
    }
}
