/*
 * Base designer for spatial element templates that registers the template's shared grid properties
 * and keeps descriptors for label, offsets, tooltip and hidden so subclasses can refer to them.
 * The constructor guarantees the template has a Style, creating and assigning one if it is
 * missing; Color and the style designer then edit that Style.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal abstract class SpatialElementTemplateDesigner : ItemDesignerBase
	{
		public PropertyDescriptor LabelProperty { get; private set; }

		public PropertyDescriptor OffsetXProperty { get; private set; }

		public PropertyDescriptor OffsetYProperty { get; private set; }

		public PropertyDescriptor TooltipProperty { get; private set; }

		public ActionDesigner Action { get; private set; }

		public readonly PropertyDescriptor HiddenProperty;

		protected SpatialElementTemplateDesigner(MapSpatialElementTemplate _el)
		{
			Action = new ActionDesigner(_el, "ActionInfo");
			RomStyle = _el.Style ?? (_el.Style = new Style());
			Style = new StyleDesigner(RomStyle);
			Style.SetColorDisplayName("TextColor");
			AddProperty(_el, x => x.Hidden, new ParenthesizePropertyNameAttribute(true));
			// A plain TypeConverter does not report sub-properties, so Action is not expandable in
			// the grid.
			AddProperty(this, x => x.Action, new TypeConverterAttribute(typeof(TypeConverter)));
			AddProperty(_el, x => x.DataElementLabel, new TypeConverterAttribute(typeof(AnalyticalFieldListTypeConverter)));
			AddProperty(_el, x => x.DataElementName);
			AddProperty(_el, x => x.DataElementOutput);
			LabelProperty = AddProperty(_el, x => x.Label, new TypeConverterAttribute(typeof(CombinedFieldListTypeConverter)));
			OffsetXProperty = AddProperty(_el, x => x.OffsetX);
			OffsetYProperty = AddProperty(_el, x => x.OffsetY);
			TooltipProperty = AddProperty(_el, s => s.ToolTip);
			HiddenProperty = AddProperty(_el, x => x.Hidden);
		}

		/// <summary>
		/// Reads and writes the template style's Color directly, accepting color expressions.
		/// </summary>
		[ExpressionBaseType(typeof(System.Drawing.Color))]
		public ExpressionInfo Color
		{
			get { return RomStyle.Color; }
			set { RomStyle.Color = value; }
		}

		public StyleDesigner Style { get; private set; }

		protected Style RomStyle { get; private set; }

		/// <summary>
		/// Style entries shared by the template designers, for subclasses to register.
		/// </summary>
		protected static readonly Styles[] CommonStyles =
		{
			Styles.BackgroundColor, Styles.BackgroundGradientEndColor, Styles.BackgroundGradientType,
			Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth, Styles.Font, Styles.ShadowOffset,
			Styles.TextDecoration, Styles.Color
		};
	}
}
