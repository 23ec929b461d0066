using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using Styles = GrapeCity.ActiveReports.Design.Styles;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	[ToolboxItem(false)]
	[DesignerIdentity("InputField")]
	internal partial class CheckboxInputDesigner : BaseInputFieldDesigner
	{
		[ShadowProperty("PropertyInputChecked", "PropertyInputCheckedDescription")]
		[TypeConverter(typeof (BooleanExpressionInfoConverter))]
		[Category("Data")]
		public ExpressionInfo Checked
		{
			get
			{
				// Returns the stored expression, or the expression False when no Checked custom
				// property exists. CheckBoxGlyph parses this value's text, so the default paints
				// unchecked.
				return ReportItem.GetCustomPropertyAsExpression("Checked", (ExpressionInfo)"False");
			}
			set
			{
				ReportItem.SetCustomProperty("Checked", value);
			}
		}

		[ShadowProperty("PropertyCheckStyle", "PropertyCheckStyleDescription")]
		[DefaultValue(CheckStyle.Check)]
        [LocalizedCategory("ExportedPdf")]
		public CheckStyle CheckStyle
		{
			get
			{
				// The value is stored as the enum name string and read back as an enum. It falls
				// back to Check when missing.
				return ReportItem.GetCustomPropertyAsEnum("CheckStyle", CheckStyle.Check);
			}
			set
			{
				ReportItem.SetCustomProperty("CheckStyle", value.ToString());
			}
		}

		[ShadowProperty("PropertyInputCheckSize", "PropertyInputCheckSizeDescription")]
		[TypeConverter(typeof (ExpressionTypeConverter<FontSizeExpressionInfoConverter>))]
		[Category("Appearance")]
		[DefaultValue("10pt")]
		public ExpressionInfo FontSize
		{
			get
			{
				// The casts reach the page-report model's ReportItem, so the check size is the
				// item's style font size. This is the same value CheckBoxGlyph uses as the check
				// size.
				return ((PageReportModel.ReportItem)this.ReportItem).Style.FontSize;
			}
			set
			{
				((PageReportModel.ReportItem)this.ReportItem).Style.FontSize = value;
			}
		}

		public override Styles[] StyleProperties => StylesArray;

		public CheckboxInputDesigner()
		{
		}

		static CheckboxInputDesigner()
		{
			// Only these five styles are offered for the checkbox. Size is handled by the FontSize
			// property above.
			StylesArray = new Styles[5]
			{
				Styles.BackgroundColor,
				Styles.BorderColor,
				Styles.BorderStyle,
				Styles.BorderWidth,
				Styles.Color
			};
		}

		#region Overriden methods

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			ActionLists.Add(new CheckBoxActionList(this));
			// The glyph is created after base initialization and added to the default adorner. The
			// full invalidate then repaints the surface so the new glyph appears.
			_controlGlyph = new CheckBoxGlyph(BehaviorService, this);
			BehaviorService.AddToDefaultAdorner(_controlGlyph);
			BehaviorService.Invalidate();
		}
		#endregion
	}
}
