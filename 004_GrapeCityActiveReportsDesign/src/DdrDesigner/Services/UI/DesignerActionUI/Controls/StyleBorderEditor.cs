namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.ComponentModel.Design.Serialization;
    using System.Windows.Forms.Design;
    using Drawing = System.Drawing;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
    using Resources.SmartPanels;
    using GrapeCity.ActiveReports.Design.Controls;

    /// <summary>
    /// Implements the property editor for the Style.Border properties of the
    /// report items
    /// </summary>
    internal sealed class StyleBorderEditor : DesignerActionContainer
    {

		TypedValueEditor _borderStyle;
		TypedValueEditor _borderWidth;
		TypedValueEditor _borderColor;

		/// <summary>
		/// Fixed at construction; a rebind keeps the setting the panel was created with.
		/// </summary>
		private readonly bool _handleComponentChanged;
		private readonly GrapeCity.ActiveReports.PageReportModel.ReportItem _owner;
		private readonly string _caption;
		private StyleDesigner _styleDesigner;
		private bool _isInitialized;
		private TypedValueEditor _alternateValueEditor;
		/// <summary>
		/// Fixed at construction, so the width editor stays hidden after every rebind as well.
		/// </summary>
		private readonly bool _hideWidth;

		/// <summary>
		/// Creates instance of StyleBorderEditor
		/// </summary>
		/// <param name="serviceProvider">Service provider</param>
		/// <param name="styleDesigner">StyleDesigner instance</param>
		/// <param name="owner">Current report item</param>
		public StyleBorderEditor(
			System.IServiceProvider serviceProvider, StyleDesigner styleDesigner,
			GrapeCity.ActiveReports.PageReportModel.ReportItem owner)
			: this (serviceProvider, styleDesigner, owner, true)
        {
		}

		/// <summary>
		/// Creates instance of StyleBorderEditor specifying whether to handle OnComponent change
		/// </summary>
		/// <param name="serviceProvider">Service provider</param>
		/// <param name="styleDesigner">StyleDesigner instance</param>
		/// <param name="owner">Current report item</param>
		public StyleBorderEditor(
			System.IServiceProvider serviceProvider, StyleDesigner styleDesigner,
			GrapeCity.ActiveReports.PageReportModel.ReportItem owner, bool handleComponentChanged)
			: this(serviceProvider, styleDesigner, owner, handleComponentChanged, Resources.SmartPanels.Common.Border)
        {
		}

		/// <summary>
		/// Creates instance of StyleBorderEditor specifying whether to handle OnComponent change and caption name
		/// </summary>
		/// <param name="serviceProvider">Service provider</param>
		/// <param name="styleDesigner">StyleDesigner instance</param>
		/// <param name="owner">Current report item</param>
		public StyleBorderEditor(
			System.IServiceProvider serviceProvider, StyleDesigner styleDesigner,
			GrapeCity.ActiveReports.PageReportModel.ReportItem owner, bool handleComponentChanged, string caption)
			: this (serviceProvider, styleDesigner, owner, handleComponentChanged, caption, null) 
		{
        }

		/// <summary>
		/// Creates instance of StyleBorderEditor specifying whether to handle OnComponent change, caption name and a custom color value editor
		/// </summary>
		/// <param name="serviceProvider">Service provider</param>
		/// <param name="styleDesigner">StyleDesigner instance</param>
		/// <param name="owner">Current report item</param>
		/// <param name="caption">Caption display at the off the editor user interface</param>
		/// <param name="alternateColorEditor">If provided, will use this as the color editor and use the value property on this editor to get and set respective data</param>
		public StyleBorderEditor(
			System.IServiceProvider serviceProvider, StyleDesigner styleDesigner,
			GrapeCity.ActiveReports.PageReportModel.ReportItem owner, bool handleComponentChanged, string caption,
			TypedValueEditor alternateColorEditor)
			: this(serviceProvider, styleDesigner, owner, handleComponentChanged, caption, alternateColorEditor, false)
		{
		}

		/// <summary>
		/// Creates instance of StyleBorderEditor specifying whether to handle OnComponent change, caption name and a custom color value editor
		/// </summary>
		/// <param name="serviceProvider">Service provider</param>
		/// <param name="styleDesigner">StyleDesigner instance</param>
		/// <param name="owner">Current report item</param>
		/// <param name="caption">Caption display at the off the editor user interface</param>
		/// <param name="alternateColorEditor">If provided, will use this as the color editor and use the value property on this editor to get and set respective data</param>
		/// <param name="hideWidth">If true hides the width editor.</param>
		public StyleBorderEditor(
			IServiceProvider serviceProvider, StyleDesigner styleDesigner,
			GrapeCity.ActiveReports.PageReportModel.ReportItem owner, bool handleComponentChanged, string caption,
			TypedValueEditor alternateColorEditor, bool hideWidth)
			: base(serviceProvider, false)
		{

			// Checked before InitializeComponent runs, because every value editor is created with
			// this style designer.
			this._styleDesigner = styleDesigner ?? throw new ArgumentNullException("styleDesigner");
            _owner = owner ?? throw new ArgumentNullException("owner");
			_handleComponentChanged = handleComponentChanged;
			_caption = caption;
			_alternateValueEditor = alternateColorEditor;
			_hideWidth = hideWidth;
			InitializeComponent();
        }


		/// <summary>
		/// Called from the constructor and from every rebind; the flag stays false for the whole
		/// rebuild and turns true only at the end.
		/// </summary>
		private void InitializeComponent()
		{
			_isInitialized = false;
			this._borderStyle = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.Common.BorderStyleLabel, this._styleDesigner, "BorderStyle");
			this._borderWidth = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.Common.BorderWidthLabel, this._styleDesigner, "BorderWidth");
			this._borderColor = _alternateValueEditor ?? new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.Common.BorderColorLabel, this._styleDesigner, "BorderColor") { Margin = Padding.Empty };
			// 
			// borderStyle
			// 
			this._borderStyle.ValueChanged += OnExpressionEditorChangedCallback;
			//
			// borderWidth
			//
			this._borderWidth.ValueChanged += OnExpressionEditorChangedCallback;
			//
			// borderColor
			//
			this._borderColor.ValueChanged += OnExpressionEditorChangedCallback;

			if (_hideWidth)
				_borderWidth.Visible = false;
			
			using (new SuspendLayoutTransaction(this, true))
			{
				//
				// borderGroup / Border Group
				//
				this.Controls.Clear();
				this.Controls.Add(Category(
					_caption,
					Row(true, _borderStyle, _borderWidth),
					_borderColor
				));
			}
			_isInitialized = true;

		}


		/// <summary>
		/// Notifies the designer that the current report item changed when one of the border values changes
		/// </summary>
		private void OnExpressionEditorChangedCallback(object sender, System.EventArgs e)
		{
			// Subscribing to ValueChanged happens before the flag is set, so values pushed into
			// the editors while they are built or rebuilt must not reach the designer as user
			// edits; this guard drops them.
			if (!_isInitialized)
				return;
			// When the caller passed false for handleComponentChanged, edits only update the
			// editors and the designer is never told the item changed; the caller is then the one
			// that has to notify it.
			if(_handleComponentChanged == false)
				return; 
			RaiseComponentChanged();
		}


		private void RaiseComponentChanged()
		{
			if(_owner != null)
			{
				// An item that is not sited has no service container, so there is nowhere to
				// report the change and it is skipped.
				if(_owner.Site != null)
				{
					IComponentChangeService cs = (_owner.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService);

					if(cs != null)
					{
						// Null member and null old and new values report the item as a whole
						// changed, which is enough for the designer to mark it modified and
						// refresh it.
						cs.OnComponentChanged(_owner, null, null, null);
					}
				}
			}
		}



		/// <summary>
		/// Set the input value from annother selected report item into the user interface of current editor
		/// </summary>
		/// <param name="styleDesigner"></param>
		public void RebindStyle(StyleDesigner styleDesigner)
		{
			RebindStyle(styleDesigner, null);
        }

		/// <summary>
		/// Set the input value from another selected report item into the user interface of current editor
		/// </summary>
		/// <param name="styleDesigner"></param>
		/// <param name="alternateColorEditor"></param>
		public void RebindStyle(StyleDesigner styleDesigner, TypedValueEditor alternateColorEditor)
        {
			// Unlike the constructor, this does not reject null, so the null check made at
			// construction does not hold after a rebind.
			this._styleDesigner = styleDesigner;
			// Passing null here replaces any color editor given earlier with a new built-in one,
			// so the alternate color editor has to be passed again on every rebind that should
			// keep it.
			_alternateValueEditor = alternateColorEditor;
			// Rebinding rebuilds every editor and clears the panel's controls, so editors created
			// earlier are dropped and fresh ones are bound to the new style designer.
			InitializeComponent();
        }


	}
}
