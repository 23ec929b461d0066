/*
 * Presents a rule's target-property and value pairs in a property grid. RulePropertyDesigner
 * exposes the target property and adds one value entry whose default, converter and editor depend
 * on the chosen target; changing the target clears the stored value and rebuilds that entry.
 * RulePropertyCollection creates a designer per item, bound to the owning rule.
 * RulePropertyDesigner.ToString and RulePropertyCollectionEditor both label entries
 * "RulePropertyN" by one-based position.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl;
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal class RulePropertyDesigner : ItemDesignerBase<RuleProperty>
	{
		private Rule _parent;

		public RulePropertyDesigner(RuleProperty item, Rule parent)
			: base(item)
		{
			_parent = parent;
			AddProperty(this, x => x.TargetProperty, Categories.Misc,
				new DescriptionAttribute(Resources.Ddr.Resources.DvRuleTargetProperty)
				);
			// Only the value entry matching the current target is added, so the grid never shows
			// both Value and StringValue.
			AddTargetProperty(item.TargetProperty);
		}

		/// <summary>
		/// RefreshProperties.All makes the grid re-read the property list, so the entry swapped by
		/// the setter appears at once.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		public TargetProperty TargetProperty
		{
			get { return Component.TargetProperty; }
			set
			{
				// The old value is cleared first because it was typed for the old target, such as
				// a colour when switching to a line width; both entries are removed because either
				// one may be present.
				Component.Value = null;
				RemoveProperty(nameof(Value));
				RemoveProperty(nameof(StringValue));
				Component.TargetProperty = value;
				AddTargetProperty(value);
			}
		}

		/// <summary>
		/// A plain string view over the same stored expression, used by the template targets,
		/// converting through casts in both directions.
		/// </summary>
		public string StringValue
        {
			get { return (string)Component.Value; }
			set { Component.Value = (ExpressionInfo)value; }
        }

		public ExpressionInfo Value
        {
			get { return Component.Value; }
			set { Component.Value = value; }
        }

		private void AddTargetProperty(TargetProperty value)
        {
            // A target not matched by any case gets no value entry.
            switch (value)
            {
				// Background colours default to Transparent and use an editor and converter that
				// accept transparent or none.
				case TargetProperty.BackgroundColor:
				case TargetProperty.SymbolBackgroundColor:
					AddProperty(this, x => x.Value, Categories.Misc,
						Attributes.Get<object, DefaultValueAttribute>(Color.Transparent),
						Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)),
						Attributes.Get<TypeConverterAttribute>(typeof(GrapeCity.ActiveReports.Design.Win.Internal.BaseStyleConverter<GrapeCity.ActiveReports.Design.Win.Internal.NoneAwareColorConverter>)),
						Attributes.Get<EditorAttribute>(typeof(GrapeCity.ActiveReports.Design.Win.Internal.TransparentColorTypeEditor)),
						new DescriptionAttribute(Resources.Ddr.Resources.PropertyBackgroundColorDescription),
						new DisplayNameAttribute("Value")
						);
					break;
				// Line colours default to Black and offer the standard colour list.
				case TargetProperty.LineColor:
				case TargetProperty.SymbolLineColor:
					AddProperty(this, x => x.Value, Categories.Misc,
						Attributes.Get<object, DefaultValueAttribute>(Color.Black),
						Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)),
						Attributes.Get<TypeConverterAttribute>(typeof(GrapeCity.ActiveReports.Design.Win.Internal.BaseStyleConverter<GrapeCity.ActiveReports.Design.Win.Internal.ColorStandardValuesConverter>)),
						Attributes.Get<EditorAttribute>(typeof(GrapeCity.ActiveReports.Design.Win.Internal.ColorTypeEditor2)),
						new DescriptionAttribute(Resources.Ddr.Resources.PropertyLineColorDescription),
						new DisplayNameAttribute("Value")
						);
					break;

				// Template targets edit the text through StringValue with the expression editor;
				// the label and tooltip cases differ only in description.
				case TargetProperty.LabelTemplate:
					AddProperty(this, x => x.StringValue, Categories.Misc,
						new EditorAttribute(typeof(DVExpressionUITypeEditor), typeof(UITypeEditor)),
						new TypeConverterAttribute(typeof(DvChartTemplateConverter)),
						new DescriptionAttribute(Resources.Ddr.Resources.PropertyTemplateDescription),
						new DisplayNameAttribute("Value")
					);
					break;

				case TargetProperty.TooltipTemplate:
					AddProperty(this, x => x.StringValue, Categories.Misc,
						new EditorAttribute(typeof(DVExpressionUITypeEditor), typeof(UITypeEditor)),
						new TypeConverterAttribute(typeof(DvChartTemplateConverter)),
						new DescriptionAttribute(Resources.Ddr.Resources.TooltipConfig_Template_Description),
						new DisplayNameAttribute("Value")
					);
					break;

				// Line styles are edited as BorderDrawingStyle expressions with None as default.
				case TargetProperty.LineStyle:
				case TargetProperty.SymbolLineStyle:
					AddProperty(this, x => x.Value, Categories.Misc,
						Attributes.Get<object, DefaultValueAttribute>(BorderDrawingStyle.None),
						Attributes.Get<ExpressionBaseTypeAttribute>(typeof(BorderDrawingStyle)),
						Attributes.Get<TypeConverterAttribute>(typeof(GrapeCity.ActiveReports.Design.Win.Internal.BaseStyleConverter<EnumExpressionInfoConverter>)),
						Attributes.Get<EditorAttribute>(typeof(GrapeCity.ActiveReports.Design.Win.Internal.ExpressionInfoTypeEditor)),
						new DescriptionAttribute(Resources.Ddr.Resources.PropertyLineStyleDescription),
						new DisplayNameAttribute("Value")
						);
					break;
				// Widths default to "1pt", with "pt" given as the default length unit.
				case TargetProperty.LineWidth:
				case TargetProperty.SymbolLineWidth:
					AddProperty(this, x => x.Value, Categories.Misc,
						Attributes.Get<object, DefaultValueAttribute>("1pt"),
						Attributes.Get<TypeConverterAttribute>(typeof(GrapeCity.ActiveReports.Design.Win.Internal.BaseStyleConverter<LengthExpressionInfoConverter>)),
						Attributes.Get<string, DefaultLengthUnitAttribute>("pt"),
						Attributes.Get<EditorAttribute>(typeof(GrapeCity.ActiveReports.Design.Win.Internal.ExpressionInfoTypeEditor)),
						new DescriptionAttribute(Resources.Ddr.Resources.PropertyLineWidthDescription),
						new DisplayNameAttribute("Value")
						);
					break;
            }
		}

		public override string ToString()
		{
			// Counts from the owning rule's list: index 0 gives "RuleProperty1"; an item not in
			// the list gives "RuleProperty0".
			return string.Format("RuleProperty{0}", _parent.RuleProperties.IndexOf(this.Component) + 1);
		}
	}

	internal sealed class RulePropertyCollection : DesignCollection<RuleProperty, RulePropertyDesigner>
	{
		private Rule _parent;
		public RulePropertyCollection(Collection<RuleProperty> source, Rule parent)
		{
			_parent = parent;
			Initialize(source); // sets the base source
		}

		public override RulePropertyDesigner CreateDesigner(RuleProperty item)
		{
			return new RulePropertyDesigner(item, _parent);
		}
	}

	internal sealed class RulePropertyCollectionEditor : GrapeCity.ActiveReports.Design.Win.Internal.ReportCollectionEditor
	{
		public RulePropertyCollectionEditor(Type type) :
			base(type)
		{
		}

		protected override string GetDisplayText(object value)
		{
			// The grid's context instance must be a RuleDesigner or the cast throws; the value is
			// looked up among its designers, so numbering follows that collection's order.
			var collection = ((RuleDesigner)Context.Instance).RuleProperties;
			return string.Format("RuleProperty{0}", GrapeCity.ActiveReports.Design.Win.Internal.EnumerableExtensions3.IndexOf<object>(collection, value) + 1);
		}
	}
}
