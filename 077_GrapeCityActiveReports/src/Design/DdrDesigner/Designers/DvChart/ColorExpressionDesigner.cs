/*
 * Wraps one colour expression of a chart palette list as a designer component, exposing it as a
 * Color property with a colour editor, a converter and a "Silver" default. The designer finds its
 * own position in the shared list from the numeric suffix of its site name. Writing Color replaces
 * the entry at that position, which keeps the list in step with the designer.
 */
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class ColorExpressionDesigner : ItemDesignerBase, IItemDesigner<ExpressionInfo>, IReportItemChild
    {
        /// <summary>
        /// Default shown in the property grid; DesignColorExpressionCollection also uses it as the
        /// value of newly created entries.
        /// </summary>
        internal static string DefaultPaletteColor = "Silver";

        /// <summary>
        /// Shared with the owning collection and with sibling designers; Color writes back into it
        /// by index.
        /// </summary>
        private readonly IList<ExpressionInfo> _expressions;

        public PropertyDescriptor ExpressionProperty { get; }

        /// <summary>
        /// Chart item as parent.
        /// </summary>
        public ReportItem Parent { get; }

        public override string ToString()
        {
            // A site name "Colors.2" gives "Color2"; without a site or a dot in the name the text
            // is "Color-1".
            return string.Format("Color{0}", Index).ToString();
        }

        public ColorExpressionDesigner(IList<ExpressionInfo> expressions, ExpressionInfo expression, ReportItem parent)
        {
            Parent = parent;
            _expressions = expressions;
            Component = expression;
            ExpressionProperty = this.AddProperty(this, x => x.Color,
                new DefaultValueAttribute(typeof(Color), DefaultPaletteColor),
                Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)),
                Attributes.Get<TypeConverterAttribute>(typeof(WrappedExpressionConverter<ColorStandardValuesConverter>)),
                Attributes.Get<EditorAttribute>(typeof(ColorTypeEditor)));
        }

        private int Index
        {
            get
            {
                if (Site == null)
                    return -1;
                var dotIndex = Site.Name.LastIndexOf('.');
                if (dotIndex < 0)
                    return -1;
                // Only the text after the last dot is parsed, so a name whose suffix is not an
                // integer makes int.Parse throw.
                return int.Parse(Site.Name.Substring(dotIndex + 1));
            }
        }

        [Browsable(false)]
        public ExpressionInfo Component { get; private set; }

        [ExpressionBaseType(typeof(string))]
        public ExpressionInfo Color
        {
            get
            {
                return Component;
            }

            set
            {
                // Equal values return early, so the list entry is not rewritten.
                if (Equals(Component, value))
                    return;
                Component = value;
                var index = Index;
                // An unsited designer, or one whose name has no dot, only updates its own
                // Component and leaves the list unchanged.
                if (index >= 0)
                {
                    _expressions[index] = value;
                }
            }
        }

    }
}
