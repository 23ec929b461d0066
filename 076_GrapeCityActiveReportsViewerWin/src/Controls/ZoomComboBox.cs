/*
 * Toolbar combo box for zoom, listing fixed percentages plus Page Width and Full Page, bound both
 * ways to a ToolbarViewModel. Model ZoomValue changes rewrite the text, and Enter or a new
 * selection sends the text back as a zoom mode command or a raw ZoomValue. Two flags stop each
 * direction from echoing into the other. The bindings, the event unsubscriptions and the tooltip
 * are released together in Dispose. Item and drop-down heights are scaled by DPI and touch mode
 * when the box is constructed.
 */
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Viewer.Win.Views;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Size = System.Drawing.Size;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	using Resources = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources;
    internal class ZoomComboBox : ColorableToolStripComboBox
    {
        private const float ExtraWidth = .175f;
        internal const int MouseModeControlHeight = 17;
        internal const int MouseModeItemHeight = 17;
        internal const int MouseModeItemsGap = 0;
        /// <summary>
        /// Heights and gaps are given in 96-DPI pixels and multiplied by DpiX / StandardDPI in
        /// SetComboBoxSize.
        /// </summary>
        internal const int TouchModeItemHeight = 52;
        internal const int TouchModeItemsGap = 10;
        internal const int StandardDPI = 96;
        /// <summary>
        /// Дополнительные пиксели, которые учитываются при определении высоты выпадающего списка
        /// </summary>
        internal const int DropDownHeightComplement = 2;

        private bool _disposed;
        /// <summary>
        /// True while the model-to-view callback runs, so SetZoomFromText ignores text or selection
        /// events that the callback itself raises.
        /// </summary>
        private bool _inModelZoomChanged;
        /// <summary>
        /// Set just before a zoom mode command runs; the next ZoomValue callback consumes it and
        /// leaves the text alone, so the chosen mode caption stays shown.
        /// </summary>
        private bool _inViewZoomChanged;
        /// <summary>
        /// Zero means not yet measured; DpiX fills it on first read.
        /// </summary>
        private float _dpiX = 0;
        private readonly ToolTip _toolTip = new ToolTip();
        protected List<IDisposable> _bindings = new List<IDisposable>();

        private static readonly string PageWidthText = ViewerStrings.PageWidth;
        private static readonly string FullPageText = ViewerStrings.FullPage;
        protected static readonly string[] ZoomCaptions = new[]
        {
            Resources.Percent10, Resources.Percent25, Resources.Percent50, Resources.Percent75, Resources.Percent100, Resources.Percent200, Resources.Percent400, Resources.Percent800, PageWidthText, FullPageText
        };

        public ZoomComboBox()
        {
            FlatStyle = FlatStyle.Flat;
            Items.AddRange(ZoomCaptions);
            AdjustWidth(ZoomCaptions);
            DrawMode = DrawMode.OwnerDrawVariable;
            SetComboBoxSize();
            AccessibleName = "Zoom";
            _toolTip.SetToolTip(this, Resources.ZoomComboBoxToolTipText);
            // Width tracks the caption widths, so it is recomputed whenever the font changes.
            FontChanged += (sender, args) => AdjustWidth(ZoomCaptions);
        }

        /// <summary>
        /// Width is the widest caption plus 16.8 pixels, rounded up; e.g. a caption 60 wide gives
        /// 76.8, so 77. The height is kept.
        /// </summary>
        private void AdjustWidth(IEnumerable<string> captions)
        {
            // calculate the maximum length of item text
            int max = (int)Math.Ceiling(captions
                .Max(s => TextRenderer.MeasureText(s ?? String.Empty, Font).Width + 16.8f));
            Size = new Size(max, Size.Height);
        }

        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            // At the end of the process the finalizer of the ToolStripControlHost that hosts this box disposes it
            // (as disposing): the window work (the toolbar's relayout, measuring fonts finalized already) is left out.
            disposing &= !Environment.HasShutdownStarted;

            if (disposing)
            {
                if (_bindings != null)
                {
                    for (var i = 0; i < _bindings.Count; i++)
                    {
                        _bindings[i].Dispose();
                        // Entries are disposed and set to null in place; _disposed keeps this loop
                        // from running twice.
                        _bindings[i] = null;
                    }
                }
                _toolTip.Dispose();
            }

            base.Dispose(disposing);
            _disposed = true;
        }

        public virtual void BindToModel(ToolbarViewModel model)
        {
			_bindings.Add(this.Bind(model, m => m.ZoomValue, (t, s) =>
            {
                _inModelZoomChanged = true;
                // The flag set by a view-side mode command is consumed here, so this one echo
                // skips the text update.
                if (_inViewZoomChanged)
                {
                    _inViewZoomChanged = false;
                }
                else if (_disposed == false)
                {
                    string zoomText;
                    // In fit modes the mode caption is shown instead of the numeric value the
                    // model reports.
                    if (model.ZoomMode == ZoomMode.FullPage) zoomText = FullPageText;
                    else if (model.ZoomMode == ZoomMode.PageWidth) zoomText = PageWidthText;
                    else zoomText = s;

                    if (!string.Equals(zoomText, t.Text))
                        Viewer.SafeWin32Call(() => t.Text = zoomText);
                }
                _inModelZoomChanged = false;
            }));
            _bindings.Add(this.Bind(model, m => m.IsPagedScrolling, (t, b) =>
            {
                if (!_disposed)
                {
                    // Paged scrolling disables the box, but only while it is visible and the
                    // toolbar UI is enabled.
                    if (t.Visible && model.IsUIEnabled)
                    {
                        if (t.Enabled == b)
                            t.Enabled = !b;
                    }
                }
            }));

            _bindings.Add(this.Bind(model, m => m.IsUIEnabled, (t, b) =>
            {
                // Turning the UI on does not re-enable the box while paged scrolling is on, so the
                // two bindings agree.
                if (model.IsPagedScrolling && b)
                {
                    return;
                }
                if (!_disposed)
                {
                    if (t.Visible)
                    {
                        if (t.Enabled != b)
                            t.Enabled = b;
                    }
                }
            }));

            KeyEventHandler keyUp = (a, e) =>
            {
                if(e.KeyCode == Keys.Enter)
                    SetZoomFromText(model);
            };
            KeyUp += keyUp;
            // Each handler is paired with its unsubscribe action and stored with the bindings that
            // Dispose walks.
            _bindings.Add(new EventHandlerWrapper(() =>
                KeyUp -= keyUp));

            EventHandler selectedIndexChanged = (a, e) => SetZoomFromText(model);
            SelectedIndexChanged += selectedIndexChanged;
            _bindings.Add(new EventHandlerWrapper(() =>
                SelectedIndexChanged -= selectedIndexChanged));
        }

        /// <summary>
        /// Matches the mode captions ignoring case under the current culture and runs the mode
        /// command if it can execute. Any other text, such as a typed value, is assigned to
        /// ZoomValue as is. No flag is set for that case, so the model's echo can rewrite the text.
        /// </summary>
        protected void SetZoomFromText(ToolbarViewModel model)
        {
            if (_inModelZoomChanged)
                return;
            if (string.Equals(Text, PageWidthText, StringComparison.CurrentCultureIgnoreCase))
            {
                if (model.SetZoomMode.CanExecute(ZoomMode.PageWidth))
                {
                    _inViewZoomChanged = true;
                    model.SetZoomMode.Execute(ZoomMode.PageWidth);
                }
            }
            else if (string.Equals(Text, FullPageText, StringComparison.CurrentCultureIgnoreCase))
            {
                if (model.SetZoomMode.CanExecute(ZoomMode.FullPage))
                {
                    _inViewZoomChanged = true;
                    model.SetZoomMode.Execute(ZoomMode.FullPage);
                }
            }
            else
                model.ZoomValue = Text;
        }

        internal virtual bool IsTouchAction => GrapeCity.ActiveReports.Viewer.Win.Behaviors.NativeMethods.IsMouseEventFromTouch;

        /// <summary>
        /// List item gap. Should be measured in pixels. For desktop mode this value zero.
        /// </summary>
        private int ItemsGap { get; set; } = 0;

        /// <summary>
        /// Measured once through CreateGraphics and cached in _dpiX.
        /// </summary>
        internal float DpiX
        {
            get
            {
                if (_dpiX == 0)
                {
                    using (var graphics = CreateGraphics())
                        _dpiX = graphics.DpiX;
                }
                return _dpiX;
            }
        }

        /// <summary>
        /// At 144 DPI the scale is 1.5: mouse mode gives items 25 high and gap 0, so 10 items give
        /// 250 + 3 = 253; touch mode gives 78 and gap 15, so 783. The drop-down height is a whole
        /// number of items plus the complement.
        /// </summary>
        private void SetComboBoxSize()
        {
            var scale = DpiX / StandardDPI;
            ItemsGap = (int)((this.IsTouchAction ? TouchModeItemsGap : MouseModeItemsGap) * scale);
            int itemHeight = (int)((this.IsTouchAction ? TouchModeItemHeight : MouseModeItemHeight) * scale);
            // Обеспечиваем высоту выпадающего списка кратную высоте каждого пункта.
            DropDownHeight = Items.Count * itemHeight + (int)(DropDownHeightComplement * scale);
            for (int i = 0; i < Items.Count; i++)
            {
                // OwnerDrawVariable mode lets each item carry its own height, so the height is
                // sent item by item.
                GrapeCity.ActiveReports.Viewer.Win.Behaviors.NativeMethods.SendMessage(Handle, //original comboBox handle
                    0x0153u, // CB_SETITEMHEIGHT
                    (UIntPtr)i, // Item index
                    (IntPtr)itemHeight); // Item height in pixels
            }
        }
    }

}
