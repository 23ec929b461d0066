using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Extensibility;
using GrapeCity.ActiveReports.Design.Extensibility.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Convert;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	[ToolboxItem(false)]
	[LocalizedDisplayNameAttribute2("InputField")]
    internal class CheckboxInputDesigner : BaseInputFieldDesigner
	{
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			ActionLists.Add(new CheckBoxActionList(this));

			// support mouse hook
			_controlGlyph = new CheckBoxGlyph(BehaviorService, this);

			// Adding the glyph registers it for painting and hit testing; Invalidate then repaints
			// so the glyph appears right away.
			BehaviorService.AddToDefaultAdorner(_controlGlyph);
			BehaviorService.Invalidate();
		}

		/// <summary>
		/// Gets or sets the CheckBox control value. This property is shadowed
		/// and always takes precedence over the associated control instance.
		/// </summary>
		[
			ShadowProperty("PropertyInputChecked", "PropertyInputCheckedDescription"),
			Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
			TypeConverter(typeof(BooleanExpressionInfoConverter)),
			Category("Data")
		]
		public ExpressionInfo Checked
		{
			get
			{
				// When the Checked custom property is unset, it reads as the expression False.
				return ReportItem.GetCustomPropertyAsExpression("Checked", "False");
			}
			set
			{
				ReportItem.SetCustomProperty("Checked", value);
			}
		}

		[
		 ShadowProperty("PropertyCheckStyle", "PropertyCheckStyleDescription"),
		 DefaultValue(CheckStyle.Square),
		 LocalizedCategory("ExportedPdf")
		]
		public CheckStyle CheckStyle
		{
			get
			{
				// Stored as the enum member's name and read back as the enum, with Square as the
				// fallback when the property is absent.
				return ReportItem.GetCustomPropertyAsEnum<CheckStyle>("CheckStyle", CheckStyle.Square);
			}
			set
			{
				ReportItem.SetCustomProperty("CheckStyle", value.ToString());
			}
		}

		[
			 ShadowProperty("PropertyInputCheckSize", "PropertyInputCheckSizeDescription"),
			 TypeConverter(typeof(TypeConverterWrapper<FontSizeExpressionInfoConverter>)),
			 Editor(typeof(FontSizeUITypeEditor), typeof(UITypeEditor)),
			 Category("Appearance"),
			 DefaultValue("10pt")
		 ]
		public ExpressionInfo FontSize
		{
			// Shown as the check size in the grid but stored as the item's style font size, which
			// CheckBoxGlyph turns into the check mark size.
			get { return ReportItem.Style.FontSize; }
			set { ReportItem.Style.FontSize = value; }
		}

		public override Styles[] StyleProperties
        {
	        get { return StylesArray;}
        }

        /// <summary>
        /// Shared by all instances; lists the only style properties the checkbox exposes.
        /// </summary>
        private static readonly Styles[] StylesArray = 
            {
                Styles.BackgroundColor,
                Styles.BorderColor, 
                Styles.BorderStyle,
                Styles.BorderWidth,
                Styles.Color,
            };
    }
}
