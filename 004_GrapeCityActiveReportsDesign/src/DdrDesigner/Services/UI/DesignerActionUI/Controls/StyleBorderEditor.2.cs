using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    /// <summary>
    /// Border editor for the border properties of a style.
    /// </summary>
    /// <remarks>
    /// Border editor use the passed in style designer to edit the border properties
    /// BorderStyle, BorderWidth and BorderColor.
    /// </remarks>
    internal sealed partial class StyleBorderEditor : DesignerActionContainer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StyleBorderEditor"/> class.
        /// </summary>
        /// <param name="serviceProvider">Serive provider.</param>
        /// <param name="styleDesigner">The style designer to provide values.</param>
        /// <param name="owner">The owner of style.</param>
        public StyleBorderEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner)
            : this(serviceProvider, styleDesigner, owner, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StyleBorderEditor"/> class.
        /// </summary>
        /// <param name="serviceProvider">Serive provider.</param>
        /// <param name="styleDesigner">The style designer to provide values.</param>
        /// <param name="owner">The owner of style.</param>
        /// <param name="handleComponentChanged">Flag of handle component changed event.</param>
        public StyleBorderEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner, bool handleComponentChanged)
            : this(serviceProvider, styleDesigner, owner, handleComponentChanged, CommonSmartPanel.Border)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StyleBorderEditor"/> class.
        /// </summary>
        /// <param name="serviceProvider">Serive provider.</param>
        /// <param name="styleDesigner">The style designer to provide values.</param>
        /// <param name="owner">The owner of style.</param>
        /// <param name="handleComponentChanged">Flag of handle component changed event.</param>
        /// <param name="caption">Caption of border group, default to Border</param>
        public StyleBorderEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner, bool handleComponentChanged, string caption)
            : this(serviceProvider, styleDesigner, owner, handleComponentChanged, caption, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StyleBorderEditor"/> class.
        /// </summary>
        /// <param name="serviceProvider">Serive provider.</param>
        /// <param name="styleDesigner">The style designer to provide values.</param>
        /// <param name="owner">The owner of style.</param>
        /// <param name="handleComponentChanged">Flag of handle component changed event.</param>
        /// <param name="caption">Caption of border group, default to Border</param>
        /// <param name="alternateValueEditor">Alternate ValueEditor as BorderColor in stead of default TypedValueEditor</param>
        public StyleBorderEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner, bool handleComponentChanged, string caption, TypedValueEditor alternateValueEditor)
        : this(serviceProvider, styleDesigner, owner, handleComponentChanged, caption, alternateValueEditor, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StyleBorderEditor"/> class.
        /// </summary>
        /// <param name="serviceProvider">Serive provider.</param>
        /// <param name="styleDesigner">The style designer to provide values.</param>
        /// <param name="owner">The owner of style.</param>
        /// <param name="handleComponentChanged">Flag of handle component changed event.</param>
        /// <param name="caption">Caption of border group, default to Border</param>
        /// <param name="alternateValueEditor">Alternate ValueEditor as BorderColor in stead of default TypedValueEditor</param>
        /// <param name="hideWidth">Whether to hide Border Width ValueEditor</param>
        public StyleBorderEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner, bool handleComponentChanged, string caption, TypedValueEditor alternateValueEditor, bool hideWidth)
            : base(serviceProvider, false)
        {
            // The designer is required because every value editor reads and writes its property
            // through it.
            _styleDesigner = styleDesigner ?? throw new ArgumentNullException(nameof(styleDesigner));
            // The owner is the component reported as changed; it must be non-null here, though the
            // change path still checks it.
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            // When false, value edits still reach the style designer but no component change
            // notification is sent.
            _handleComponentChanged = handleComponentChanged;
            _caption = caption;
            // Null means a default color editor is built; otherwise the given editor is shown as
            // the border color field and is used as passed, without the empty margin set on the
            // default one.
            _alternateValueEditor = alternateValueEditor;
            _hideWidth = hideWidth;
            // Fields must all be assigned before this call, since the editors are built from them.
            InitializeComponent();
        }

        /// <summary>
        /// Initialize border editor componnets.
        /// </summary>
        private void InitializeComponent()
        {
            _isInitialized = false;

            _borderStyle = new TypedValueEditor(
                ServiceProvider,
                LayoutStyle.LabelAbove,
                CommonSmartPanel.BorderStyleLabel,
                _styleDesigner,
                "BorderStyle");

            _borderWidth = new TypedValueEditor(
                ServiceProvider,
                LayoutStyle.LabelAbove,
                CommonSmartPanel.BorderWidthLabel,
                _styleDesigner,
                "BorderWidth");

            _borderColor = _alternateValueEditor ?? new TypedValueEditor(
                ServiceProvider,
                LayoutStyle.LabelAbove,
                CommonSmartPanel.BorderColorLabel,
                _styleDesigner,
                "BorderColor")
            {
                Margin = Padding.Empty
            };

            _borderStyle.ValueChanged += OnExpressionEditorChangedCallback;
            _borderWidth.ValueChanged += OnExpressionEditorChangedCallback;
            _borderColor.ValueChanged += OnExpressionEditorChangedCallback;

            if (_hideWidth)
            {
                _borderWidth.Visible = false;
            }

            using (new Design.Controls.SuspendLayoutTransaction(this, true))
            {
                this.Controls.Clear();

                this.Controls.Add(Category(_caption, Row(true, _borderStyle, _borderWidth), _borderColor));
            }

            _isInitialized = true;
        }

        /// <summary>
        /// Shared ExpressionEditor value change callback.
        /// </summary>
        /// <param name="sender">Sender of ExpressionEditor event.</param>
        /// <param name="e">EventArgs of ExpressionEditor event.</param>
        private void OnExpressionEditorChangedCallback(object sender, EventArgs e)
        {
            // If not initialized do not throw component changed events.
            if (!_isInitialized || !_handleComponentChanged)
            {
                // Skips notifications while the editors are being built, so setup values do not
                // mark the report as modified.
                return;
            }

            // Runs only after InitializeComponent finished and the caller asked for change
            // handling.
            RaiseComponentChanged();
        }

        /// <summary>
        /// Throw component changed event to update designer UI.
        /// </summary>
        private void RaiseComponentChanged()
        {
            // An unsited owner has no design environment to notify, so the edit is kept without a
            // notification.
            if (_owner == null || _owner.Site == null)
            {
                return;
            }

            // The service is looked up on each change rather than cached, so it follows the
            // owner's current site.
            IComponentChangeService componentChanged = _owner.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (componentChanged == null)
            {
                // Without a change service there is nothing to notify; this is not treated as an
                // error.
                return;
            }

            // Null member and old/new values report a general change of the owner rather than of
            // one property, so listeners refresh the whole element.
            componentChanged.OnComponentChanged(_owner, null, null, null);
        }

        /// <summary>
        /// Rebind a new style designer to control.
        /// </summary>
        /// <param name="styleDesigner">New style designer</param>
        public void RebindStyle(StyleDesigner styleDesigner)
        {
            // Passing null discards any replacement color editor supplied earlier.
            RebindStyle(styleDesigner, null);
        }

        /// <summary>
        /// Rebind a new style designer to control
        /// </summary>
        /// <param name="styleDesigner">New style designer</param>
        /// <param name="alternateValueEditor">Alternate ValueEditor as BorderColor in stead of default TypedValueEditor</param>
        public void RebindStyle(StyleDesigner styleDesigner, TypedValueEditor alternateValueEditor)
        {
            // Unlike the constructor, a null designer is not rejected here; the new editors are
            // built with whatever is passed.
            _styleDesigner = styleDesigner;
            // Always overwritten, so the single-argument overload drops any earlier replacement
            // color editor and falls back to a new TypedValueEditor bound to "BorderColor".
            _alternateValueEditor = alternateValueEditor;
            // Rebuilds every child editor and re-adds them after clearing Controls, so handlers
            // hooked on the previous editors stay on those discarded instances and the new ones
            // get fresh subscriptions.
            InitializeComponent();
        }
    }
}
