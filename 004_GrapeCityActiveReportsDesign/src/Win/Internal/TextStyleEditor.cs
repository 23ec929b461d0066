/*
 * Builds a two-by-two editor for a report item's text style: a font family combo box plus property
 * editors for size, style and color, each bound to a sub-property exposed by the text style
 * property's converter. CreateControls looks up those sub-property descriptors, fills the family
 * combo through PopulateFontFamily and places the four editors in the grid. The combo is
 * owner-drawn: each font row shows an "ab" sample in that font to the left of its name, and row 0
 * is a slot for a custom expression. Committing a selection writes the chosen ExpressionInfo back
 * through the family descriptor, and picking row 0 opens an expression dialog first.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Dashboard.Design.Properties;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using ExpressionForm = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ExpressionForm;

	using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;

	internal sealed class TextStyleEditor : TableLayoutContainer
	{
		#region Private fields
		private readonly IServiceProvider _serviceProvider;
		private readonly IDesignerHost _host;
		private readonly ReportItem _reportItem;
        private readonly PropertyDescriptor _textStyleProperty;
		#endregion

		#region Constructors
		/// <summary>
		/// A null provider, item or descriptor throws ArgumentNullException, and a provider without
		/// an IDesignerHost throws ArgumentException. The host is kept because the expression
		/// dialog is later created and shown through it.
		/// </summary>
		public TextStyleEditor(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor textStyleProperty) : base(serviceProvider, reportItem, false, 2, 2)
		{
			_serviceProvider = serviceProvider ?? throw new ArgumentNullException("serviceProvider");
			_host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost ?? throw new ArgumentException("IDesignerHost is not available.", "serviceProvider");
			_reportItem = reportItem ?? throw new ArgumentNullException("reportItem");
			_textStyleProperty = textStyleProperty ?? throw new ArgumentNullException("textStyleProperty");
			Dock = DockStyle.Fill;
			InitializeComponent();
		}
		#endregion

        #region Protected methods
        protected override void CreateControls(object owner)
		{
            // The four descriptors are looked up by DesignTextStyle names in the converter's
            // properties for the current style instance. Any name the converter does not expose
            // yields a null descriptor.
            object textStyleInstance = _textStyleProperty.GetValue(_reportItem);
            var styleProperties = _textStyleProperty.Converter.GetProperties(textStyleInstance);

            _familyProp = styleProperties[DesignTextStyle.FontFamilyPropertyName];
            PropertyDescriptor sizeProp = styleProperties[DesignTextStyle.FontSizePropertyName];
            PropertyDescriptor styleProp = styleProperties[DesignTextStyle.FontStylePropertyName];
            PropertyDescriptor colorProp = styleProperties[DesignTextStyle.FontColorPropertyName];

            VerticalStackPanel familyPanel = new VerticalStackPanel() {  Margin = Padding.Empty };
			LabelText = Resources.TextStyleCaption;
            _fontFamilyConverter = new FontFamilyExpressionInfoConverter();

			// Font Family
			LabelEx familyLabel = new LabelEx(_serviceProvider, null)
			{
				Dock = DockStyle.Top,
				Text = Resources.TextStyleFamilyLabel, TextAlign = ContentAlignment.BottomLeft,
                Margin = Padding.Empty
            };
			
            _fontFamily = new ComboBoxEx(_serviceProvider, null)
            {
                Dock = DockStyle.Top,
                Margin = Padding.Empty
			};
			_fontFamily.SelectionChangeCommitted += OnFontFamilySelectionChangeCommitted;
			_fontFamily.DrawItem += OnFontFamilyDrawItem;
			familyPanel.Controls.Add(familyLabel);
			familyPanel.Controls.Add(_fontFamily);

			// This must run after both _fontFamily and _fontFamilyConverter exist, since
			// PopulateFontFamily fills the combo and converts its text with them.
			PopulateFontFamily((ExpressionInfo)_familyProp.GetValue(_reportItem));

			// Font Size
			PropertyEditor sizeEditor = new PropertyEditor(_serviceProvider, Resources.TextStyleSizeLabel, sizeProp, _reportItem);

			// Font Style
			PropertyEditor styleEditor = new PropertyEditor(_serviceProvider, Resources.TextStyleStyleLabel, styleProp, _reportItem);

			// Font Color
			PropertyEditor colorEditor = new PropertyEditor(_serviceProvider, Resources.TextStyleColorLabel, colorProp, _reportItem);

			// Family is paired with style and size with color along the first index of the
			// two-by-two grid.
			Editors[0, 0] = familyPanel;
			Editors[0, 1] = styleEditor;
			Editors[1, 0] = sizeEditor;
			Editors[1, 1] = colorEditor;
		}
		#endregion

		#region Non-Public methods
		private void OnFontFamilyDrawItem(object sender, DrawItemEventArgs e)
		{
			Rectangle rectangle;
			Brush brush;
			SolidBrush abBrush = null;
			// A selected row is filled with the selection color and outlined. The outline is
			// shrunk by one pixel so its right and bottom edges stay inside the bounds. The
			// divider at x = 29 is the last pixel of the 30-pixel sample column.
			if ((e.State & DrawItemState.Selected) != DrawItemState.None)
			{
				rectangle = e.Bounds;
				using (Brush brush2 = new SolidBrush(ControlRendering.Colors.Selected))
				{
					e.Graphics.FillRectangle(brush2, rectangle);
				}
				rectangle.Height--;
				rectangle.Width--;
				using (Pen pen2 = new Pen(ControlRendering.Colors.SelectedText))
				{
					e.Graphics.DrawRectangle(pen2, rectangle);
					e.Graphics.DrawLine(pen2, 29, rectangle.Location.Y, 29, rectangle.Location.Y + rectangle.Height);
                }
			}
			else
			{
				e.DrawBackground();
			}
			int index = e.Index;
			if (index >= 0 && index < _fontFamily.Items.Count)
			{
				ExpressionInfo expressionInfo = _fontFamily.Items[index] as ExpressionInfo;
				if (expressionInfo != null)
				{
					string text;
					// Row 0 is always labelled "<Expression...>" with no font sample, whatever
					// expression it currently holds.
					if (index == 0)
					{
                        text = _expressionString;
                    }
                    else
                    {
                        text = _fontFamilyConverter.ConvertToString(expressionInfo);
                        using (abBrush = new SolidBrush(ControlRendering.Colors.SelectedText))
                        {
                            e.Graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
                            // The sample column is _abWidth pixels wide, starting at the item's
                            // left edge. The name is drawn in the remaining width.
                            RectangleF abBounds = new RectangleF((float)e.Bounds.X, (float)e.Bounds.Y, _abWidth, (float)e.Bounds.Height);

                            DrawSampleText(text, e, _sampleText, abBrush, abBounds);
                        }
                    }

					using (brush = new SolidBrush(ControlRendering.Colors.WindowText))
					{
						RectangleF nameBounds = new RectangleF(_abWidth, (float)e.Bounds.Y, (float)(e.Bounds.Width - _abWidth), (float)e.Bounds.Height);
						e.Graphics.DrawString(text, e.Font, brush, nameBounds);
					}
				}
			}
			e.DrawFocusRectangle();
		}

		private void DrawSampleText(string name, DrawItemEventArgs e, string sampleText, Brush abBrush, RectangleF abBounds)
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
				// No sample is drawn for a name that is not in FontCatalog.NameList, so a Font is
				// only built for catalogued family names.
				if (!((System.Collections.IList)FontCatalog.NameList).Contains(name))
				{
					return;
				}
				// FontCatalog picks a style for this family, starting from Regular. The sample is
				// drawn at 10 points, centered and unwrapped in its column.
				FontStyle fontStyle = FontCatalog.ValidateStyle(name, FontStyle.Regular);
				using (Font font = new Font(name, 10f, fontStyle))
				{
					e.Graphics.DrawString(sampleText, font, abBrush, abBounds, stringFormat);
				}
			}
		}
		private void OnFontFamilySelectionChangeCommitted(object sender, EventArgs e)
		{
			// Row 0 opens the expression dialog, seeded with the text of the last committed or
			// initial family expression.
			if (_fontFamily.SelectedIndex == 0)
			{
				IUIService uIService = (IUIService)_host.GetService(typeof(IUIService));
				ExpressionForm expressionForm = new ExpressionForm(_host);
				string expression = _fontFamilyConverter.ConvertToString(_fontFamilyExpression);
				expressionForm.Expression = (_fontFamily.Text == null ? string.Empty : expression);
				if (uIService.ShowDialog(expressionForm) == DialogResult.OK)
				{
					expression = expressionForm.Expression;
					// Only an OK result replaces slot 0. On cancel, the earlier text is shown again
					// and nothing is written.
					_fontFamily.Items[0] = _fontFamilyConverter.ConvertFrom(expression) as ExpressionInfo;
				}
				else
				{
					_fontFamily.Text = expression;
					_fontFamily.Focus();
					return;
				}
				_fontFamily.Text = expression;
			}
			// After OK, SelectedIndex is still 0, so the newly stored expression is read back from
			// slot 0. Any other row takes that row's standard value, and either way the result is
			// written through _familyProp.
			_fontFamilyExpression = (_fontFamily.Items[_fontFamily.SelectedIndex] as ExpressionInfo);
			_fontFamily.Focus();

            _familyProp.SetValue(_reportItem, _fontFamilyExpression);
		}

		/// <summary>
		/// Always records initialValue, but only fills the list when the combo exists and is still
		/// empty, so later calls cannot add duplicate entries. Slot 0 starts as an empty expression
		/// and the converter's standard values follow. If none of them equals the initial value
		/// under ==, that value takes slot 0. For example, standard values A, B, C with initial
		/// value D give the items D, A, B, C.
		/// </summary>
		private void PopulateFontFamily(ExpressionInfo initialValue)
		{
			_fontFamilyExpression = initialValue;
			if (_fontFamily == null)
			{
				return;
			}
			if (_fontFamily.Items.Count > 0)
			{
				return;
			}
			_fontFamily.Items.Add(ExpressionInfo.FromString(string.Empty));
			TypeConverter.StandardValuesCollection standardValues = _fontFamilyConverter.GetStandardValues(null);
			bool currentFound = false;
			foreach (ExpressionInfo expressionInfo in standardValues)
			{
				_fontFamily.Items.Add(expressionInfo);
				if (expressionInfo == _fontFamilyExpression)
				{
					currentFound = true;
				}
			}
			if (!currentFound)
			{
				_fontFamily.Items[0] = _fontFamilyExpression;
			}
			// The edit text shows the converter's string for the initial value, whether it matched
			// a standard value or was moved into slot 0.
			_fontFamily.Text = _fontFamilyConverter.ConvertToString(_fontFamilyExpression);
		}
        #endregion

        #region Fields
        private ComboBoxEx _fontFamily;
        private FontFamilyExpressionInfoConverter _fontFamilyConverter;
        /// <summary>
        /// Holds the initial or last committed family value. It seeds the expression dialog and is
        /// what gets written to the report item.
        /// </summary>
        private ExpressionInfo _fontFamilyExpression;
        private const string _sampleText = "ab";
		/// <summary>
		/// Pixel width of the sample column. Both the sample bounds and the name bounds are
		/// computed from it.
		/// </summary>
		private const int _abWidth = 30;
		private const string _expressionString = "<Expression...>";
        private PropertyDescriptor _familyProp;
        #endregion
    }
}
