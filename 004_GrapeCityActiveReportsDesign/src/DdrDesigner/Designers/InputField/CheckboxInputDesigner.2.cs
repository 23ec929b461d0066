using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Conversion;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	/// <summary>
	/// Designer for the Check Box report item
	/// </summary>
	[ToolboxItem(false)]
	[DesignerName("InputField")]
	internal class CheckboxInputDesigner : BaseInputFieldDesigner
	{
		/// <summary>
		/// See <see cref="M:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.CustomReportItemDesigner.Initialize(System.ComponentModel.IComponent)" />
		/// </summary>
		public override void Initialize(IComponent args)
		{
			// The base runs first; the action list created next reads ReportItem in its
			// constructor.
			base.Initialize(args);
			ActionLists.Add(new CheckBoxActionList(this));
			_controlGlyph = new CheckBoxGlyph(BehaviorService, this);
			BehaviorService.AddToDefaultAdorner(_controlGlyph);
			// The whole adorner is invalidated so the newly added glyph gets painted.
			BehaviorService.Invalidate();
		}

		/// <summary>
		/// See <see cref="P:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField.CheckboxInputDesigner.Checked" />
		/// </summary>
		[ShadowProperty("PropertyInputChecked", "PropertyInputCheckedDescription")]
		[TypeConverter(typeof(BooleanExpressionInfoConverter))]
		[Category("Data")]
		public ExpressionInfo Checked
		{
			get
			{
				// Kept under the custom property name Checked; when it is absent the expression
				// False is returned, and CheckBoxGlyph reads this same shadow property by name
				// when painting.
				return ReportItem.GetCustomPropertyAsExpression("Checked", "False");
			}
			set
			{
				ReportItem.SetCustomProperty("Checked", value);
			}
		}

		/// <summary>
		/// Gets or sets the CheckStyle (The format used to render the checkmark)
		/// </summary>
		[ShadowProperty("PropertyCheckStyle", "PropertyCheckStyleDescription")]
		[DefaultValue(CheckStyle.Check)]
		[LocalizedCategory("ExportedPdf")]
		public CheckStyle CheckStyle
		{
			get
			{
				return ReportItem.GetCustomPropertyAsEnum<CheckStyle>("CheckStyle", CheckStyle.Check);
			}
			set
			{
				// Storing the name keeps the value in a form that GetCustomPropertyAsEnum reads
				// back.
				ReportItem.SetCustomProperty("CheckStyle", value.ToString());
			}
		}

		/// <summary>
		/// Font size property required for Checkbox's check size
		/// </summary>
		[ShadowProperty("PropertyInputCheckSize", "PropertyInputCheckSizeDescription")]
		[TypeConverter(typeof(ExpressionConverterWrapper<FontSizeExpressionInfoConverter>))]
		[Category("Appearance")]
		[DefaultValue("10pt")]
		public ExpressionInfo FontSize
		{
			get
			{
				// Reads the report item's own style font size, which CheckBoxGlyph converts to
				// twips to size the check mark.
				return ((GrapeCity.ActiveReports.PageReportModel.ReportItem)ReportItem).Style.FontSize;
			}
			set
			{
				((GrapeCity.ActiveReports.PageReportModel.ReportItem)ReportItem).Style.FontSize = value;
			}
		}

		/// <summary>
		/// See <see cref="P:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.StyleProperties" />
		/// </summary>
		public override Styles[] StyleProperties
		{
			get
			{
				// One static array is shared by every instance, so changing an element affects all
				// check box designers.
				return StylesArray;
			}
		}

		public CheckboxInputDesigner()
		{
		}

		static CheckboxInputDesigner()
		{
			// Only background color, border color, border style, border width and color are
			// offered in the style editor; font styles are not.
			StylesArray = new Styles[]
			{
				Styles.BackgroundColor,
				Styles.BorderColor,
				Styles.BorderStyle,
				Styles.BorderWidth,
				Styles.Color
			};
		}
	}
}
