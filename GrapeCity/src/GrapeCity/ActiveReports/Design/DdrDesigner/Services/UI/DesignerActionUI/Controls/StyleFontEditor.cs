/*
 * Shows and edits a report item's font settings: family, size, style, weight, an optional color
 * and the text decoration. The panel binds to either a StyleDesigner or a StyleDesignerEx, and the
 * StyleDesigner is checked first wherever both could apply. InitializeComponent builds the child
 * editors. Their change events all go to OnExpressionEditorChangedCallback, which writes to the
 * bound designer and can notify the owner that it changed. The family combo is owner-drawn, and
 * its slot 0 is kept for a custom expression typed in a dialog. DoLayout places the editors in
 * two-column rows and caches the resulting size until the next layout pass.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal class StyleFontEditor : DesignerActionContainer
	{
		/// <summary>
		/// Width in pixels of the "ab" preview column at the left of each family item. The drawing
		/// code also uses the literals 30 and 29 for this same column.
		/// </summary>
		private const int AbWidth = 30;
		private readonly IServiceProvider _serviceProvider;
		private readonly IDesignerHost _host;
		/// <summary>
		/// Kept false while InitializeComponent rebuilds the children. This blocks change callbacks
		/// and DoLayout from touching half-built controls.
		/// </summary>
		private bool _isInitialized;
		private ControlGroupHeadingLabel _label;
		private LabelEx _labelFontFamily;
		private ComboBoxEx _fontFamily;
		private AssociatedControlGroup _fontFamilyControlGroup;
		private FontFamilyExpressionInfoConverter _fontFamilyConverter;
		/// <summary>
		/// The current font family value. The combo is not a TypedValueEditor, so the callback
		/// reads the family from here rather than from the control.
		/// </summary>
		private ExpressionInfo _fontFamilyExpression;
		private TypedValueEditor _fontSize;
		private TypedValueEditor _fontStyle;
		private TypedValueEditor _fontWeight;
		private TypedValueEditor _fontColor;
		private TypedValueEditor _fontDecoration;
		private StyleDesigner _styleDesigner;
		private StyleDesignerEx _styleDesignerEx;
		private readonly ReportItem _owner;
		private readonly bool _handleComponentChanged;
		private readonly bool _showFontColor;
		private readonly bool _showTopLabel;

		public StyleFontEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner)
			: this(serviceProvider, styleDesigner, owner, true, true, true)
		{
		}

		public StyleFontEditor(IServiceProvider serviceProvider, StyleDesignerEx styleDesigner, ReportItem owner)
			: this(serviceProvider, styleDesigner, owner, true, true, true)
		{
		}

		/// <summary>
		/// Size.Empty means the layout must be computed again. OnLayout clears this value and
		/// DoLayout refills it.
		/// </summary>
		private Size _cachedLayoutSize = Size.Empty;

		/// <summary>
		/// When isHeader is true, a heading label is added and most editors get one level of
		/// indentation.
		/// </summary>
		public StyleFontEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner, bool handleComponentChanged, bool IsShowFontColor, bool isHeader)
			: base(serviceProvider, false)
		{
			_showTopLabel = isHeader;
			_serviceProvider = serviceProvider ?? throw new ArgumentNullException("serviceProvider");
			// The designer host is required, because the custom family expression dialog is
			// created from it and shown through its IUIService.
			_host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost ?? throw new ArgumentException("IDesignerHost is not available.", "serviceProvider");
			_owner = owner ?? throw new ArgumentNullException("owner");
			_styleDesigner = styleDesigner ?? throw new ArgumentNullException("styleDesigner");
			_showFontColor = IsShowFontColor;
			_handleComponentChanged = handleComponentChanged;
			InitializeComponent();
			AccessibleName = "FontStylePanel";
		}

		public StyleFontEditor(IServiceProvider serviceProvider, StyleDesignerEx styleDesigner, ReportItem owner, bool handleComponentChanged, bool IsShowFontColor, bool isHeader)
			: base(serviceProvider, false)
		{
			_showTopLabel = isHeader;
			_serviceProvider = serviceProvider ?? throw new ArgumentNullException("serviceProvider");
			_host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost ?? throw new ArgumentException("IDesignerHost is not available.", "serviceProvider");
			_owner = owner ?? throw new ArgumentNullException("owner");
			_styleDesignerEx = styleDesigner ?? throw new ArgumentNullException("styleDesigner");
			_showFontColor = IsShowFontColor;
			_handleComponentChanged = handleComponentChanged;
			InitializeComponent();
			AccessibleName = "FontStylePanel";
		}

		/// <summary>
		/// Throws away all existing children and builds them again from the bound designer. A new
		/// combo is created each time, so PopulateFontFamily always fills it afresh. Size, style
		/// and weight bind to the Font object. Color and decoration bind to the designer itself.
		/// The family is read from ComputedStyle for a StyleDesigner and from Font for a
		/// StyleDesignerEx.
		/// </summary>
		private void InitializeComponent()
		{
			_isInitialized = false;
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				_fontFamilyConverter = new FontFamilyExpressionInfoConverter();
				_label = new ControlGroupHeadingLabel(ServiceProvider);
				_label.Dock = DockStyle.Top;
				_label.Text = CommonSmartPanel.Font;
				_labelFontFamily = new LabelEx(ServiceProvider, null);
				_labelFontFamily.Text = CommonSmartPanel.FontFamily;
				_labelFontFamily.TextAlign = ContentAlignment.BottomLeft;
				_fontFamily = new ComboBoxEx(ServiceProvider, null);
				_fontFamily.SelectionChangeCommitted += OnFontFamilySelectionChangeCommitted;
				_fontFamily.DrawItem += OnFontFamilyDrawItem;
				_fontFamilyControlGroup = new AssociatedControlGroup(_labelFontFamily, _fontFamily, ServiceProvider);
				if (_showTopLabel)
				{
					_fontFamilyControlGroup.Indentions = 1;
				}
				object propertyContainer = ((_styleDesigner != null) ? _styleDesigner.Font : _styleDesignerEx.Font);
				object propertyProvider = ((_styleDesigner != null) ? _styleDesigner : _styleDesignerEx);
				_fontSize = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.FontSize, propertyContainer, "FontSize");
				_fontSize.ValueChanged += OnExpressionEditorChangedCallback;
				_fontSize.AccessibleName = "FontSizePanel";
				_fontStyle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.FontStyle, propertyContainer, "FontStyle");
				_fontStyle.ValueChanged += OnExpressionEditorChangedCallback;
				if (_showTopLabel)
				{
					_fontStyle.Indentions = 1;
				}
				_fontWeight = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.FontWeight, propertyContainer, "FontWeight");
				_fontWeight.ValueChanged += OnExpressionEditorChangedCallback;
				if (_showFontColor)
				{
					_fontColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.FontColor, propertyProvider, "Color");
					_fontColor.ValueChanged += OnExpressionEditorChangedCallback;
					if (_showTopLabel)
					{
						_fontColor.Indentions = 1;
					}
				}
				_fontDecoration = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.FontDecoration, propertyProvider, "TextDecoration");
				_fontDecoration.ValueChanged += OnExpressionEditorChangedCallback;
				if (_showTopLabel)
				{
					_fontDecoration.Indentions = 1;
				}
				if (_showTopLabel)
				{
					Controls.Add(_label);
				}
				Controls.Add(_fontFamilyControlGroup);
				Controls.Add(_fontSize);
				Controls.Add(_fontStyle);
				Controls.Add(_fontWeight);
				if (_showFontColor)
				{
					Controls.Add(_fontColor);
				}
				Controls.Add(_fontDecoration);
				PopulateFontFamily((_styleDesigner == null) ? _styleDesignerEx.Font.FontFamily : _styleDesigner.ComputedStyle.Font.FontFamily);
				_isInitialized = true;
			}
		}

		private void RaiseComponentChanged()
		{
			// A generic change notice with no member or values. It is skipped when the owner is
			// not sited or offers no change service.
			if (_owner != null && _owner.Site != null && _owner.Site.GetService(typeof(IComponentChangeService)) is IComponentChangeService componentChangeService)
			{
				componentChangeService.OnComponentChanged(_owner, null, null, null);
			}
		}

		/// <summary>
		/// Ignores events raised during construction. Otherwise it writes only the property group
		/// that belongs to the sender.
		/// </summary>
		private void OnExpressionEditorChangedCallback(object sender, EventArgs e)
		{
			if (!_isInitialized)
			{
				return;
			}
			if (_styleDesigner != null)
			{
				if (sender == _fontStyle || sender == _fontFamily || sender == _fontSize || sender == _fontWeight)
				{
					// A change to any one of the four font parts rebuilds the whole font value
					// from all four current values, so the parts always stay consistent.
					Designers.FontDesigner value = new Designers.FontDesigner(_fontStyle.ValueAsExpression, _fontFamilyExpression, _fontSize.ValueAsExpression, _fontWeight.ValueAsExpression);
					_styleDesigner.FontProperty.SetValue(_styleDesigner, value);
				}
				else if (sender == _fontColor)
				{
					_styleDesigner.ColorProperty.SetValue(_styleDesigner, _fontColor.ValueAsExpression);
				}
				else if (sender == _fontDecoration)
				{
					_styleDesigner.TextDecorationProperty.SetValue(_styleDesigner, _fontDecoration.ValueAsExpression);
				}
			}
			else if (sender == _fontStyle || sender == _fontFamily || sender == _fontSize || sender == _fontWeight)
			{
				_styleDesignerEx.Font.Update(_fontStyle.ValueAsExpression, _fontFamilyExpression, _fontSize.ValueAsExpression, _fontWeight.ValueAsExpression);
			}
			else if (sender == _fontColor)
			{
				_styleDesignerEx.Color = _fontColor.ValueAsExpression;
			}
			else if (sender == _fontDecoration)
			{
				_styleDesignerEx.TextDecoration = _fontDecoration.ValueAsExpression;
			}
			// Panels created with handleComponentChanged set to false leave change notification to
			// their host.
			if (_handleComponentChanged)
			{
				RaiseComponentChanged();
			}
		}

		public void RebindStyle(StyleDesigner styleDesigner)
		{
			// Rebinding rebuilds every child control instead of refreshing the existing ones.
			_styleDesigner = styleDesigner;
			InitializeComponent();
		}

		public void RebindStyle(StyleDesignerEx styleDesigner)
		{
			_styleDesignerEx = styleDesigner;
			InitializeComponent();
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			// Clears the cache first; otherwise DoLayout would return the old size without placing
			// anything.
			_cachedLayoutSize = Size.Empty;
			DoLayout();
		}

		/// <summary>
		/// Sizes each row to half the remaining width, minus half the gutter. Example:
		/// ClientSize.Width 300, indention 10, gutter 8 gives (290)/2 - 4 = 141. The left control
		/// sits at x=10, and the right one at 10+141+8 = 159, ending at 300. Heights are not
		/// specified for the editors, so they keep their own heights.
		/// </summary>
		private Size DoLayout()
		{
			if (_isInitialized && _cachedLayoutSize.IsEmpty)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Size desiredSize = _fontFamilyControlGroup.GetDesiredSize(Size);
					int indention = LayoutUtils.GetIndention(ControlRendering, _fontFamilyControlGroup);
					int gutter = LayoutUtils.GetGutter(ControlRendering, _fontFamilyControlGroup, _fontSize);
					int num = (ClientSize.Width - indention) / 2 - gutter / 2;
					// The gap is computed even when the heading is hidden; it then acts as the top
					// margin.
					int top = LayoutUtils.GetGap(ControlRendering, _label, _fontFamilyControlGroup);
					if (_showTopLabel)
					{
						top += _label.Bottom;
					}
					_fontFamilyControlGroup.SetBounds(indention, top, num, desiredSize.Height);
					_fontSize.SetBounds(_fontFamilyControlGroup.Right + gutter, top, num, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					top = _fontSize.Bottom + LayoutUtils.GetGap(ControlRendering, _fontSize, _fontStyle);
					gutter = LayoutUtils.GetGutter(ControlRendering, _fontStyle, _fontWeight);
					num = (ClientSize.Width - indention) / 2 - gutter / 2;
					_fontStyle.SetBounds(indention, top, num, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					_fontWeight.SetBounds(_fontStyle.Right + gutter, top, num, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					if (_showFontColor)
					{
						top = _fontWeight.Bottom + LayoutUtils.GetGap(ControlRendering, _fontWeight, _fontColor);
						gutter = LayoutUtils.GetGutter(ControlRendering, _fontColor, _fontDecoration);
					}
					else
					{
						top = _fontWeight.Bottom + LayoutUtils.GetGap(ControlRendering, _fontWeight, _fontDecoration);
						// Without a color editor, the decoration editor takes the whole row on its
						// own (see the else branch below).
						gutter = 0;
					}
					num = (ClientSize.Width - indention) / 2 - gutter / 2;
					if (_showFontColor)
					{
						_fontColor.SetBounds(indention, top, num, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
						_fontDecoration.SetBounds(_fontColor.Right + gutter, top, num, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					}
					else
					{
						_fontDecoration.SetBounds(indention, top, ClientSize.Width - indention, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					}
					top = _fontDecoration.Bottom;
					// The reported height ends at the bottom of the decoration editor, the lowest
					// control.
					_cachedLayoutSize = new Size(Width, top);
				}
			}
			return _cachedLayoutSize;
		}

		/// <summary>
		/// The constraints are ignored; the cached layout size is returned, computing it first if
		/// needed.
		/// </summary>
		public override Size GetDesiredSize(Size constraints)
		{
			return DoLayout();
		}

		private void OnFontFamilyDrawItem(object sender, DrawItemEventArgs e)
		{
			// A selected item gets a fill, a one-pixel border inset to stay within the bounds, and
			// a vertical line at x=29 that separates the preview column from the name.
			if ((e.State & DrawItemState.Selected) != 0)
			{
				Rectangle bounds = e.Bounds;
				using (Brush brush = new SolidBrush(ControlRendering.Colors.Selected))
				{
					e.Graphics.FillRectangle(brush, bounds);
				}
				bounds.Height--;
				bounds.Width--;
				using (Pen pen = new Pen(ControlRendering.Colors.SelectedText))
				{
					e.Graphics.DrawRectangle(pen, bounds);
					e.Graphics.DrawLine(pen, 29, bounds.Location.Y, 29, bounds.Location.Y + bounds.Height);
				}
			}
			else
			{
				e.DrawBackground();
			}
			if (e.Index >= 0 && e.Index < _fontFamily.Items.Count && _fontFamily.Items[e.Index] is ExpressionInfo expressionInfo)
			{
				string text = "";
				IExpressionEvaluatorService service = ServiceProviderExtension.GetService<IExpressionEvaluatorService>(_serviceProvider);
				// Uses the expression evaluator when one is available, so expression-based names
				// resolve to an actual font name for the preview. Otherwise it falls back to the
				// converter's text.
				text = ((service == null) ? _fontFamilyConverter.ConvertToString(expressionInfo) : Convert.ToString(service.Evaluate(expressionInfo)));
				// Slot 0 has no preview and shows the ValueExpression resource label instead of
				// its content.
				if (e.Index != 0)
				{
					using (Brush foreBrush = new SolidBrush(ControlRendering.Colors.SelectedText))
					{
						e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
						RectangleF rect = new RectangleF(e.Bounds.X, e.Bounds.Y, 30f, e.Bounds.Height);
						DrawSampleText(text, e, "ab", foreBrush, rect);
					}
					// After the preview, the text is replaced by the converter's text, so the name
					// column shows the expression as written.
					text = _fontFamilyConverter.ConvertToString(expressionInfo);
				}
				else
				{
					text = CommonResources.ValueExpression;
				}
				using (Brush foreBrush2 = new SolidBrush(ControlRendering.Colors.WindowText))
				{
					// The name starts just right of the preview column, and its width is reduced
					// by that column's width.
					RectangleF layoutRectangle = new RectangleF(30f, e.Bounds.Y, e.Bounds.Width - AbWidth, e.Bounds.Height);
					e.Graphics.DrawString(text, e.Font, foreBrush2, layoutRectangle);
				}
			}
			e.DrawFocusRectangle();
		}

		/// <summary>
		/// Draws a 10pt sample in the named font, centered and on one line.
		/// </summary>
		private void DrawSampleText(string text, DrawItemEventArgs e, string sample, Brush foreBrush, RectangleF rect)
		{
			using (StringFormat stringFormat = new StringFormat())
			{
				stringFormat.LineAlignment = StringAlignment.Center;
				stringFormat.Alignment = StringAlignment.Center;
				stringFormat.FormatFlags = StringFormatFlags.NoWrap;
				if (base.RightToLeft == RightToLeft.Yes)
				{
					stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
				}
				// Names not in the system font list draw nothing, so evaluated expressions that
				// are not real fonts leave the preview blank.
				if (!((IList)SystemFonts2.NameList).Contains(text))
				{
					return;
				}
				// Adjusts the style so fonts that lack a Regular face can still be created.
				FontStyle style = SystemFonts2.ValidateStyle(text, FontStyle.Regular);
				using (Font font = new Font(text, 10f, style))
				{
					e.Graphics.DrawString(sample, font, foreBrush, rect, stringFormat);
				}
			}
		}

		private void OnFontFamilySelectionChangeCommitted(object sender, EventArgs e)
		{
			// Index 0 is the custom-expression slot: choosing it opens the expression dialog
			// instead of naming a font. On OK the slot is replaced by the parsed expression; on
			// cancel the combo text reverts to the previous expression and nothing is written.
			if (_fontFamily.SelectedIndex == 0)
			{
				ExpressionForm expressionForm = new ExpressionForm(_host);
				string text = _fontFamilyConverter.ConvertToString(_fontFamilyExpression);
				if (_fontFamily.Text == null)
				{
					expressionForm.Expression = string.Empty;
				}
				else
				{
					expressionForm.Expression = text;
				}
				string newExpression;
				// The dialog is shown through the host's IUIService so it is parented to the
				// designer.
				if ((_host.GetService(typeof(System.Windows.Forms.Design.IUIService)) as System.Windows.Forms.Design.IUIService).ShowDialog((Form)expressionForm) == DialogResult.OK)
				{
					newExpression = expressionForm.Expression;
					_fontFamily.Items[0] = _fontFamilyConverter.ConvertFrom(newExpression) as ExpressionInfo;
				}
				else
				{
					_fontFamily.Text = text;
					_fontFamily.Focus();
					return;
				}
				_fontFamily.Text = newExpression;
			}
			// Reached after a font is picked or after the dialog is confirmed. For slot 0 this
			// reads the newly parsed expression.
			_fontFamilyExpression = _fontFamily.Items[_fontFamily.SelectedIndex] as ExpressionInfo;
			_fontFamily.Focus();
			// Passes the combo as the sender so the callback takes the combined-font branch.
			OnExpressionEditorChangedCallback(_fontFamily, null);
		}

		private void PopulateFontFamily(ExpressionInfo fontName)
		{
			// The value is stored even when the combo does not exist yet or is already filled.
			_fontFamilyExpression = fontName;
			if (_fontFamily == null)
			{
				return;
			}
			// The list is filled only once per combo instance; InitializeComponent creates a new
			// combo, so each rebuild fills it again.
			if (_fontFamily.Items.Count > 0)
			{
				return;
			}
			_fontFamily.Items.Add(ExpressionInfo.Parse(string.Empty, ExpressionResultType.String));
			TypeConverter.StandardValuesCollection standardValues = _fontFamilyConverter.GetStandardValues(null);
			bool flag = false;
			foreach (ExpressionInfo item in standardValues)
			{
				_fontFamily.Items.Add(item);
				if (item == _fontFamilyExpression)
				{
					flag = true;
				}
			}
			// A current value that is not among the standard fonts takes slot 0, so it still shows
			// and can be reselected.
			if (!flag)
			{
				_fontFamily.Items[0] = _fontFamilyExpression;
			}
			_fontFamily.Text = _fontFamilyConverter.ConvertToString(_fontFamilyExpression);
		}

		/// <summary>
		/// Each access creates a new ControlRendering instance.
		/// </summary>
		private ControlRendering ControlRendering => new ControlRendering(ServiceProvider, null);

		private IServiceProvider ServiceProvider => _serviceProvider;
	}
}
