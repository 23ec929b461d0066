/*
 * Presents the title of a header or footer option as grouped properties, with its horizontal and
 * vertical alignment and its text style. The constructor registers the option's Title, HAlign and
 * VAlign. It then wraps the option's TextStyle in a style designer and grabs that designer's
 * properties into this one.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using HAlign = GrapeCity.DataVisualization.Options.HAlign;
    using VAlign = GrapeCity.DataVisualization.Options.VAlign;
    /// <summary>
    /// Describes text inside header with align.
    /// </summary>
    internal class TextWithAlignDesigner : ItemDesignerBase<HeaderFooterOption>
    {
        /// <summary>
        /// Initializes TextWithAlignDesigner class.
        /// </summary>
        /// <param name="option">Incoming option from Header or Footer.</param>
        public TextWithAlignDesigner(HeaderFooterOption option) : base(option)
        {
            #region Grabbed properties
            ComponentProperty(m => m.Title, Categories.Appearance);
            // The alignment defaults are Center horizontally and Middle vertically, given as
            // DefaultValue attributes.
            ComponentProperty(m => m.HAlign, Categories.Appearance, new DescriptionAttribute(Ddr.PropertyTextAlignDescription), new DisplayNameAttribute(Ddr.PropertyTextAlign), Attributes.Get<object, DefaultValueAttribute>(HAlign.Center));
            ComponentProperty(m => m.VAlign, Categories.Appearance, new DescriptionAttribute(Ddr.PropertyVerticalAlignDescription), new DisplayNameAttribute(Ddr.PropertyVerticalAlign), Attributes.Get<object, DefaultValueAttribute>(VAlign.Middle));
            #endregion

            // Only the color, font and text decoration of TextStyle are exposed.
            Style = new StyleDesignerEx(option.TextStyle,
                Styles.Color, Styles.Font, Styles.TextDecoration);
            // Grabbing lists the style properties next to Title and alignment, and
            // HeaderFooterDesigner grabs this designer the same way.
            GrabProperties(Style);
        }
        /// <summary>
        /// Style designer ex for the text.
        /// </summary>
        public StyleDesignerEx Style { get; }
    }
}
