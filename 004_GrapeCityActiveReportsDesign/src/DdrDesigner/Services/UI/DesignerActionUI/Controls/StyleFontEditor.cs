/*
 * Edits the font part of a report item's style in a designer panel: family, size, style, weight,
 * optional color and text decoration. It binds to either a StyleDesigner or a StyleDesignerEx, and
 * the other reference stays null unless a RebindStyle call sets it. InitializeComponent builds the
 * child editors and fills the family combo. Each edit goes through
 * OnExpressionEditorChangedCallback, which writes to the bound designer and can raise a
 * component-changed notification. DoLayout arranges the editors in two-column rows and caches the
 * size until the next OnLayout.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal partial class StyleFontEditor : DesignerActionContainer
	{
		#region Constructors
		/// <summary>
		/// Shorthand constructors that raise component-changed notifications, show the color editor
		/// and show the top heading label.
		/// </summary>
		public StyleFontEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner)
			: this(serviceProvider, styleDesigner, owner, true, true, true)
		{
		}

		public StyleFontEditor(IServiceProvider serviceProvider, StyleDesignerEx styleDesigner, ReportItem owner)
			: this(serviceProvider, styleDesigner, owner, true, true, true)
		{
		}

		/// <summary>
		/// Throws ArgumentNullException for a null provider, owner or designer, and
		/// ArgumentException when the provider has no IDesignerHost. Every field is assigned before
		/// InitializeComponent because that method reads the flags and the designer to decide which
		/// editors to build.
		/// </summary>
		public StyleFontEditor(IServiceProvider serviceProvider, StyleDesigner styleDesigner, ReportItem owner, bool handleComponentChanged, bool showFontColor, bool showTopLabel)
			: base(serviceProvider, false)
		{
			_cachedLayoutSize = Size.Empty;
			_showTopLabel = showTopLabel;
			_serviceProvider = serviceProvider ?? throw new ArgumentNullException("serviceProvider");
			if (!(serviceProvider.GetService(typeof(IDesignerHost)) is IDesignerHost service))
			{
				throw new ArgumentException("IDesignerHost is not available.", "serviceProvider");
			}
			_host = service;
			_owner = owner ?? throw new ArgumentNullException("owner");
			_styleDesigner = styleDesigner ?? throw new ArgumentNullException("styleDesigner");
			_showFontColor = showFontColor;
			_handleComponentChanged = handleComponentChanged;
			InitializeComponent();
			AccessibleName = "FontStylePanel";
		}

		/// <summary>
		/// Same as the StyleDesigner overload, but only _styleDesignerEx is set.
		/// InitializeComponent and the change callback take the Ex path by testing _styleDesigner
		/// for null.
		/// </summary>
		public StyleFontEditor(IServiceProvider serviceProvider, StyleDesignerEx styleDesigner, ReportItem owner, bool handleComponentChanged, bool showFontColor, bool showTopLabel)
			: base(serviceProvider, false)
		{
			_cachedLayoutSize = Size.Empty;
			_showTopLabel = showTopLabel;
			_serviceProvider = serviceProvider ?? throw new ArgumentNullException("serviceProvider");
			if (!(serviceProvider.GetService(typeof(IDesignerHost)) is IDesignerHost service))
			{
				throw new ArgumentException("IDesignerHost is not available.", "serviceProvider");
			}
			_host = service;
			_owner = owner ?? throw new ArgumentNullException("owner");
			_styleDesignerEx = styleDesigner ?? throw new ArgumentNullException("styleDesigner");
			_showFontColor = showFontColor;
			_handleComponentChanged = handleComponentChanged;
			InitializeComponent();
			AccessibleName = "FontStylePanel";
		}
		#endregion

		/// <summary>
		/// _isInitialized stays false while editors are built, so ValueChanged events raised during
		/// construction are ignored and DoLayout returns its cached size. Controls.Clear lets
		/// RebindStyle rebuild the panel from scratch. Size, style and weight are bound to the font
		/// object by property name, while color and decoration are bound to the designer itself.
		/// The initial family comes from ComputedStyle for StyleDesigner and from Font for
		/// StyleDesignerEx.
		/// </summary>
		private void InitializeComponent()
		{
			_isInitialized = false;
			using (new SuspendLayoutTransaction(this, performLayout: true))
			{
				Controls.Clear();
				_fontFamilyConverter = new FontFamilyExpressionInfoConverter();
				_label = new ControlGroupHeadingLabel(ServiceProvider)
				{
					Dock = DockStyle.Top,
					Text = CommonSmartPanel.Font
				};
				_labelFontFamily = new LabelEx(ServiceProvider, null)
				{
					Text = CommonSmartPanel.FontFamily,
					TextAlign = ContentAlignment.BottomLeft
				};
				_fontFamily = new ComboBoxEx(ServiceProvider, null);
				_fontFamily.SelectionChangeCommitted += OnFontFamilySelectionChangeCommitted;
				_fontFamily.DrawItem += OnFontFamilyDrawItem;
				_fontFamilyControlGroup = new AssociatedControlGroup(_labelFontFamily, _fontFamily, ServiceProvider);
				if (_showTopLabel)
				{
					_fontFamilyControlGroup.Indentions = 1;
				}
				object propertyValue = ((_styleDesigner != null) ? ((object)_styleDesigner.Font) : ((object)_styleDesignerEx.Font));
				object context = ((_styleDesigner != null) ? ((object)_styleDesigner) : ((object)_styleDesignerEx));
				_fontSize = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.FontSize, propertyValue, "FontSize");
				_fontSize.ValueChanged += OnExpressionEditorChangedCallback;
				_fontSize.AccessibleName = "FontSizePanel";
				_fontStyle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.FontStyle, propertyValue, "FontStyle");
				_fontStyle.ValueChanged += OnExpressionEditorChangedCallback;
				if (_showTopLabel)
				{
					_fontStyle.Indentions = 1;
				}
				_fontWeight = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.FontWeight, propertyValue, "FontWeight");
				_fontWeight.ValueChanged += OnExpressionEditorChangedCallback;
				if (_showFontColor)
				{
					_fontColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.FontColor, context, "Color");
					_fontColor.ValueChanged += OnExpressionEditorChangedCallback;
					if (_showTopLabel)
					{
						_fontColor.Indentions = 1;
					}
				}
				_fontDecoration = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.FontDecoration, context, "TextDecoration");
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

		/// <summary>
		/// Does nothing when the owner has no site or the site offers no IComponentChangeService.
		/// Otherwise it reports a change on the owner with no member or values.
		/// </summary>
		private void RaiseComponentChanged()
		{
			if (_owner == null || _owner.Site == null)
			{
				return;
			}
			IComponentChangeService componentChangeService = _owner.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (componentChangeService != null)
			{
				componentChangeService.OnComponentChanged(_owner, null, null, null);
			}
		}

		/// <summary>
		/// The sender decides which property is written. A change to any of the four font parts
		/// rebuilds the whole font from the current values of all four, and takes the family from
		/// the cached _fontFamilyExpression rather than from the combo. For example, changing only
		/// the size writes a font with the old style, family and weight plus the new size.
		/// </summary>
		private void OnExpressionEditorChangedCallback(object sender, EventArgs args)
		{
			if (!_isInitialized)
			{
				return;
			}
			if (_styleDesigner != null)
			{
				if (sender == _fontStyle || sender == _fontFamily || sender == _fontSize || sender == _fontWeight)
				{
					FontDesigner value = new FontDesigner(_fontStyle.ValueAsExpression, _fontFamilyExpression, _fontSize.ValueAsExpression, _fontWeight.ValueAsExpression);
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
			// Only raised when the constructor asked for it, so a host that reports changes itself
			// can turn this off.
			if (_handleComponentChanged)
			{
				RaiseComponentChanged();
			}
		}

		/// <summary>
		/// Rebinding rebuilds every child control against the new designer, so editors keep no
		/// values from the old style.
		/// </summary>
		public void RebindStyle(StyleDesigner newStyleDesigner)
		{
			_styleDesigner = newStyleDesigner;
			InitializeComponent();
		}

		public void RebindStyle(StyleDesignerEx newStyleDesigner)
		{
			_styleDesignerEx = newStyleDesigner;
			InitializeComponent();
		}

		/// <summary>
		/// Clearing the cache makes every layout pass recompute positions from the current client
		/// width.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs args)
		{
			base.OnLayout(args);
			_cachedLayoutSize = Size.Empty;
			DoLayout();
		}

		/// <summary>
		/// Lays the editors out in three rows of two columns. With a client width of 300, an
		/// indention of 10 and a gutter of 8, each column is (300-10)/2 - 8/2 = 141 wide, so the
		/// right column starts at 10+141+8 = 159 and ends at 300.
		/// </summary>
		private Size DoLayout()
		{
			if (!_isInitialized)
			{
				// Before initialization this returns whatever is cached, which is Size.Empty after
				// construction.
				return _cachedLayoutSize;
			}
			if (_cachedLayoutSize.IsEmpty)
			{
				using (new SuspendLayoutTransaction(this, performLayout: true))
				{
					Size desiredSize = _fontFamilyControlGroup.GetDesiredSize(base.Size);
					int indention = LayoutUtils.GetIndention(ControlRendering, _fontFamilyControlGroup);
					int gutter = LayoutUtils.GetGutter(ControlRendering, _fontFamilyControlGroup, _fontSize);
					int gap = LayoutUtils.GetGap(ControlRendering, _label, _fontFamilyControlGroup);
					int num = (base.ClientSize.Width - indention) / 2 - gutter / 2;
					int num2 = gap;
					if (_showTopLabel)
					{
						num2 += _label.Bottom;
					}
					_fontFamilyControlGroup.SetBounds(indention, num2, num, desiredSize.Height);
					// Height is left out of BoundsSpecified, so editors keep their own height and
					// each next row starts below the previous row's Bottom plus a gap.
					_fontSize.SetBounds(_fontFamilyControlGroup.Right + gutter, num2, num, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					num2 = _fontSize.Bottom + LayoutUtils.GetGap(ControlRendering, _fontSize, _fontStyle);
					gutter = LayoutUtils.GetGutter(ControlRendering, _fontStyle, _fontWeight);
					num = (base.ClientSize.Width - indention) / 2 - gutter / 2;
					_fontStyle.SetBounds(indention, num2, num, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					_fontWeight.SetBounds(_fontStyle.Right + gutter, num2, num, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					if (_showFontColor)
					{
						num2 = _fontWeight.Bottom + LayoutUtils.GetGap(ControlRendering, _fontWeight, _fontColor);
						gutter = LayoutUtils.GetGutter(ControlRendering, _fontColor, _fontDecoration);
					}
					else
					{
						num2 = _fontWeight.Bottom + LayoutUtils.GetGap(ControlRendering, _fontWeight, _fontDecoration);
						// Without a color editor there is no gutter and decoration takes the full
						// width after the indention.
						gutter = 0;
					}
					num = (base.ClientSize.Width - indention) / 2 - gutter / 2;
					if (_showFontColor)
					{
						_fontColor.SetBounds(indention, num2, num, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
						_fontDecoration.SetBounds(_fontColor.Right + gutter, num2, num, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					}
					else
					{
						_fontDecoration.SetBounds(indention, num2, base.ClientSize.Width - indention, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					}
					num2 = _fontDecoration.Bottom;
					// The reported height is the bottom of the last row, and the width is the
					// panel's current width.
					_cachedLayoutSize = new Size(base.Width, num2);
				}
			}
			return _cachedLayoutSize;
		}

		/// <summary>
		/// maximumAvailableBounds is ignored, so the desired size always follows the panel's
		/// current width.
		/// </summary>
		public override Size GetDesiredSize(Size maximumAvailableBounds)
		{
			return DoLayout();
		}

		/// <summary>
		/// A selected row is filled with the selection color, outlined, and split by a vertical
		/// line at the sample column. Item text comes from IExpressionEvaluatorService when it
		/// exists, and otherwise from the converter.
		/// </summary>
		private void OnFontFamilyDrawItem(object sender, DrawItemEventArgs args)
		{
			if ((args.State & DrawItemState.Selected) == DrawItemState.Selected)
			{
				Rectangle bounds = args.Bounds;
				using (Brush brush = new SolidBrush(ControlRendering.Colors.Selected))
				{
					args.Graphics.FillRectangle(brush, bounds);
				}
				bounds.Height--;
				bounds.Width--;
				using Pen pen2 = new Pen(ControlRendering.Colors.SelectedText);
				args.Graphics.DrawRectangle(pen2, bounds);
				args.Graphics.DrawLine(pen2, 29, bounds.Location.Y, 29, bounds.Location.Y + bounds.Height);
			}
			else
			{
				args.DrawBackground();
			}
			if (args.Index >= 0 && args.Index < _fontFamily.Items.Count)
			{
				if (_fontFamily.Items[args.Index] is ExpressionInfo expressionInfo)
				{
					string text = "";
					IExpressionEvaluatorService service = ServiceProviderExtension.GetService<IExpressionEvaluatorService>(_serviceProvider);
					if (service != null)
					{
						text = Convert.ToString(service.Evaluate(expressionInfo));
					}
					else
					{
						text = _fontFamilyConverter.ConvertToString(expressionInfo);
					}
					// Rows after the first draw an "ab" sample in the evaluated font, then show
					// the converter's text. Row 0 is the expression slot and shows the expression
					// caption instead.
					if (args.Index != 0)
					{
						using (Brush brush2 = new SolidBrush(ControlRendering.Colors.SelectedText))
						{
							args.Graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
							RectangleF layoutRectangle = new RectangleF(args.Bounds.X, args.Bounds.Y, 30f, args.Bounds.Height);
							DrawSampleText(text, args, "ab", brush2, layoutRectangle);
						}
						text = _fontFamilyConverter.ConvertToString(expressionInfo);
					}
					else
					{
						text = CommonResources.ValueExpression;
					}
					using (Brush brush = new SolidBrush(ControlRendering.Colors.WindowText))
					{
						RectangleF layoutRectangle2 = new RectangleF(30f, args.Bounds.Y, args.Bounds.Width - AbWidth, args.Bounds.Height);
						args.Graphics.DrawString(text, args.Font, brush, layoutRectangle2);
					}
				}
			}
			args.DrawFocusRectangle();
		}

		/// <summary>
		/// Nothing is drawn unless the name is in the installed font list, so unknown or
		/// expression-only families leave the sample cell blank. ValidateStyle picks a style the
		/// family supports, starting from Regular.
		/// </summary>
		private void DrawSampleText(string fontName, DrawItemEventArgs diea, string sampleText, Brush brush, RectangleF layoutRectangle)
		{
			using (StringFormat stringFormat = new StringFormat())
			{
				stringFormat.LineAlignment = StringAlignment.Center;
				stringFormat.Alignment = StringAlignment.Center;
				stringFormat.FormatFlags = StringFormatFlags.NoWrap;
				if (RightToLeft == RightToLeft.Yes)
				{
					stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
				}
				if (!((IList)InstalledFontsHelper.NameList).Contains(fontName))
				{
					return;
				}
				System.Drawing.FontStyle style = InstalledFontsHelper.ValidateStyle(fontName, System.Drawing.FontStyle.Regular);
				using System.Drawing.Font font = new System.Drawing.Font(fontName, 10f, style);
				diea.Graphics.DrawString(sampleText, font, brush, layoutRectangle, stringFormat);
			}
		}

		/// <summary>
		/// Choosing row 0 opens the expression dialog, seeded with the current family expression.
		/// On OK the parsed text replaces slot 0. On cancel the slot keeps its old item.
		/// </summary>
		private void OnFontFamilySelectionChangeCommitted(object sender, EventArgs args)
		{
			if (_fontFamily.SelectedIndex == 0)
			{
				ExpressionForm expressionForm = new ExpressionForm(_host);
				string text = _fontFamilyConverter.ConvertToString(_fontFamilyExpression);
				expressionForm.Expression = ((_fontFamily.Text == null) ? string.Empty : text);
				if ((_host.GetService(typeof(IUIService)) as IUIService).ShowDialog(expressionForm) == DialogResult.OK)
				{
					text = expressionForm.Expression;
					_fontFamily.Items[0] = _fontFamilyConverter.ConvertFrom(text) as ExpressionInfo;
				}
				_fontFamily.Text = text;
			}
			// The cached expression must be updated before the callback, because the callback
			// reads _fontFamilyExpression and not the combo. Passing _fontFamily as sender routes
			// the call into the font branch.
			_fontFamilyExpression = _fontFamily.Items[_fontFamily.SelectedIndex] as ExpressionInfo;
			_fontFamily.Focus();
			OnExpressionEditorChangedCallback(_fontFamily, null);
		}

		/// <summary>
		/// The expression is always recorded, but the combo is filled only while it is empty, which
		/// is the case after each InitializeComponent. Slot 0 starts as an empty string expression,
		/// followed by the converter's standard values. If the current family matches none of them
		/// by ==, slot 0 holds the current value so it still appears in the list.
		/// </summary>
		private void PopulateFontFamily(ExpressionInfo fontFamily)
		{
			_fontFamilyExpression = fontFamily;
			if (_fontFamily == null || _fontFamily.Items.Count > 0)
			{
				return;
			}
			_fontFamily.Items.Add(ExpressionInfo.Parse(string.Empty, ExpressionResultType.String));
			TypeConverter.StandardValuesCollection standardValues = _fontFamilyConverter.GetStandardValues(null);
			bool flag = false;
			foreach (ExpressionInfo standardValue in standardValues)
			{
				_fontFamily.Items.Add(standardValue);
				if (standardValue == _fontFamilyExpression)
				{
					flag = true;
				}
			}
			if (!flag)
			{
				_fontFamily.Items[0] = _fontFamilyExpression;
			}
			_fontFamily.Text = _fontFamilyConverter.ConvertToString(_fontFamilyExpression);
		}

		/// <summary>
		/// A new ControlRendering is created on each access, so colors and spacing reflect the
		/// provider's current state.
		/// </summary>
		private ControlRendering ControlRendering => new ControlRendering(ServiceProvider, null);

		private IServiceProvider ServiceProvider => _serviceProvider;
	}
}
