/*
 * Exposes the bar shape settings of a BarSettings object as designer properties. The constructor
 * registers each setting through ComponentProperty with a property selector, a type converter, a
 * default value and localized description and display name. All width-like settings and the neck
 * height share one percentage converter, while overlap gets its own converter.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    class BarDesigner : ItemDesignerBase<BarSettings>
    {
        public BarDesigner(BarSettings bar) : base(bar)
        {
            // The bottom width, top width and width defaults are all 0.55, so a value the user
            // leaves unchanged at 0.55 counts as the default for any of the three.
            ComponentProperty(b => b.BottomWidth,
                new TypeConverterAttribute(typeof(PercentageConverter)),
                new DefaultValueAttribute(0.55),
                new DescriptionAttribute(Resources.BarDesigner_BottomWidth_Description),
                new DisplayNameAttribute(Resources.BarDesigner_BottomWidth_DisplayName));

            // A neck height of 1.0 is the default.
            ComponentProperty(b => b.NeckHeight,
                new TypeConverterAttribute(typeof(PercentageConverter)),
                new DefaultValueAttribute(1.0),
                new DescriptionAttribute(Resources.BarDesigner_NeckHeight_Description),
                new DisplayNameAttribute(Resources.BarDesigner_NeckHeight_DisplayName));

            // Overlap uses its own converter instead of the percentage one, and its default is
            // 0.0.
            ComponentProperty(b => b.Overlap,
                new TypeConverterAttribute(typeof(OverlapConverter)),
                new DefaultValueAttribute(0.0),
                new DescriptionAttribute(Resources.BarDesigner_Overlap_Description),
                new DisplayNameAttribute(Resources.BarDesigner_Overlap_DisplayName));

            ComponentProperty(b => b.TopWidth,
                new TypeConverterAttribute(typeof(PercentageConverter)),
                new DefaultValueAttribute(0.55),
                new DescriptionAttribute(Resources.BarDesigner_TopWidth_Description),
                new DisplayNameAttribute(Resources.BarDesigner_TopWidth_DisplayName));

            // The attribute order differs from the other calls, with the converter last, but each
            // call passes the same set of four attribute kinds.
            ComponentProperty(b => b.Width,
                new DefaultValueAttribute(0.55),
                new DescriptionAttribute(Resources.BarDesigner_Width_Description),
                new DisplayNameAttribute(Resources.BarDesigner_Width_DisplayName),
                new TypeConverterAttribute(typeof(PercentageConverter)));
        }
    }
}
