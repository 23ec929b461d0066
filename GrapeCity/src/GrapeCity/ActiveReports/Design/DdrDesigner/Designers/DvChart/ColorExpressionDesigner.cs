/*
 * Exposes one entry of a shared ExpressionInfoCollection as an editable Color property. The
 * constructor registers a property descriptor that carries a color converter, a color editor and a
 * Silver default. The Color setter then writes each change to Component and back into the
 * collection, at the index parsed from the site name.
 */
using GrapeCity.ActiveReports.Rdl;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq.Expressions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    /// <summary>
    /// Designer for a single color of the chart palette, edited as an expression.
    /// </summary>
    internal sealed class ColorExpressionDesigner : ItemDesignerBase, IItemDesigner<ExpressionInfo>, IReportItemChild
    {
        /// <summary>
        /// The "Silver" text is the DefaultValue of the Color property descriptor registered in the
        /// constructor.
        /// </summary>
        internal static string DefaultPaletteColor = "Silver";

        /// <summary>
        /// This collection is shared with the other palette entries, and the Color setter writes
        /// into it by Index.
        /// </summary>
        private readonly ExpressionInfoCollection _expressions;
        public System.ComponentModel.PropertyDescriptor ExpressionProperty { get; }
        public override string ToString()
        {
            // The name follows Index, so a site named "Palette.2" shows as "Color2", and an
            // unsited designer shows as "Color-1".
            return string.Format("Color{0}", Index);
        }
        public ReportItem Parent { get; }
        public ColorExpressionDesigner(ExpressionInfoCollection expressions, ExpressionInfo info, ReportItem parent)
        {
            Parent = parent;
            _expressions = expressions;
            Component = info;
            ExpressionProperty = AddProperty(this,
                x => x.Color,
                new DefaultValueAttribute(typeof(Color), DefaultPaletteColor),
                Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)),
                Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<ColorStandardValuesConverter>)),
                Attributes.Get<EditorAttribute>(typeof(ColorTypeEditor2)));
        }
        private int Index
        {
            get
            {
                if(Site == null)
                {
                    return -1;
                }
                // Index is the number after the last dot of the site name, so "Palette.2" gives 2,
                // and a name with no dot gives -1.
                int index = Site.Name.LastIndexOf('.');
                if (index < 0)
                {
                    return -1;
                }
                return int.Parse(Site.Name.Substring(index + 1));
            }
        }

        [Browsable(false)]
        public ExpressionInfo Component
        {
            get;
            private set;
        }
        /// <summary>
        /// Color
        /// </summary>
        [ExpressionBaseType(typeof(string))]
        public ExpressionInfo Color
        {
            get { return Component; }
            set
            {
                // An equal value leaves both Component and the collection untouched.
                if (Equals(Component, value))
                    return;
                Component = value;
                var index = Index;
                // With an index of -1 (no site, or no dot in its name), only Component changes and
                // the collection keeps its old entry.
                if (index >= 0)
                {
                    _expressions[index] = value;
                }
            }
        }
    }
}
