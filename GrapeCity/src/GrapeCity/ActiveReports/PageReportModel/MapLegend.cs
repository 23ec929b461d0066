using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// An object of this class defines the legends to be shown on the map.
    /// It contains the legend layout, and another object that defined the contents of the legend itself.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    public sealed class MapLegend : MapDockableSubItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapLegend"/> class.
        /// </summary>
        public MapLegend()
        {
            // Layout and the boolean properties are assigned strings, so the defaults are stored
            // as enum or boolean names such as "AutoTable" and "False".
            Layout = LegendLayout.AutoTable.ToString();
            AutoFitTextDisabled = false.ToString();
            MinFontSize = "7pt";
            InterlacedRows = false.ToString();
            InterlacedRowsColor = "LightGray";
            EquallySpacedItems = false.ToString();
            // The threshold is formatted with the invariant culture and parsed as an integer
            // expression, so it stays 25 on any machine culture.
            TextWrapThreshold = ExpressionInfo.Parse(25.ToString(CultureInfo.InvariantCulture), ExpressionResultType.Integer);
            // Each legend gets its own title object, so editing one legend's title never changes
            // another's.
            MapLegendTitle = new MapLegendTitle();
            // Style here comes from the base class. This sets the legend's font size to 8pt and
            // replaces whatever font size the base class gave it.
            Style.FontSize = ExpressionInfo.FromString(Defaults.FontSizeDefaultValue);
        }

        /// <summary>
        /// Gets or sets the name of the <see cref="MapLegend"/>.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> object referring to an
        /// expression that evaluates to a value of the <see cref="LegendLayout"/> enum
        /// that defines how items in the <see cref="MapLegend"/> will be organized.
        /// </summary>
        [ExpressionBaseType(typeof(LegendLayout))]
        [System.ComponentModel.DefaultValue(LegendLayout.AutoTable)]
        public ExpressionInfo Layout { get; set; }

        /// <summary>
        /// Gets or sets the options that define whether the <see cref="MapLegend"/> has a title,
        /// and if it has one, defines how it should be formatted.
        /// </summary>
        public MapLegendTitle MapLegendTitle { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> object referring to an
        /// expression that evaluates to a value of type Boolean that specifies
        /// whether the <see cref="MapLegend"/>'s width should adjust dynamically,
        /// depending on the length of text.
        /// </summary>
        [ExpressionBaseType(typeof(bool))]
        [System.ComponentModel.DefaultValue(false)]
        public ExpressionInfo AutoFitTextDisabled { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> object referring to an
        /// expression that evaluates to a value of type <see cref="Length"/> that defines
        /// the minimum font size in the <see cref="MapLegend"/>.
        /// </summary>
        [ExpressionBaseType(typeof(Length))]
        [System.ComponentModel.DefaultValue("7pt")]
        public ExpressionInfo MinFontSize { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> object referring to an
        /// expression that evaluates to a value of type boolean that defines
        /// whether the <see cref="MapLegend"/> will have interlaced rows or not.
        /// </summary>
        [ExpressionBaseType(typeof(bool))]
        [System.ComponentModel.DefaultValue(false)]
        public ExpressionInfo InterlacedRows { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> object referring to an
        /// expression that evaluates to a value of type <see cref="Color"/> that defines
        /// the color of the interlaced rows (if true).
        /// </summary>
        [ExpressionBaseType(typeof(Color))]
        [System.ComponentModel.DefaultValue("LightGray")]
        public ExpressionInfo InterlacedRowsColor { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> object referring to an
        /// expression that evaluates to a value of type boolean that defines whether
        /// all rows in the <see cref="MapLegend"/> should be equal height (true),
        /// or whether the row heights are set dynamically in response to different
        /// text box heights in the legend's content.
        /// </summary>
        [ExpressionBaseType(typeof(bool))]
        [System.ComponentModel.DefaultValue(false)]
        public ExpressionInfo EquallySpacedItems { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="ExpressionInfo"/> object referring to an
        /// expression that evaluates to a value of type Integer that defines
        /// the width in percentage for the text boxes in the <see cref="MapLegend"/>.
        /// </summary>
        [ExpressionBaseType(typeof(int))]
        [System.ComponentModel.DefaultValue(25)]
        public ExpressionInfo TextWrapThreshold { get; set; }

        /// <summary>
        /// The order is the base item's expressions, then the title's when there is a title, then
        /// the six legend properties below. MinFontSize is set in the constructor but is not in
        /// this list, so it is never returned here.
        /// </summary>
        internal override IEnumerable<ExpressionInfo> GetExpressions()
        {
            var expressions = base.GetExpressions();
            // A null title is allowed, and then the title's expressions are left out.
            if (MapLegendTitle != null)
                expressions = expressions.Concat(MapLegendTitle.GetExpressions());
            // The array is built when this method runs, so later changes to these properties do
            // not show up in a sequence already returned. Null entries are passed through.
            return expressions.Concat(new[]
            {
                TextWrapThreshold,
                EquallySpacedItems,
                InterlacedRowsColor,
                InterlacedRows,
                AutoFitTextDisabled,
                Layout
            });
        }

        /// <summary>
        /// Class with constants that hold the default values of the properties declared in <see cref="MapLegend"/>.
        /// </summary>
        public static class Defaults
        {
            /// <summary>
            /// Internal because LegendLayout is an internal enum, and a public constant cannot
            /// expose an internal type.
            /// </summary>
            internal const LegendLayout Layout = LegendLayout.AutoTable;

            /// <summary>
            /// Specifies whether the <see cref="MapLegend"/>'s width should adjust dynamically dependend on the length of text.
            /// </summary>
            public const bool AutoFitTextDisabled = false;

            /// <summary>
            /// Specifies the minimum font size in the <see cref="MapLegend"/>.
            /// </summary>
            public const string MinFontSize = "7pt";

            /// <summary>
            /// Sets the default value for the <see cref="MapLegend.InterlacedRows"/> property.
            /// </summary>
            public const bool InterlacedRows = false;

            /// <summary>
            /// Sets the default value for the <see cref="MapLegend.InterlacedRowsColor"/> property.
            /// </summary>
            public const string InterlacedRowsColor = "LightGray";

            /// <summary>
            /// Sets the default value for the <see cref="MapLegend.EquallySpacedItems"/> property.
            /// </summary>
            public const bool EquallySpacedItems = false;

            /// <summary>
            /// Sets the default value for the <see cref="MapLegend.TextWrapThreshold"/> property.
            /// </summary>
            public const int TextWrapThreshold = 25;

            /// <summary>
            /// Sets the default value for the <see cref="MapLegend.Width"/> property.
            /// </summary>
            public const double SizeWidth = 20;

            /// <summary>
            /// Sets the default value for the <see cref="MapLegend.Height"/> property.
            /// </summary>
            public const double SizeHeight = 20;

            /// <summary>
            /// Sets the default value for the <see cref="MapLegend.Unit"/> property.
            /// </summary>
            public const MapUnit SizeUnit = MapUnit.Percentage;

            /// <summary>
            /// Sets the default font size.
            /// </summary>
            public const string FontSizeDefaultValue = "8pt";
        }

        /// <summary>
        /// Enum that specifies how items in the <see cref="MapLegend"/> are organized.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
        [SuppressMessage("Microsoft.Naming", "CA1712:DoNotPrefixEnumValuesWithTypeName")]
        internal enum LegendLayout
        {
            /// <summary>
            /// The <see cref="MapLegend"/>'s layout should appear as an automatically calculated table.
            /// </summary>
            AutoTable = 0,

            /// <summary>
            /// The <see cref="MapLegend"/>'s layout should appear as a column.
            /// </summary>
            Column = 1,

            /// <summary>
            /// The <see cref="MapLegend"/>'s layout should appear as a row.
            /// </summary>
            Row = 2,

            /// <summary>
            /// The <see cref="MapLegend"/>'s layout should appear as a wider than high table.
            /// </summary>
            WideTable = 3,

            /// <summary>
            /// The <see cref="MapLegend"/>'s layout should appear as a higher than wide table.
            /// </summary>
            TallTable = 4
        }
    }
}
