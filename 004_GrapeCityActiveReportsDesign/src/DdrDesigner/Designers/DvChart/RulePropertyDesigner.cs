/*
 * Exposes a chart rule property to the designer's property grid, where the editable "Value" row
 * changes with the chosen target property. The constructor registers TargetProperty and then a
 * value row that fits the current target. Setting TargetProperty clears the stored value, drops
 * both possible value rows and registers the one for the new target. Colors, line styles and
 * widths are edited as expressions through Value, while template and tooltip targets are edited as
 * text through StringValue. The collection class builds one designer per rule property and hands
 * each the owning rule so it can number itself.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	/// <summary>
	/// Wrapper of a RuleProperty for use in the Designer.
	/// </summary>
	internal class RulePropertyDesigner : ItemDesignerBase<GrapeCity.ActiveReports.PageReportModel.DV.RuleProperty>
	{
		#region Constructors

        /// <summary>
        /// Owning rule, used in this class only by ToString to find this item's position.
        /// </summary>
        private Rule _parent;
        /// <summary>
        /// Initializes a new instance of the <see cref="RulePropertyDesigner"/> class.
        /// </summary>
        /// <param name="item">Associated RuleProperty.</param>
        /// <param name="parent">Rule that owns the RuleProperty.</param>
        public RulePropertyDesigner(GrapeCity.ActiveReports.PageReportModel.DV.RuleProperty item, Rule parent)
            : base(item)
        {
            _parent = parent;
            
            // TargetProperty is registered first; the value row added next depends on its current
            // setting.
            this.AddProperty(this, x => x.TargetProperty,
                Categories.Misc,
                new DescriptionAttribute(Resources.DvRuleTargetProperty));

            // Adds the value row for the target already stored in the model, so an existing rule
            // property opens with its matching editor. A target that none of the switch cases
            // handles gets no value row.
            AddTargetProperty(item.TargetProperty);            
        }

		#endregion
		
		#region Properties
        
        /// <summary>
        /// RefreshProperties.All makes the grid re-read the whole property list after a change,
        /// which is needed because the setter replaces the value row.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        public GrapeCity.ActiveReports.PageReportModel.DV.TargetProperty TargetProperty
        {
            get { return Component.TargetProperty; }
            set
            {
                // The old value is cleared first, since a value suited to one target, such as a
                // color, does not fit another, such as a line width. Both row names are removed
                // because the previous target could have used either of them, so only the new
                // target's row remains afterwards.
                Component.Value = null;
                RemoveProperty("Value");
                RemoveProperty("StringValue");
                Component.TargetProperty = value;
                AddTargetProperty(value);
            }
        }      

        /// <summary>
        /// Text view of the same model value, bound for Template and TooltipContent so those
        /// targets are edited with the template editor; the getter casts Value to string.
        /// </summary>
        public string StringValue
        {
            get { return (string)Component.Value; }
            set { Component.Value = value; }
        }

        /// <summary>
        /// Specifies the value applied to the target property.
        /// </summary>
        public ExpressionInfo Value
        {
            get { return Component.Value; }
            set { Component.Value = value; }
        }	
		#endregion

        /// <summary>
        /// Picks the editor, converter, default and description for the value row from the target.
        /// Targets of one visual kind share a case: both background colors default to Transparent,
        /// while border and marker colors default to Black.
        /// </summary>
        private void AddTargetProperty(TargetProperty targetProperty)
        {
            switch (targetProperty)
            {
                case TargetProperty.BackColor:
                case TargetProperty.BackgroundColor:
                    this.AddProperty(this, x => x.Value,
                                    Categories.Misc,
                                    Attributes.Get<Color, DefaultValueAttribute>(Color.Transparent),
                                    Attributes.Get<Color, ExpressionBaseTypeAttribute>(),
                                    Attributes.Get<TypeConverterAttribute>(typeof(ColorConverter)),
                                    Attributes.Get<EditorAttribute>(typeof(ColorEditor)),
                                    new DescriptionAttribute(Resources.PropertyBackgroundColorDescription),
                                    new DisplayNameAttribute("Value"));
                    break;
                case TargetProperty.BorderColor:
                case TargetProperty.MarkerColor:
                    this.AddProperty(this, x => x.Value,
                                    Categories.Misc,
                                    Attributes.Get<Color, DefaultValueAttribute>(Color.Black),
                                    Attributes.Get<Color, ExpressionBaseTypeAttribute>(),
                                    Attributes.Get<TypeConverterAttribute>(typeof(ColorConverter)),
                                    Attributes.Get<EditorAttribute>(typeof(ColorEditor)),
                                    new DescriptionAttribute(Resources.PropertyLineColorDescription),
                                    new DisplayNameAttribute("Value"));    
                    break;           
                // Binds StringValue but keeps the display name "Value", so the grid label stays
                // the same whichever backing property is used.
                case TargetProperty.Template:
                    this.AddProperty(this, x => x.StringValue,
                                    Categories.Misc,
                                    new EditorAttribute(typeof(DVExpressionUITypeEditor), typeof(UITypeEditor)),
                                    new TypeConverterAttribute(typeof(DvChartTemplateConverter)),
                                    new DescriptionAttribute(Resources.PropertyTemplateDescription),
                                    new DisplayNameAttribute("Value"));
                    break;
                case TargetProperty.TooltipContent:
                    this.AddProperty(this, x => x.StringValue,
                                    Categories.Misc,
                                    new EditorAttribute(typeof(DVExpressionUITypeEditor), typeof(UITypeEditor)),
                                    new TypeConverterAttribute(typeof(DvChartTemplateConverter)),
                                    new DescriptionAttribute(Resources.TooltipConfig_Template_Description),
                                    new DisplayNameAttribute("Value"));
                    break;
                // MarkerType reuses the border line style choices, with Solid as the default.
                case TargetProperty.BorderType:
                case TargetProperty.MarkerType:
                    this.AddProperty(this, x => x.Value,
                                    Categories.Misc,
                                    Attributes.Get<BorderDrawingStyle, DefaultValueAttribute>(BorderDrawingStyle.Solid),
                                    Attributes.Get<BorderDrawingStyle, ExpressionBaseTypeAttribute>(),
                                    Attributes.Get<TypeConverterAttribute>(typeof(EnumExpressionInfoConverter<BorderDrawingStyle>)),
                                    Attributes.Get<EditorAttribute>(typeof(ExtendedChoicePropertyUITypeEditor<BorderDrawingStyle>)),
                                    new DescriptionAttribute(Resources.PropertyLineStyleDescription),
                                    new DisplayNameAttribute("Value"));
                    break;                
                // Widths and marker sizes are lengths with default "1pt", converted by
                // LengthExpressionInfoConverter and marked with a point unit attribute; the plain
                // base UITypeEditor gives no drop-down or dialog.
                case TargetProperty.BorderWidth:
                case TargetProperty.MarkerSize:
                    this.AddProperty(this, x => x.Value,
                                    Categories.Misc,
                                    Attributes.Get<string, DefaultValueAttribute>("1pt"),
                                    Attributes.Get<TypeConverterAttribute>(typeof(LengthExpressionInfoConverter)),
                                    Attributes.Get(Design.DdrDesigner.Tools.DefaultLengthUnitAttribute.Point),
                                    Attributes.Get<EditorAttribute>(typeof(UITypeEditor)),
                                    new DescriptionAttribute(Resources.PropertyLineWidthDescription),
                                    new DisplayNameAttribute("Value"));
                    break;             
            }
        }

        /// <summary>
		/// Provides a string representation of the object.
		/// </summary>
		/// <returns>The name of this item, numbered by its position in the parent rule.</returns>
		public override string ToString()
		{
			// IndexOf is zero based, so the + 1 gives a one-based label: an item at index 2 is
			// shown as "RuleProperty3".
			return string.Format("RuleProperty{0}", _parent.RuleProperties.IndexOf(Component) + 1);
		}
	}

	/// <summary>
	/// Wraps a rule's property list so that each model item is shown through its own
	/// RulePropertyDesigner.
	/// </summary>
	internal sealed class RulePropertyCollection : DesignCollection<GrapeCity.ActiveReports.PageReportModel.DV.RuleProperty, RulePropertyDesigner>
	{
        private Rule _parent;

        public RulePropertyCollection(Collection<GrapeCity.ActiveReports.PageReportModel.DV.RuleProperty> itemCol, Rule parent)
		{
            // Stored before Initialize runs so that any designer created from itemCol already
            // receives the owning rule rather than null.
            _parent = parent;
			Initialize(itemCol);
		}

        public override RulePropertyDesigner CreateDesigner(GrapeCity.ActiveReports.PageReportModel.DV.RuleProperty groupExpression)
		{
            // Every designer gets the same owning rule, which its ToString needs to number the
            // item within that rule.
            return new RulePropertyDesigner(groupExpression, _parent);
		}
	}
}
