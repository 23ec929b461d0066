/*
 * Reads and writes the DVChart report item as XML. On reading, ReadProperties2 passes each child
 * of the DVChart element to ReadChartElement. That method dispatches by local name to helpers for
 * the header, footer, plot area, chart-wide legend, bar options and plots, and each plot then goes
 * through ReadPlotConfig and ReadPlotEncodings. Nested lists are built by ReadNewItemCollection or
 * ReadItemCollection callbacks, and these return false for names they do not handle. On writing,
 * WriteProperties2 emits the DVChart element and calls the Serialize helpers in a fixed order,
 * mostly leaving out values equal to their defaults. The one piece of state kept between calls is
 * the axisModeRead flag, which every plot config read through the same instance shares.
 */
using GrapeCity.ActiveReports.Rdl.Tools;
using System.Globalization;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using GrapeCity.Enterprise.Data.Expressions;
using System.Xml;
using System.Xml.Linq;
using TickMark = GrapeCity.DataVisualization.Options.TickMark;
using HAlign = GrapeCity.DataVisualization.Options.HAlign;
using VAlign = GrapeCity.DataVisualization.Options.VAlign;
using AxisPosition = GrapeCity.DataVisualization.Options.AxisPosition;
using ValueScaleType = GrapeCity.DataVisualization.Options.ValueScaleType;
using AxisType = GrapeCity.DataVisualization.Options.AxisType;
using LegendType = GrapeCity.DataVisualization.Options.LegendType;
using ClippingMode = GrapeCity.DataVisualization.Options.ClippingMode;
using ShowNulls = GrapeCity.DataVisualization.Options.ShowNulls;
using AxisMode = GrapeCity.DataVisualization.Options.AxisMode;
using LineAspect = GrapeCity.DataVisualization.Options.LineAspect;
using DetailLevel = GrapeCity.DataVisualization.Options.DetailLevel;
using LinePosition = GrapeCity.DataVisualization.Options.LinePosition;
using OverlappingLabels = GrapeCity.DataVisualization.Options.OverlappingLabels;
using TextPosition = GrapeCity.DataVisualization.Options.TextPosition;
using Orientation = GrapeCity.DataVisualization.Chart.Orientation;
using Position = GrapeCity.ActiveReports.PageReportModel.Position;
using ChartType = GrapeCity.ActiveReports.PageReportModel.ChartType;
using ChartPalette = GrapeCity.ActiveReports.PageReportModel.ChartPalette;
using GrapeCity.ActiveReports.PageReportModel.DV;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;
using Filter = GrapeCity.ActiveReports.PageReportModel.Filter;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using StartNewPage = GrapeCity.ActiveReports.PageReportModel.StartNewPage;
using Style = GrapeCity.ActiveReports.PageReportModel.Style;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using Chart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;
    /// <summary>
    /// Specializes the shared data region serializer for the DV chart model. Reading and writing
    /// are separate paths that meet only in the element names and in the defaults that each side
    /// assumes for elements left out.
    /// </summary>
    internal sealed class DVChartSerializer : DataRegionSerializer<Chart>
    {
        /// <summary>
        /// Never reset once set, so after any plot config has read an explicit AxisMode element,
        /// later legacy Radial elements handled by this serializer instance are ignored.
        /// </summary>
        private bool axisModeRead;

        /// <summary>
        /// Gives the base serializer the element name DVChart, the same name WriteProperties2
        /// passes to WriteDDStartElement when it writes the chart.
        /// </summary>
        public DVChartSerializer(RdlSerializationContext manager) : base(manager, "DVChart") { }

        protected override void ReadProperties2(RdlXmlReader reader, Chart chart)
        {
            // An empty DVChart element carries no properties, so the model keeps its defaults.
            if (reader.IsEmptyElement) return;
            // ReadChartElement is the handler for every child element. ReadReportItemName from the
            // base serializer is supplied as the second handler, where the other readers in this
            // class pass null.
            this.ReadItemProperties(reader, chart, ReadChartElement, ReportElementSerializer<Chart>.ReadReportItemName);
        }

        /// <summary>
        /// Returns true when the element was consumed and false to leave it to the caller. Several
        /// cases cast surr to DVChartSerializer to reach private readers. Those casts throw
        /// InvalidCastException if any other serializer type is passed as the surrogate.
        /// </summary>
        private bool ReadChartElement(Chart chart, RdlXmlReader reader, ReportElementSerializer<Chart> surr)
        {
            // Data region elements shared with other regions are tried first. The cases below only
            // see chart-specific names.
            if (DataRegionSerializer<Chart>.TryReadDataRegionElement(chart, reader, surr)) return true;
            var elementName = reader.LocalName;
            switch (elementName)
            {
                case "DisplayTypeSelector":
                    // ReadBool converts the element text directly. WriteProperties2 writes this
                    // element for every chart, so saved charts always carry an explicit value.
                    chart.DisplayTypeSelector = reader.ReadBool();
                    break;
                case "LayerName":
                    chart.LayerName = reader.ReadString();
                    break;
                case "DataSetName":
                    chart.DataSetName = reader.ReadString();
                    break;
                case "Filters":
                    // Filters are appended to any already present rather than replacing them.
                    chart.Filters.AddRange(surr.ReadSurrogateNamed<IList<Filter>>("Filters", reader));
                    break;
                case "KeepTogether":
                    chart.KeepTogether = ReaderExtensions.Read(reader, chart.KeepTogether);
                    break;
                case "LinkToChild":
                    chart.LinkToChild = reader.ReadString();
                    break;
                case "NoRows":
                    // Parsed as an expression. WriteProperties2 writes it back only when it is not
                    // the empty expression, so an empty NoRows reads back as whatever the model
                    // starts with.
                    chart.NoRows = ExpressionInfo.Parse(reader.ReadString());
                    break;
                case "PageBreakAtEnd":
                    chart.PageBreakAtEnd = ReaderExtensions.Read(reader, chart.PageBreakAtEnd);
                    break;
                case "PageBreakAtStart":
                    chart.PageBreakAtStart = ReaderExtensions.Read(reader, chart.PageBreakAtStart);
                    break;
                case "NewPage":
                    // WriteProperties2 writes NewPage through the designer-namespace helper. It is
                    // matched here by LocalName, which excludes any prefix, so the namespace does
                    // not affect which case handles it.
                    chart.NewPage = ReaderExtensions.ReadEnum<StartNewPage>(reader, chart.NewPage, false);
                    break;
                case "Palette":
                    // Palette is always written by WriteProperties2, so a saved chart always
                    // states its palette even at the enum default.
                    chart.Palette = ReaderExtensions.ReadEnum<ChartPalette>(reader, chart.Palette, false);
                    break;
                case "CustomPalette":
                    // Assignment replaces any earlier palette. Filters, Plots and the other list
                    // elements are appended instead.
                    chart.CustomPalette = ReadExpressionCollection(reader, "CustomPalette");
                    break;
                case "Header":
                    // The nested handler sees each child of Header by its local name. Footer below
                    // uses the same cases, and WriteHeaderFooter writes both with one layout, so a
                    // change to one side normally needs the same change on the other.
                    ReadElementWithHandler(reader, reader.LocalName, () => {
                        switch (reader.LocalName)
                        {
                            case "Title":
                                chart.Header.Title = ExpressionInfo.Parse(reader.ReadString());
                                break;
                            case "Style":
                                // A Style directly under Header sets the box style, while a Style
                                // nested inside Text sets only TextStyle. WriteHeaderFooter writes
                                // the two in those same places.
                                chart.Header.Style = surr.ReadSurrogateNamed<Style>("Style", reader);
                                break;
                            case "Text":
                            {
                                // Only a Style child inside Text changes the model. Any other
                                // child of Text leaves the header untouched.
                                ReadElementWithHandler(reader, reader.LocalName, () =>
                                    {
                                        if (reader.LocalName == "Style")
                                        {
                                            chart.Header.TextStyle = surr.ReadSurrogateNamed<Style>("Style", reader);
                                        }
                                    }
                                );
                                break;
                            }
                            case "Height":
                                // A NaN height clears Height, while unparsable text keeps the
                                // current value.
                                if (TryReadNullableDouble(reader, out double? height))
                                {
                                    chart.Header.Height = height;
                                }
                                break;
                            case "HAlign":
                                // Read against the current value as the fallback.
                                // WriteHeaderFooter leaves HAlign out when it is the enum default,
                                // so a missing element keeps the model's starting alignment.
                                chart.Header.HAlign = ReaderExtensions.ReadEnum<HAlign>(reader, chart.Header.HAlign, false);
                                break;
                            case "VAlign":
                                chart.Header.VAlign = ReaderExtensions.ReadEnum<VAlign>(reader, chart.Header.VAlign, false);
                                break;
                        }
                    });
                    break;
                case "Footer":
                    // Same structure as Header, but the values are stored on chart.Footer.
                    ReadElementWithHandler(reader, reader.LocalName, () => {
                        switch (reader.LocalName)
                        {
                            case "Title":
                                chart.Footer.Title = ExpressionInfo.Parse(reader.ReadString());
                                break;
                            case "Style":
                                chart.Footer.Style = surr.ReadSurrogateNamed<Style>("Style", reader);
                                break;
                            case "Text":
                                {
                                    ReadElementWithHandler(reader, reader.LocalName, () =>
                                        {
                                            if (reader.LocalName == "Style")
                                            {
                                                chart.Footer.TextStyle = surr.ReadSurrogateNamed<Style>("Style", reader);
                                            }
                                        }
                                    );
                                    break;
                                }
                            case "Height":
                                // Uses the same rule as the header height. The text "NaN" clears
                                // Footer.Height, and text that does not parse leaves it as it was.
                                if (TryReadNullableDouble(reader, out double? height))
                                {
                                    chart.Footer.Height = height;
                                }
                                break;
                            case "HAlign":
                                chart.Footer.HAlign = ReaderExtensions.ReadEnum<HAlign>(reader, chart.Footer.HAlign, false);
                                break;
                            case "VAlign":
                                chart.Footer.VAlign = ReaderExtensions.ReadEnum<VAlign>(reader, chart.Footer.VAlign, false);
                                break;
                        }
                    });
                    break;
                case "PlotArea":
                    // ReadPlotArea builds a fresh PlotArea, so this assignment replaces any
                    // earlier plot area. The percentage check below therefore sees only the axes
                    // read from this element.
                    chart.PlotArea = ((DVChartSerializer)surr).ReadPlotArea(reader, chart);
                    // After the plot area is read, every Y axis with a percentage scale and no
                    // format string gets the format "f". Axes with a format already set, or with
                    // another scale or type, are left unchanged.
                    foreach (var axis in from candidate in chart.PlotArea.Axes
                    where candidate.Type == AxisType.Y && candidate.Scale == ValueScaleType.Percentage && candidate.Format.IsEmptyString
                    select candidate)
                    {
                        // Example: a Y axis read with Scale Percentage and no Format leaves here
                        // with Format "f". Because that format is no longer empty, SerializeAxis
                        // writes it back as a Format element on the next save.
                        axis.Format = (ExpressionInfo)"f";
                    }

                break;
                case "Legend":
                    // ReadGlobalLegend starts from a new GlobalLegendOption, so any earlier chart
                    // legend is replaced and elements absent from the markup keep that new
                    // object's values.
                    chart.Legend = ((DVChartSerializer)surr).ReadGlobalLegend(reader);
                    break;
                case "Bar":
                    // The chart-level Bar starts from a default BarOption, so elements absent from
                    // the markup keep that type's defaults rather than null.
                    chart.Bar = ((DVChartSerializer)surr).GetBar(reader, new BarOption());
                    break;
                case "Plots":
                    // Plots are appended. The callback returns false for unknown children so the
                    // shared reader can handle them.
                    chart.Plots.AddRange(this.ReadNewItemCollection<Plot>(reader, new Collection<Plot>(), "Plot", (plot, plotReader, plotSerializer) =>
                        {
                            switch (plotReader.LocalName)
                            {
                                case "Type":
                                    // The plot Type is always written by Serialize(Plot), so a
                                    // saved plot carries its chart type even when that is the enum
                                    // default.
                                    plot.Type = ReaderExtensions.ReadEnum<ChartType>(plotReader, plot.Type, false);
                                    break;
                                case "Name":
                                    // Name is also always written, and axes refer to plots through
                                    // the names listed in their Plots element.
                                    plot.Name = plotReader.ReadString();
                                    break;
                                case "PlotChartType":
                                    plot.PlotChartType = ReaderExtensions.ReadEnum<PlotChartType>(plotReader, plot.PlotChartType, false);
                                    break;
                                case "PlotChartSubtype":
                                    plot.PlotChartSubtype = ReaderExtensions.ReadEnum<PlotChartSubtype>(plotReader, plot.PlotChartSubtype, false);
                                    break;
                                case "Config":
                                    // Each Config element produces a new PlotConfig that replaces
                                    // the plot's previous one. All its children are read inside
                                    // ReadPlotConfig.
                                    plot.Config = ((DVChartSerializer)surr).ReadPlotConfig(plotReader);
                                    break;
                                case "Encodings":
                                    // Encodings are read into a new PlotEncodings object, so a
                                    // second Encodings element in the same plot would replace the
                                    // first.
                                    plot.Encodings = ((DVChartSerializer)surr).ReadPlotEncodings(plotReader);
                                    break;
                                default:
                                    // Unknown plot children are reported as unhandled instead of
                                    // being skipped here.
                                    return false;
                            }

                            return true;
                        }, null, false));
                    break;
                case "AccessibleDescription":
                    // Read through the base helper as an expression. WriteProperties2 writes it
                    // back only when IsNotNullOrEmptyExpression holds, so an empty description
                    // reads back as absent.
                    chart.AccessibleDescription = ReportElementSerializer<Chart>.ReadExpression(reader);
                    break;
                default:
                    return false;
            }

            // Every named case falls through to here, and only the default case returns false.
            return true;
        }

        /// <summary>
        /// Collects every text node below the element, at any depth, until its own end tag. Child
        /// element names are not checked, so each Plot child's text becomes one entry.
        /// </summary>
        private static string[] ReadStringArray(RdlXmlReader reader, string elementName)
        {
            // Used for an axis's Plots element. The returned names are appended by the caller, not
            // assigned.
            var values = new List<string>();
            // An empty element has no end tag in the reader. Without this check the loop would
            // read on into the sibling elements.
            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    // Stops at the first end tag named elementName. For Plots the children are
                    // Plot elements, so the first matching end tag is the wrapper's own.
                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == elementName) break;
                    // Only Text nodes are collected, and whitespace nodes are not. A Plot element
                    // with no text therefore adds no entry at all, not an empty string.
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        values.Add(reader.Value);
                    }
                }
            }

            // Example: Plots containing Plot elements with the texts A and B gives an array of A
            // then B. An empty Plots element gives an empty array.
            return values.ToArray();
        }
        
        /// <summary>
        /// Works like ReadStringArray, but each text node is parsed as an expression. CustomPalette
        /// is written with Color children, and their texts come back here in document order.
        /// </summary>
        private static ExpressionInfoCollection ReadExpressionCollection(RdlXmlReader reader, string elementName)
        {
            var values = new ExpressionInfoCollection();
            // Same empty-element guard as ReadStringArray, for the same reason.
            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == elementName) break;
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        // Each text is parsed as an expression. Example: two Color children give a
                        // collection of two expressions in document order.
                        values.Add(ExpressionInfo.Parse(reader.Value));
                    }
                }
            }

            // Assigned to CustomPalette by the caller, so the palette holds exactly what this
            // element listed.
            return values;
        }
        
        /// <summary>
        /// Reads the FieldItem children of a Value element into an ordered collection. An empty
        /// element yields an empty collection.
        /// </summary>
        private static Collection<FieldItem> ReadFieldItems(RdlXmlReader reader, string elementName)
        {
            // The collection is new for each call, so the caller's assignment replaces any earlier
            // items.
            var items = new Collection<FieldItem>();
            if (!reader.IsEmptyElement)
            {
                // Holds the caption of the most recent child element until that child's text
                // arrives.
                var fieldName = string.Empty;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == elementName) break;
                    // A child with no text yields no FieldItem, and its caption is replaced by the
                    // next element's attribute.
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // The fieldName attribute of each child element is held until the next
                        // text node, which becomes one FieldItem paired with that caption.
                        fieldName = reader.GetAttribute("fieldName") ?? string.Empty;
                    }
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        // Example: a FieldItem with the attribute fieldName Sales and the text of
                        // a sum expression becomes one FieldItem with that expression and the
                        // caption Sales. Without the attribute the caption is empty.
                        var value = new FieldItem(ExpressionInfo.Parse(reader.Value), fieldName);
                        items.Add(value);
                        // Reset after each item so a later child without the attribute does not
                        // inherit the previous caption.
                        fieldName = string.Empty;
                    }
                }
            }

            // Written back as FieldItem children by SerializeAggregateEncoding and
            // SerializeTextEncoding, both of which write the fieldName attribute.
            return items;
        }

        /// <summary>
        /// Reads Subfield entries into a dictionary keyed by Name. An empty Subfields element
        /// yields an empty dictionary.
        /// </summary>
        private Dictionary<string, FieldItem> ReadSubfields(RdlXmlReader reader)
        {
            // Keys are the Subfield names, so lookups by name replace any ordering. The items do
            // not keep their document order as a list would.
            var items = new Dictionary<string, FieldItem>();
            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == "Subfields") break;
                    if (reader.LocalName == "Subfield")
                    {
                        // Declared inside the loop block, so each Subfield starts with all three
                        // values null and no values leak from the previous entry.
                        string name = null, value = null, valueName = null;
                        // The callback fills the three locals from the Name and Value children.
                        // Any other child returns false.
                        ReadChildElements(reader, "Subfield", () =>
                            {
                                switch (reader.LocalName)
                                {
                                    case "Name":
                                        name = reader.ReadString();
                                        break;
                                    case "Value":
                                        // A missing fieldName attribute becomes an empty caption,
                                        // not null.
                                        valueName = reader.GetAttribute("fieldName") ?? string.Empty;
                                        // ReadString moves the reader off the Value start tag. The
                                        // attribute has to be read before it, while the reader
                                        // still sits on that tag.
                                        value = reader.ReadString();
                                        break;
                                    default:
                                        return false;
                                }
                                return true;
                            }
                        );
                        // Entries lacking a Name or a Value are dropped. Two entries with the same
                        // Name make Dictionary.Add throw.
                        if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value))
                        {
                            // The value text is cast to ExpressionInfo rather than parsed with
                            // ExpressionInfo.Parse as in ReadFieldItems. Example: a Subfield named
                            // x with Value text for field X adds key x with that expression and
                            // caption X.
                            items.Add(name, new FieldItem((ExpressionInfo)value, valueName));
                        }
                    }
                }
            }

            // Assigned to ComplexField.Items by ReadEncodingField. SerializeAggregateEncoding
            // writes the pairs back as Subfield elements with Name first.
            return items;
        }

        private GlobalLegendOption ReadGlobalLegend(RdlXmlReader reader)
        {
            // Passes null as the second handler, unlike ReadProperties2, which passes
            // ReadReportItemName. All children go through ReadGlobalLegendChild.
            return this.ReadItemProperties(reader, new GlobalLegendOption(), ReadGlobalLegendChild, null);
        }

        /// <summary>
        /// The caller supplies the starting BarOption, which decides what a missing element leaves
        /// behind. ReadChartElement passes a default BarOption, and ReadPlotConfig passes one with
        /// every width null.
        /// </summary>
        private BarOption GetBar(RdlXmlReader reader, BarOption opt)
        {
	        return this.ReadItemProperties(reader, opt, (t, rdr, s) =>
	        {
		        // Values above 1 are taken as percentages and turned into fractions rounded to two
		        // places, for example 75 becomes 0.75 and 12.345 becomes 0.12. Values of 1 or
		        // less, such as 1 or 0.5, are kept as they are.
		        Func<double, double> conversion = value => value > 1 ? Math.Round(value / 100, 2) : value;

		        switch (rdr.LocalName)
		        {
			        // Each case returns true even when parsing fails. The element then counts as
			        // handled and the property keeps its starting value.
			        case "BottomWidth":
				        if (TryReadDouble(reader, out var bottomW))
				        {
					        t.BottomWidth = conversion(bottomW);
				        }
				        return true;
			        case "TopWidth":
				        if (TryReadDouble(reader, out var topW))
				        {
					        // Example: a TopWidth of 40 is stored as 0.4, and a TopWidth of 0.4 is
					        // stored as 0.4 as well.
					        t.TopWidth = conversion(topW);
				        }
				        return true;
			        case "Width":
				        if (TryReadDouble(reader, out var width))
				        {
					        // Width uses the same conversion. A width of 100 becomes 1 and a width
					        // of 1 stays 1, so both spellings give the same stored value.
					        t.Width = conversion(width);
				        }
				        return true;
			        case "NeckHeight":
				        if (TryReadDouble(reader, out var neckHeight))
				        {
					        t.NeckHeight = conversion(neckHeight);
				        }
				        return true;
			        case "Overlap":
				        if (TryReadDouble(reader, out var overlap))
				        {
					        // Overlap uses the same conversion. An overlap of 50 is stored as 0.5,
					        // and SerializeBarOption later writes 0.5.
					        t.Overlap = conversion(overlap);
				        }
				        return true;
			        default:
				        // Unknown Bar children are left for ReadItemProperties to deal with.
				        return false;
		        }
	        }, null);
        }

        private PlotConfig ReadPlotConfig(RdlXmlReader reader)
        {
            // Reads one Config element into a new PlotConfig. It handles the elements that
            // Serialize(Plot) writes inside Config, plus the legacy Radial element.
            return this.ReadItemProperties(reader, new PlotConfig(), (t, rdr, s) =>
            {
                switch (rdr.LocalName)
                {
                    case "Action":
                        // Read with ReadSurrogate on the config reader. Serialize(Plot) writes
                        // Action through WriteNonEmpty, so a config without an action has no
                        // Action element.
                        t.Action = s.ReadSurrogate<Action>(rdr);
                        break;
                    case "Bar":
                        // Every width starts as null here, so a plot-level Bar only carries the
                        // values present in the markup. When written back, the null fields produce
                        // no elements.
                        t.Bar = ((DVChartSerializer)s).GetBar(reader, new BarOption{TopWidth = null, BottomWidth = null, NeckHeight = null, Overlap = null, Width = null});
                        break;
                    case "BarLines":
                        t.BarLines = ReaderExtensions.Read(rdr, t.BarLines);
                        break;
                    case "BarLineStyle":
                        // The style sits one level down inside BarLineStyle, matching the wrapper
                        // that Serialize(Plot) always writes around it.
                        ReadElementWithHandler(rdr, "BarLineStyle", () =>
                            {
                                if (rdr.LocalName == "Style")
                                {
                                    t.BarLineStyle = s.ReadSurrogateNamed<Style>("Style", rdr);
                                }
                            }
                        );
                        break;
                    case "ClippingMode":
                        // Serialize(Plot) writes ClippingMode only when it is not the enum
                        // default, so a missing element keeps the new config's value.
                        t.ClippingMode = ReaderExtensions.ReadEnum<ClippingMode>(rdr, t.ClippingMode, false);
                        break;
                    case "Offset":
                        // Unparsable numbers keep the current value throughout this reader.
                        if (TryReadDouble(rdr, out double offset)) t.Offset = offset;
                        break;
                    case "ShowNulls":
                        // Serialize(Plot) compares ShowNulls with Gaps, so a missing element is
                        // expected to leave the config at Gaps.
                        t.ShowNulls = ReaderExtensions.ReadEnum<ShowNulls>(rdr, t.ShowNulls, false);
                        break;
                    case "Radial":
                        // Legacy boolean form: true maps to Radial and false to Cartesian. An
                        // AxisMode element read earlier wins over it, but an AxisMode element read
                        // later overwrites whatever this set.
                        if (!axisModeRead) t.AxisMode = ReaderExtensions.Read(rdr, false) ? AxisMode.Radial : AxisMode.Cartesian;
                        break;
                    case "AxisMode":
                        t.AxisMode = ReaderExtensions.ReadEnum<AxisMode>(rdr, t.AxisMode, false);
                        // Recorded so that a Radial element appearing after AxisMode cannot
                        // overwrite the explicit mode.
                        axisModeRead = true;
                        break;
                    case "StartAngle":
                        // StartAngle and Sweep are int properties. Serialize(Plot) writes them
                        // with XmlConvert, and TryReadInt reads them back under the invariant
                        // culture.
                        if (TryReadInt(rdr, out int startAngle)) t.StartAngle = startAngle;
                        break;
                    case "Sweep":
                        if (TryReadInt(rdr, out int sweep)) t.Sweep = sweep;
                        break;
                    case "InnerRadius":
                        // InnerRadius is written back only when it is above 0.
                        if (TryReadDouble(rdr, out double radius)) t.InnerRadius = radius;
                        break;
                    case "SwapAxes":
                        // SwapAxes is written only when true, so a missing element keeps the
                        // starting value.
                        t.SwapAxes = ReaderExtensions.Read(rdr, t.SwapAxes);
                        break;
                    case "Symbols":
                        // Style, Visible and Shape are nested under Symbols, the same layout
                        // SerializeSymbol writes. Other children of Symbols change nothing.
                        ReadElementWithHandler(rdr, "Symbols", () =>
                            {
                                switch (rdr.LocalName)
                                {
                                    case "Style":
                                        t.SymbolStyle = s.ReadSurrogateNamed<Style>("Style", rdr);
                                        break;
                                    case "Visible":
                                        t.Symbols = ReaderExtensions.Read(rdr, t.Symbols);
                                        break;
                                    case "Shape":
                                        // The enum type is inferred from SymbolShape.
                                        // SerializeSymbol leaves out the enum default.
                                        t.SymbolShape = ReaderExtensions.ReadEnum(rdr, t.SymbolShape, false);
                                        break;
                                }
                            }
                        );
                        break;
                    case "LineAspect":
                        // LineAspect is written back only when it is not the enum default.
                        t.LineAspect = ReaderExtensions.ReadEnum<LineAspect>(rdr, t.LineAspect, false);
                        break;
                    case "Style":
                        t.Style = s.ReadSurrogateNamed<Style>("Style", rdr);
                        break;
                    case "Text":
                        // ReadTextConfig returns a new TextConfig, which replaces the config's
                        // existing text settings.
                        t.Text = ReadTextConfig(rdr);
                        break;
                    case "Tooltip":
                        // ReadTooltip returns a new TooltipConfig that carries only a Template.
                        t.Tooltip = this.ReadTooltip(rdr);
                        break;
                    case "Opacity":
                        // Opacity is taken as parsed, with no range check, so a value outside 0 to
                        // 1 is stored unchanged.
                        if (TryReadDouble(rdr, out double opacity)) t.Opacity = opacity;
                        break;
                    case "SymbolOpacity":
                        if (TryReadDouble(rdr, out double symbolOpacity)) t.SymbolOpacity = symbolOpacity;
                        break;
                    case "SymbolSize":
                        // SymbolSize is a whole number, and Serialize(Plot) writes it only when it
                        // is not 10.
                        if (TryReadInt(rdr, out int symbolSize)) t.SymbolSize = symbolSize;
                        break;
                    case "UnpivotData":
                        // Serialize(Plot) writes UnpivotData only when true, as the last child of
                        // Config.
                        t.UnpivotData = rdr.ReadBool();
                        break;
                    case "Rules":
                        // Rules, overlays, pointers and custom labels are appended to the existing
                        // collections.
                        t.Rules.AddRange(this.ReadNewItemCollection<Rule>(reader, new Collection<Rule>(), "Rule", (rule, ruleReader, ruleSerializer) =>
                            {
                                switch (ruleReader.LocalName)
                                {
                                    case "Condition":
                                        // The condition text is cast to an expression.
                                        // Serilaize(Rule) leaves Condition out when its text is
                                        // empty.
                                        rule.Condition = (ExpressionInfo)ruleReader.ReadString();
                                        break;
                                    case "Name":
                                        rule.Name = ruleReader.ReadString();
                                        break;
                                    case "RuleProperties":
                                        // Rule properties are appended to the rule's own list, so
                                        // several RuleProperties elements within one rule
                                        // accumulate.
                                        rule.RuleProperties.AddRange(this.ReadNewItemCollection<RuleProperty>(ruleReader, new Collection<RuleProperty>(), "RuleProperty", (property, propertyReader, propertySerializer) =>
                                        {
                                            switch (propertyReader.LocalName)
                                            {
                                                case "TargetProperty":
                                                    property.TargetProperty = ReaderExtensions.ReadEnum<TargetProperty>(ruleReader, property.TargetProperty, false);
                                                    break;
                                                case "Value":
                                                    // Cast to an expression. Serialize(RuleProperty)
                                                    // writes Value only when it is non-empty.
                                                    property.Value = (ExpressionInfo)ruleReader.ReadString();
                                                    break;
                                                default:
                                                    return false;
                                            }

                                            return true;
                                        }, null, false));
                                        break;
                                    default:
                                        return false;
                                }

                                return true;
                            }, null, false)
                        );
                        break;
                    case "Overlays":
                        // Each Overlay child becomes a new Overlay appended to the config.
                        // Serilaize(Overlay) always writes Type and compares the other fields with
                        // the configured defaults.
                        t.Overlays.AddRange(this.ReadNewItemCollection<Overlay>(reader, new Collection<Overlay>(), "Overlay", (overlay, overlayReader, overlaySerializer) =>
                            {
                                switch (overlayReader.LocalName)
                                {
                                    case "Name":
                                        overlay.Name = overlayReader.ReadString();
                                        break;
                                    case "Type":
                                        overlay.Type = ReaderExtensions.ReadEnum<OverlayType>(overlayReader, overlay.Type, false);
                                        break;
                                    case "Field":
                                        overlay.Field = overlayReader.ReadString();
                                        break;
                                    case "Value":
                                        var value = overlayReader.ReadString();
                                        // Text that parses as a number is stored as a double, and
                                        // anything else is kept as a string.
                                        if (double.TryParse(value, out var val))
                                        {
                                            overlay.Value = val;
                                        }
                                        else
                                        {
                                            overlay.Value = value;
                                        }
                                        break;
                                    case "LegendText":
                                        // The LegendText element fills the LegendLabel property,
                                        // and Serilaize(Overlay) writes LegendLabel back under the
                                        // name LegendText.
                                        overlay.LegendLabel = overlayReader.ReadString();
                                        break;
                                    case "Display":
                                        overlay.Display = ReaderExtensions.ReadEnum<DisplayType>(overlayReader, overlay.Display, false);
                                        break;
                                    case "Style":
                                        // Read through this serializer rather than the callback's
                                        // overlaySerializer argument.
                                        overlay.Style = this.ReadSurrogateNamed<Style>("Style", overlayReader);
                                        break;
                                    case "Axis":
                                        // Axis, DetailLevel and AggregateType are each written
                                        // only when they differ from their configured defaults.
                                        overlay.Axis = ReaderExtensions.ReadEnum<AxisType>(overlayReader, overlay.Axis, false);
                                        break;
                                    case "DetailLevel":
                                        overlay.DetailLevel = ReaderExtensions.ReadEnum<DetailLevel>(overlayReader, overlay.DetailLevel, false);
                                        break;
                                    case "AggregateType":
                                        overlay.AggregateType = ReaderExtensions.ReadEnum<ReferenceLineAggregateType>(overlayReader, overlay.AggregateType, false);
                                        break;
                                    case "Start":
                                        if (TryReadDouble(rdr, out var start)) overlay.Start = start;
                                        break;
                                    case "End":
                                        if (TryReadDouble(rdr, out var end)) overlay.End = end;
                                        break;
                                    case "Order":
                                        if (TryReadInt(rdr, out var order)) overlay.Order = order;
                                        break;
                                    case "Period":
                                        if (TryReadInt(rdr, out var period)) overlay.Period = period;
                                        break;
                                    case "ForwardForecastPeriod":
                                        // Serilaize(Overlay) writes the forecast periods only when
                                        // they differ from the configured forecast default.
                                        if (TryReadInt(rdr, out var forwardForecastPeriod)) overlay.ForwardForecastPeriod = forwardForecastPeriod;
                                        break;
                                    case "BackwardForecastPeriod":
                                        if (TryReadInt(rdr, out var backwardForecastPeriod)) overlay.BackwardForecastPeriod = backwardForecastPeriod;
                                        break;
                                    case "Intercept":
                                        // Intercept is nullable in the model. Serilaize(Overlay)
                                        // writes any value it holds, including 0.
                                        if (TryReadDouble(rdr, out var intercept)) overlay.Intercept = intercept;
                                        break;
                                    default:
                                        return false;
                                }

                                return true;
                            }, null, false)
                        );
                        break;
                    case "Pointers":
                        // Each Pointer child becomes a new Pointer. End is cast to an expression,
                        // and the needle widths are cast from text to Length.
                        t.Pointers.AddRange(this.ReadNewItemCollection<Pointer>(reader, new Collection<Pointer>(), "Pointer", (pointer, pointerReader, pointerSerializer) =>
                            {
                                switch (pointerReader.LocalName)
                                {
                                    case "End":
                                        pointer.End = (ExpressionInfo)pointerReader.ReadString();
                                        break;
                                    case "Style":
                                        pointer.Style = this.ReadSurrogateNamed<Style>("Style", pointerReader);
                                        break;
                                    case "NeedlePinWidth":
                                        // The Length cast parses text such as a measurement
                                        // string. Serialize(Pointer) writes the width back with
                                        // ToString only when it is not zero.
                                        pointer.NeedlePinWidth = (Length)pointerReader.ReadString();
                                        break;
                                    case "NeedleWidth":
                                        pointer.NeedleWidth = (Length)pointerReader.ReadString();
                                        break;
                                    default:
                                        return false;
                                }

                                return true;
                            }, null, false)
                        );
                        break;
                    case "CustomLabels":
                        // Custom labels take their offsets as Length values and their text as an
                        // expression.
                        t.CustomLabels.AddRange(this.ReadNewItemCollection<CustomLabel>(reader, new Collection<CustomLabel>(), "CustomLabel", (label, labelReader, labelSerializer) =>
                            {
                                switch (labelReader.LocalName)
                                {
                                    case "OffsetX":
                                        // Serialize(CustomLabel) writes OffsetX only when it is
                                        // defined and not zero.
                                        label.OffsetX = (Length)labelReader.ReadString();
                                        break;
                                    case "OffsetY":
                                        label.OffsetY = (Length)labelReader.ReadString();
                                        break;
                                    case "Text":
                                        label.Text = (ExpressionInfo)labelReader.ReadString();
                                        break;
                                    case "Style":
                                        label.Style = this.ReadSurrogateNamed<Style>("Style", labelReader);
                                        break;
                                    default:
                                        return false;
                                }

                                return true;
                            }, null, false)
                        );
                        break;
                    default:
                        return false;
                }

                return true;
            }, null);
        }
        
        private TextConfig ReadTextConfig(RdlXmlReader reader)
        {
            // Reads a plot config's Text element into a new TextConfig, using the layout
            // SerializeText writes: ConnectingLine holds the line style and its position.
            return this.ReadItemProperties(reader, new TextConfig(), (text, rdr, s) =>
            {
                switch (rdr.LocalName)
                {
                    case "ConnectingLine":
                        ReadElementWithHandler(rdr, "ConnectingLine", () => {
                            switch (rdr.LocalName)
                            {
                                case "Style":
                                    // The Style under ConnectingLine is stored as the
                                    // ConnectingLine property itself, which is a Style.
                                    text.ConnectingLine = s.ReadSurrogateNamed<Style>("Style", rdr);
                                    break;
                                case "LinePosition":
                                    text.LinePosition = ReaderExtensions.ReadEnum<LinePosition>(rdr, text.LinePosition, false);
                                    break;
                            }
                        }
                    );
                        break;
                    case "Offset":
                        // SerializeText writes this Offset whenever it is not zero, negative
                        // values included, unlike the plot config Offset.
                        if (TryReadDouble(rdr, out double offset)) text.Offset = offset;
                        break;
                    case "OverlappingLabels":
                        text.OverlappingLabels = ReaderExtensions.ReadEnum(rdr, text.OverlappingLabels, false);
                        break;
                    case "TextPosition":
                        text.TextPosition = ReaderExtensions.ReadEnum(rdr, text.TextPosition, false);
                        break;
                    case "Template":
                        // Template is plain text, not an expression. SerializeText writes it only
                        // when it is non-empty.
                        text.Template = rdr.ReadString();
                        break;
                    case "Style":
                        text.Style = s.ReadSurrogateNamed<Style>("Style", rdr);
                        break;
                    default:
                        return false;
                }

                return true;
            }, null);
        }

        private TooltipConfig ReadTooltip(RdlXmlReader reader)
        {
            // Only Template is handled, and any other child of Tooltip returns false.
            return this.ReadItemProperties(reader, new TooltipConfig(), (tooltip, rdr, s) =>
            {
                switch (rdr.LocalName)
                {
                    case "Template":
                        tooltip.Template = rdr.ReadString();
                        break;
                    default:
                        return false;
                }

                return true;
            }, null);
        }

        /// <summary>
        /// Chooses the concrete field class from the fieldType attribute before reading children,
        /// because simple and complex fields hold different item shapes.
        /// </summary>
        private EncodingField ReadEncodingField(RdlXmlReader reader)
        {
            EncodingField field;
            // The attribute is compared in lower case, so "Simple" as written by
            // SerializeAggregateEncoding reads back as a simple field.
            switch ((reader.GetAttribute("fieldType") ?? String.Empty).ToLower())
            {
                case "simple":
                    field = new SimpleField();
                    break;
                case "complex":
                    field = new ComplexField();
                    break;
                // Returns null for a missing or unknown fieldType. The value encoding then ends up
                // with a null Field.
                default:
                    return null;
            }

            // The field chosen above is both the object passed to ReadItemProperties and the one
            // the lambda captures, so item and field refer to the same object.
            return this.ReadItemProperties(reader, field,
                (item, fieldReader, s) =>
                {
                    // Value children only fill a simple field and Subfields children only a
                    // complex one. A mismatched child is consumed but discarded.
                    var simple = field as SimpleField;
                    switch (fieldReader.LocalName)
                    {
                        case "Value":
                            if (simple != null)
                            {
                                // ReadFieldItems is given the name Value, so it stops at this
                                // Value element's own end tag.
                                simple.Items = ReadFieldItems(fieldReader, "Value");
                            }
                            break;
                        case "Subfields":
                            if (field is ComplexField complex)
                            {
                                // Replaces the complex field's items with the dictionary read from
                                // Subfields.
                                complex.Items = ReadSubfields(fieldReader);
                            }
                            break;
                        default:
                            return false;
                    }

                    return true;
                }, null);
        }
        
        /// <summary>
        /// Category, Detail, Size, Color and Shape encodings always use a simple field. Only value
        /// encodings can hold a complex one.
        /// </summary>
        private SimpleField ReadSimpleField(RdlXmlReader reader)
        {
            // Builds a new SimpleField. Its Items come from the Value child, and if there is no
            // Value child Items keeps the SimpleField default.
            return this.ReadItemProperties(reader, new SimpleField(), (field, rdr, s) =>
            {
                switch (rdr.LocalName)
                {
                    case "Value":
                        field.Items = ReadFieldItems(rdr, "Value");
                        break;
                    default:
                        return false;
                }

                return true;
            }, null);
        }
        
        private SimpleField ReadTextField(RdlXmlReader reader)
        {
            // Reads the Field of a text encoding the same way as ReadSimpleField.
            // SerializeTextEncoding writes captions as fieldName attributes, so these come back
            // with their captions.
            return this.ReadItemProperties(reader, new SimpleField(), (field, rdr, s) =>
            {
                switch (rdr.LocalName)
                {
                    case "Value":
                        field.Items = ReadFieldItems(rdr, "Value");
                        break;
                    default:
                        return false;
                }

                return true;
            }, null);
        }

        private PlotEncodings ReadPlotEncodings(RdlXmlReader reader)
        {
            // Reads Encodings into a new PlotEncodings. Values, Details and Texts are lists and
            // are appended to, while Category, Size, Color and Shape are single encodings and are
            // assigned.
            return this.ReadItemProperties(reader, new PlotEncodings(), (encodings, rdr, s) =>
            {
                switch (rdr.LocalName)
                {
                    case "Values":
                        // Each Value child becomes a ValueAggregateEncoding. Its Field comes from
                        // ReadEncodingField and may be null when the fieldType attribute is
                        // missing.
                        encodings.Values.AddRange(this.ReadNewItemCollection<ValueAggregateEncoding>(reader, new Collection<ValueAggregateEncoding>(), "Value", (value, valueReader, valueSerializer) =>
                            {
                                switch (valueReader.LocalName)
                                {
                                    case "Field":
                                        value.Field = ReadEncodingField(valueReader);
                                        break;
                                    case "Aggregate":
                                        // SerializeAggregateEncoding leaves Aggregate out at the
                                        // enum default, so a missing element keeps the new
                                        // encoding's starting aggregate.
                                        value.Aggregate = ReaderExtensions.ReadEnum<AggregateType>(valueReader, value.Aggregate, false);
                                        break;
                                    default:
                                        return false;
                                }

                                return true;
                            }, null, false)
                        );
                        break;
                    case "Category":
                        // Category starts from a new CategoryEncoding. Its field is always read as
                        // a simple field.
                        encodings.Category = this.ReadItemProperties(rdr, new ValueAggregateEncoding.CategoryEncoding(), (category, categoryReader, categorySerializer) =>
                        {
                            switch (categoryReader.LocalName)
                            {
                                case "Field":
                                    category.Field = ReadSimpleField(categoryReader);
                                    break;
                                case "Sort":
                                    category.Sort = ReaderExtensions.ReadEnum<SortType>(categoryReader, category.Sort, false);
                                    break;
                                case "SortingField":
                                    // SortingField is parsed as an expression. SerializeEncoding
                                    // writes it whenever it is not null.
                                    category.SortingField = ExpressionInfo.Parse(categoryReader.ReadString());
                                    break;
                                case "SortingAggregate":
                                    category.SortingAggregate = ReaderExtensions.ReadEnum<AggregateType>(categoryReader, category.SortingAggregate, false);
                                    break;
                                default:
                                    return false;
                            }

                            return true;
                        }, null
                        );
                        break;
                    case "Details":
                        // Each Detail child becomes a DetailEncoding appended to Details, with
                        // grouping, null exclusion and sorting read from its children.
                        encodings.Details.AddRange(this.ReadNewItemCollection<ValueAggregateEncoding.DetailEncoding>(reader, new Collection<ValueAggregateEncoding.DetailEncoding>(), "Detail", (detail, detailReader, detailSerializer) =>
                            {
                                switch (detailReader.LocalName)
                                {
                                    case "Field":
                                        detail.Field = ReadSimpleField(detailReader);
                                        break;
                                    case "Group":
                                        detail.Group = ReaderExtensions.ReadEnum(detailReader, detail.Group, false);
                                        break;
                                    case "ExcludeNulls":
                                        // SerializeEncoding writes ExcludeNulls only when true.
                                        detail.ExcludeNulls = detailReader.ReadBool();
                                        break;
                                    case "Sort":
                                        detail.Sort = ReaderExtensions.ReadEnum<SortType>(detailReader, detail.Sort, false);
                                        break;
                                    case "SortingField":
                                        detail.SortingField = ExpressionInfo.Parse(detailReader.ReadString());
                                        break;
                                    case "SortingAggregate":
                                        detail.SortingAggregate = ReaderExtensions.ReadEnum<AggregateType>(detailReader, detail.SortingAggregate, false);
                                        break;
                                    default:
                                        return false;
                                }

                                return true;
                            }, null, false)
                        );
                        break;
                    case "Size":
                        // SerializeEncoding always writes Aggregate for Size, so the saved value
                        // replaces the type default when read back.
                        encodings.Size = this.ReadItemProperties(rdr, new ValueAggregateEncoding.AggregateEncoding(), (encoding, encodingReader, encodingSerializer) =>
                        {
                            switch (encodingReader.LocalName)
                            {
                                case "Field":
                                    encoding.Field = ReadSimpleField(encodingReader);
                                    break;
                                case "Aggregate":
                                    encoding.Aggregate = ReaderExtensions.ReadEnum<AggregateType>(encodingReader, encoding.Aggregate, false);
                                    break;
                                case "Action":
                                    // The action is read through the outer reader and serializer
                                    // passed into the Encodings callback.
                                    encoding.Action = s.ReadSurrogate<Action>(rdr);
                                    break;
                                default:
                                    return false;
                            }

                            return true;
                        }, null
                        );
                        break;
                    case "Color":
                        // Color encodings start with the List aggregate. It applies when the
                        // markup has no Aggregate element.
                        encodings.Color = this.ReadItemProperties(rdr, new ValueAggregateEncoding.AggregateEncoding { Aggregate = AggregateType.List }, (encoding, encodingReader, encodingSerializer) =>
                        {
                            switch (encodingReader.LocalName)
                            {
                                case "Field":
                                    encoding.Field = ReadSimpleField(encodingReader);
                                    break;
                                case "Aggregate":
                                    encoding.Aggregate = ReaderExtensions.ReadEnum<AggregateType>(encodingReader, encoding.Aggregate, false);
                                    break;
                                case "Action":
                                    encoding.Action = s.ReadSurrogate<Action>(rdr);
                                    break;
                                default:
                                    return false;
                            }

                            return true;
                        }, null
                        );
                        break;
                    case "Shape":
                        // Shape encodings also start with the List aggregate. Size encodings start
                        // from the type default instead.
                        encodings.Shape = this.ReadItemProperties(rdr, new ValueAggregateEncoding.AggregateEncoding { Aggregate = AggregateType.List }, (encoding, encodingReader, encodingSerializer) =>
                        {
                            switch (encodingReader.LocalName)
                            {
                                case "Field":
                                    encoding.Field = ReadSimpleField(encodingReader);
                                    break;
                                case "Aggregate":
                                    encoding.Aggregate = ReaderExtensions.ReadEnum<AggregateType>(encodingReader, encoding.Aggregate, false);
                                    break;
                                case "Action":
                                    encoding.Action = s.ReadSurrogate<Action>(rdr);
                                    break;
                                default:
                                    return false;
                            }

                            return true;
                        }, null
                        );
                        break;
                    case "Texts":
                        // Each Text child becomes a TextAggregateEncoding appended to Texts. Its
                        // Field goes through ReadTextField.
                        encodings.Texts.AddRange(this.ReadNewItemCollection<ValueAggregateEncoding.TextAggregateEncoding>(reader, new Collection<ValueAggregateEncoding.TextAggregateEncoding>(), "Text", (textEncoding, textReader, textSerializer) =>
                            {
                                switch (textReader.LocalName)
                                {
                                    case "Field":
                                        textEncoding.Field = ReadTextField(textReader);
                                        break;
                                    case "Aggregate":
                                        textEncoding.Aggregate = ReaderExtensions.ReadEnum<AggregateType>(textReader, textEncoding.Aggregate, false);
                                        break;
                                    case "Target":
                                        // Target is always written by SerializeTextEncoding, so
                                        // every saved text encoding states its target.
                                        textEncoding.Target = ReaderExtensions.ReadEnum<TextEncodingTarget>(textReader, textEncoding.Target, false);
                                        break;
                                    default:
                                        return false;
                                }

                                return true;
                            }, null, false)
                        );
                        break;
                    default:
                        return false;
                }

                return true;
            }, null);
        }

        private PlotArea ReadPlotArea(RdlXmlReader reader, Chart chart)
        {
            // Reads PlotArea into a new PlotArea. Axes and Legends use ReadItemCollection with the
            // chart's factory methods instead of ReadNewItemCollection.
            return this.ReadItemProperties(reader, new PlotArea(), (area, rdr, s) =>
            {
                switch (rdr.LocalName)
                {
                    case "Axes":
                        // Axes are created through the chart so each one is tied to it, and
                        // legends below are created the same way.
                        area.Axes.AddRange(this.ReadItemCollection<Axis>(reader, new Collection<Axis>(), "Axis", chart.CreateAxis,
                            (axis, r, surr) =>
                            {
                                switch (r.LocalName)
                                {
                                    case "AxisLine":
                                        ReadElementWithHandler(r, r.LocalName, () => {
                                            switch (r.LocalName)
                                            {
                                                case "Style":
                                                    axis.LineStyle = surr.ReadSurrogateNamed<Style>("Style", r);
                                                    break;
                                                case "Visible":
                                                    // Under AxisLine, Visible is written only when it is
                                                    // false. A missing Visible keeps the axis's starting
                                                    // value.
                                                    axis.AxisLine = ReaderExtensions.Read(r, axis.AxisLine);
                                                    break;
                                            }
                                        }
                                    );
                                        break;
                                    case "Labels":
                                        ReadElementWithHandler(r, r.LocalName, () => {
                                            switch (r.LocalName)
                                            {
                                                case "Style":
                                                    axis.LabelStyle = surr.ReadSurrogateNamed<Style>("Style", r);
                                                    break;
                                                case "Visible":
                                                    // Labels Visible follows the same rule, since
                                                    // SerializeAxis passes true as the default for
                                                    // Labels.
                                                    axis.Labels = ReaderExtensions.Read(r, axis.Labels);
                                                    break;
                                            }
                                        }
                                    );
                                        break;
                                    case "LabelAngle":
                                        if (TryReadInt(rdr, out int labelAngle)) axis.LabelAngle = labelAngle;
                                        break;
                                    case "LabelRowCount":
                                        if (TryReadInt(rdr, out int labelRowCount)) axis.LabelRowCount = labelRowCount;
                                        break;
                                    case "Text":
                                    {
                                        ReadElementWithHandler(r, r.LocalName, () =>
                                            {
                                                if (r.LocalName == "Style")
                                                {
                                                    // Only the style is kept for the axis text.
                                                    // SerializeAxis never writes Visible for it.
                                                    axis.TextStyle = surr.ReadSurrogateNamed<Style>("Style", r);
                                                }
                                            }
                                        );
                                        break;
                                    }
                                    case "MajorGrid":
                                    {
                                        ReadElementWithHandler(r, r.LocalName, () => {
                                            switch (r.LocalName)
                                            {
                                                case "Style":
                                                    axis.MajorGridStyle = surr.ReadSurrogateNamed<Style>("Style", r);
                                                    break;
                                                case "Visible":
                                                    // Grids are written with a default of false, so
                                                    // Visible appears only when the grid is shown.
                                                    axis.MajorGrid = ReaderExtensions.Read(r, axis.MajorGrid);
                                                    break;
                                            }
                                        }
                                    );
                                        break;
                                    }
                                    case "MinorGrid":
                                    {
                                        ReadElementWithHandler(r, r.LocalName, () => {
                                            switch (r.LocalName)
                                            {
                                                case "Style":
                                                    axis.MinorGridStyle = surr.ReadSurrogateNamed<Style>("Style", r);
                                                    break;
                                                case "Visible":
                                                    axis.MinorGrid = ReaderExtensions.Read(r, axis.MinorGrid);
                                                    break;
                                            }
                                        }
                                    );
                                        break;
                                    }
                                    case "MajorTicks":
                                    {
                                        ReadElementWithHandler(r, r.LocalName, () => {
                                            switch (r.LocalName)
                                            {
                                                case "Style":
                                                    axis.MajorTickStyle = surr.ReadSurrogateNamed<Style>("Style", r);
                                                    break;
                                                case "TickMark":
                                                    // TickMark and Size sit next to Style inside
                                                    // MajorTicks. SerializeParameters writes TickMark
                                                    // only when it is not Outside.
                                                    axis.MajorTicks = ReaderExtensions.ReadEnum<TickMark>(r, axis.MajorTicks, false);
                                                    break;
                                                case "Size":
                                                    // Size is cast from text to an expression.
                                                    // SerializeParameters writes it whenever it is not
                                                    // null.
                                                    axis.MajorTickSize = (ExpressionInfo)r.ReadString();
                                                    break;
                                            }
                                        }
                                    );
                                        break;
                                    }
                                    case "MinorTicks":
                                    {
                                        ReadElementWithHandler(r, r.LocalName, () => {
                                            switch (r.LocalName)
                                            {
                                                case "Style":
                                                    axis.MinorTickStyle = surr.ReadSurrogateNamed<Style>("Style", r);
                                                    break;
                                                case "TickMark":
                                                    axis.MinorTicks = ReaderExtensions.ReadEnum<TickMark>(r, axis.MinorTicks, false);
                                                    break;
                                                case "Size":
                                                    axis.MinorTickSize = (ExpressionInfo)r.ReadString();
                                                    break;
                                            }
                                        }
                                    );
                                        break;
                                    }
                                    case "Format":
                                        // The format is parsed as a string expression, while Max,
                                        // Min and the units are parsed as Variant.
                                        axis.Format = ExpressionInfo.Parse(r.ReadString(),
                                            ExpressionResultType.String);
                                        break;
                                    case "LogBase":
                                        if (TryReadDouble(rdr, out var logBase)) axis.LogBase = logBase;
                                        break;
                                    case "Max":
                                        // Max, Min and the units are parsed as Variant expressions
                                        // and written back by SerializeAxis only when not null or
                                        // empty.
                                        axis.Max = ExpressionInfo.Parse(r.ReadString(), ExpressionResultType.Variant);
                                        break;
                                    case "Min":
                                        axis.Min = ExpressionInfo.Parse(r.ReadString(), ExpressionResultType.Variant);
                                        break;
                                    case "MinorUnit":
                                        axis.MinorUnit =
                                            ExpressionInfo.Parse(r.ReadString(), ExpressionResultType.Variant);
                                        break;
                                    case "MajorUnit":
                                        axis.MajorUnit =
                                            ExpressionInfo.Parse(r.ReadString(), ExpressionResultType.Variant);
                                        break;
                                    case "Origin":
                                        // Origin is cast from text rather than parsed with a
                                        // result type as Max and Min are.
                                        axis.Origin = (ExpressionInfo)r.ReadString();
                                        break;
                                    case "OverlappingLabels":
                                        axis.OverlappingLabels =
                                            ReaderExtensions.ReadEnum<AxisOverlappingLabels>(rdr, axis.OverlappingLabels, false);
                                        break;
                                    case "Plots":
                                        // The names are appended, so repeated Plots elements
                                        // within one axis accumulate.
                                        axis.Plots.AddRange(ReadStringArray(r, "Plots"));
                                        break;
                                    case "Position":
                                        axis.Position = ReaderExtensions.ReadEnum<AxisPosition>(rdr, axis.Position, false);
                                        break;
                                    case "Reversed":
                                        // Reversed is written only when true, so a missing element
                                        // keeps the starting value.
                                        axis.Reversed = ReaderExtensions.Read(r, axis.Reversed);
                                        break;
                                    case "Scale":
                                        // The Scale read here feeds the percentage-format check in
                                        // ReadChartElement. That check runs after the whole
                                        // PlotArea is read, so the order of Scale, Type and Format
                                        // within an axis does not matter.
                                        axis.Scale = ReaderExtensions.ReadEnum<ValueScaleType>(rdr, axis.Scale, false);
                                        break;
                                    case "Style":
                                        axis.Style = surr.ReadSurrogateNamed<Style>("Style", r);
                                        break;
                                    case "Title":
                                    {
                                        ReadElementWithHandler(r, r.LocalName, () => {
                                            switch (r.LocalName)
                                            {
                                                case "Caption":
                                                    axis.Title = ExpressionInfo.Parse(r.ReadString());
                                                    break;
                                                case "Style":
                                                    axis.TitleStyle = surr.ReadSurrogateNamed<Style>("Style", r);
                                                    break;
                                            }
                                        }
                                    );
                                        break;
                                    }
                                    case "Type":
                                        // Together with Scale and Format, Type decides whether the
                                        // format default "f" is applied after reading.
                                        axis.Type = ReaderExtensions.ReadEnum<AxisType>(rdr, axis.Type, false);
                                        break;
                                    case "DateMode":
                                        // DateMode is always written by SerializeAxis, like Type.
                                        axis.DateMode = ReaderExtensions.ReadEnum<AxisDateMode>(rdr, axis.DateMode, false);
                                        break;
                                    case "MaxHeight":
                                        if (TryReadNullableDouble(reader, out double? maxHeight))
                                        {
                                            // The text "NaN" clears MaxHeight. SerializeAxis
                                            // leaves out values that are unset, NaN or equal to
                                            // the configured default.
                                            axis.MaxHeight = maxHeight;
                                        }
                                        break;
                                    case "MaxWidth":
                                        if (TryReadNullableDouble(reader, out double? maxWidth))
                                        {
                                            axis.MaxWidth = maxWidth;
                                        }
                                        break;
                                    case "Height":
                                        if (TryReadNullableDouble(reader, out double? height))
                                        {
                                            // Height and Width follow the same NaN rule.
                                            // SerializeAxis writes them whenever they are set and
                                            // not NaN.
                                            axis.Height = height;
                                        }
                                        break;
                                    case "Width":
                                        if (TryReadNullableDouble(reader, out double? width))
                                        {
                                            axis.Width = width;
                                        }
                                        break;
                                    case "LabelField":
                                        // LabelField is parsed as an expression and written back
                                        // only when not null or empty.
                                        axis.LabelField = ExpressionInfo.Parse(r.ReadString());
                                        break;
                                    default:
                                        return false;
                                }

                                return true;
                            }, null, false));
                        break;
                    case "Legends":
                        // Each Legend child is created through chart.CreateLegend and filled by
                        // the callback below, then appended to the plot area's Legends.
                        area.Legends.AddRange(this.ReadItemCollection<LegendOption>(reader, new Collection<LegendOption>(), "Legend", chart.CreateLegend,
                            (legend, r, surr) =>
                            {
                                switch (r.LocalName)
                                {
                                    case "Hidden":
                                        // Hidden is written only when true by
                                        // SerializeLocalLegend.
                                        legend.Hidden = ReaderExtensions.Read(r, legend.Hidden);
                                        break;
                                    case "Orientation":
                                        legend.Orientation = ReaderExtensions.ReadEnum<Orientation>(rdr, legend.Orientation, false);
                                        break;
                                    case "Position":
                                        legend.Position = ReaderExtensions.ReadEnum<Position>(rdr, legend.Position, false);
                                        break;
                                    case "Style":
                                        // This legend's Style is read with ReadSurrogate, while
                                        // most other styles in this class use ReadSurrogateNamed
                                        // with the name Style.
                                        legend.Style = surr.ReadSurrogate<Style>(r);
                                        break;
                                    case "Text":
                                        ReadElementWithHandler(r, r.LocalName, () =>
                                            {
                                                if (r.LocalName == "Style")
                                                {
                                                    legend.TextStyle = surr.ReadSurrogateNamed<Style>("Style", r);
                                                }
                                            }
                                        );
                                        break;
                                    case "Title":
                                    {
                                        ReadElementWithHandler(r, r.LocalName, () => {
                                            switch (r.LocalName)
                                            {
                                                case "Caption":
                                                    legend.Title = ExpressionInfo.Parse(r.ReadString());
                                                    break;
                                                case "Style":
                                                    legend.TitleStyle = surr.ReadSurrogateNamed<Style>("Style", r);
                                                    break;
                                            }
                                        }
                                    );
                                        break;
                                    }
                                    case "Type":
                                        // Type is always written by SerializeLocalLegend, so each
                                        // saved legend states its type.
                                        legend.Type = ReaderExtensions.ReadEnum<LegendType>(rdr, legend.Type, false);
                                        break;
                                    case "IconColor":
                                        // IconColor is cast to an expression. SerializeLocalLegend
                                        // writes it back only for Shape and Size legends.
                                        legend.IconColor = (ExpressionInfo)r.ReadString();
                                        break;
                                    case "MaxHeight":
                                        if (TryReadNullableDouble(reader, out double? maxHeight))
                                        {
                                            // The text "NaN" clears MaxHeight, as it does for
                                            // axes.
                                            legend.MaxHeight = maxHeight;
                                        }
                                        break;
                                    case "MaxWidth":
                                        if (TryReadNullableDouble(reader, out double? maxWidth))
                                        {
                                            legend.MaxWidth = maxWidth;
                                        }
                                        break;
                                    case "LegendRangeOptions":
                                        // Each LegendRange child becomes one range option.
                                        // Unparsable To text keeps its default.
                                        legend.RangeOptions.AddRange(this.ReadNewItemCollection<LegendRangeOption>(reader, new Collection<LegendRangeOption>(), "LegendRange",
                                            (range, rangeReader, rangeSerializer) =>
                                            {
                                                switch (rangeReader.LocalName)
                                                {
                                                    case "To":
                                                        // To is always written by
                                                        // Serialize(LegendRangeOption), so a saved range
                                                        // carries an explicit bound.
                                                        if (TryReadDouble(rangeReader, out var to)) range.To = to;
                                                        break;
                                                    case "Title":
                                                        range.Title = rangeReader.ReadString();
                                                        break;
                                                    default:
                                                        return false;
                                                }

                                                return true;
                                            }, null, false));
                                        break;
                                    default:
                                        return false;
                                }

                                return true;
                            }, null, false));
                        break;
                    case "Style":
                        // The plot area Style is written first by SerializePlotArea, before Axes
                        // and Legends.
                        area.Style = s.ReadSurrogateNamed<Style>("Style", rdr);
                        break;
                    default:
                        return false;
                }

                return true;
            }, null);
        }

        /// <summary>
        /// Parses with the invariant culture and NumberStyles.Any, so "1.5" is read the same on
        /// every machine locale. Unparsable text returns false and leaves the caller's property
        /// untouched.
        /// </summary>
        private static bool TryReadDouble(RdlXmlReader reader, out double value)
        {
            // Example: "1,000.5" parses to 1000.5, because NumberStyles.Any allows thousands
            // separators. "abc" returns false with value 0.
            return double.TryParse(reader.ReadString(), NumberStyles.Any, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Returns true for any parsable number. The out value is null when the text parses to NaN,
        /// so callers that assign on success clear the property rather than store NaN.
        /// </summary>
        private static bool TryReadNullableDouble(RdlXmlReader reader, out double? value)
        {
            // Stays null when parsing fails, and the method then returns false, so callers keep
            // the property's previous value.
            value = null;
            // Example: "12" gives 12 and true. "NaN" parses with the invariant NaN symbol, so the
            // method returns true with value null. Empty text returns false.
            if (double.TryParse(reader.ReadString(), NumberStyles.Any, CultureInfo.InvariantCulture, out var val))
            {
                if (!double.IsNaN(val))
                {
                    value = val;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same rules as TryReadDouble. Text such as "1.5" or an out-of-range value fails, and the
        /// caller keeps its current value.
        /// </summary>
        private static bool TryReadInt(RdlXmlReader reader, out int value)
        {
            // Example: "12" gives 12. Because NumberStyles.Any allows parentheses and separators,
            // "(5)" gives -5 and "1,000" gives 1000.
            return int.TryParse(reader.ReadString(), NumberStyles.Any, CultureInfo.InvariantCulture, out value);
        }
        
        protected override void WriteProperties2(XmlWriter writer, Chart chart)
        {
            // A chart with no name is not written at all, not even its start element.
            if (chart == null || chart.Name.Length == 0) return;

            // Every chart child element below goes inside this start element, which
            // WriteEndElement at the end of the method closes.
            WriterExtensions.WriteDDStartElement(writer, "DVChart", Manager2);
            // Attributes have to be written before any child content, so Name comes directly after
            // the start element.
            writer.WriteAttributeString("Name", chart.Name);

            // Custom content is written only when its inner XML is non-empty.
            if (chart.Custom.InnerXML.Length > 0)
                this.WriteNonEmpty(writer, chart.Custom);

            // DataElementName is omitted when empty or equal to the chart name, which keeps the
            // output short for the usual case.
            if (chart.DataElementName.Length > 0 && chart.DataElementName != chart.Name)
                writer.WriteElementString("DataElementName", chart.DataElementName);

            // DataElementOutput is compared with the configured default, not the enum default.
            if (chart.DataElementOutput != Manager2.Defaults.DataElementOutputDefault)
                writer.WriteElementString("DataElementOutput", chart.DataElementOutput.ToString());

            // The shared data region elements are written before the chart-specific ones.
            // ReadChartElement also tries those shared elements first when reading.
            this.WriteDataRegion(writer, chart);

            // Filters is written only when it has entries. Reading appends the entries to the
            // chart's list.
            if (chart.Filters != null && chart.Filters.Count > 0)
                this.WriteSurrogateNamed(chart.Filters, "Filters", writer);

            this.WriteReportItemAttributes(writer, chart);

            if (chart.KeepTogether != Manager2.Defaults.KeepTogetherDefault)
                writer.WriteElementString("KeepTogether", XmlConvert.ToString(chart.KeepTogether));

            // Always written, even at its default value.
            writer.WriteElementString("DisplayTypeSelector", XmlConvert.ToString(chart.DisplayTypeSelector));

            // Label is written only when it is neither null nor the empty expression.
            if (chart.Label != null && chart.Label != ExpressionInfo.EmptyString)
                writer.WriteElementString("Label", (string)chart.Label);

            if (chart.LinkToChild.Length > 0)
                writer.WriteElementString("LinkToChild", chart.LinkToChild);

            if (chart.NoRows != ExpressionInfo.EmptyString)
                writer.WriteElementString("NoRows", (string)chart.NoRows);

            if (chart.PageBreakAtEnd != Manager2.Defaults.PageBreakAtEndDefault)
                writer.WriteElementString("PageBreakAtEnd", XmlConvert.ToString(chart.PageBreakAtEnd));

            if (chart.PageBreakAtStart != Manager2.Defaults.PageBreakAtStartDefault)
                writer.WriteElementString("PageBreakAtStart", XmlConvert.ToString(chart.PageBreakAtStart));

            // NewPage is written only when it differs from the enum default, in the designer
            // namespace used for the start element.
            if (chart.NewPage != default(StartNewPage))
                WriterExtensions.WriteDDElementString(writer, "NewPage", chart.NewPage.ToString(), Manager2);

            // Header and Footer come before Bar, PlotArea and Legend. The reader matches by
            // element name, so the order only affects the output layout.
            WriteHeaderFooter(writer, chart.Header, "Header");
            WriteHeaderFooter(writer, chart.Footer, "Footer");

            // A null Bar writes nothing. Otherwise the stored fractions are written as they are.
            SerializeBarOption(chart.Bar, writer);
            // A null PlotArea writes nothing, and then no axis gets the percentage format on
            // reading.
            SerializePlotArea(chart.PlotArea, writer);
            // A null Legend writes nothing, so reading back leaves the chart's Legend as the model
            // starts it.
            SerializeGlobalLegend(chart.Legend, writer);

            // Palette is always written, while CustomPalette only appears when it has entries.
            writer.WriteElementString("Palette", chart.Palette.ToString());

            if (chart.CustomPalette != null && chart.CustomPalette.Count > 0)
            {
                writer.WriteStartElement("CustomPalette");
                foreach (var color in chart.CustomPalette)
                {
                    // Each palette entry becomes one Color element, which ReadExpressionCollection
                    // reads back in the same order.
                    writer.WriteElementString("Color", (string)color);
                }
                writer.WriteEndElement();
            }

            if (chart.Plots != null && chart.Plots.Count > 0)
            {
                writer.WriteStartElement("Plots");
                foreach (var plot in chart.Plots)
                {
                    // Each plot goes through Serialize(Plot), which always writes Type, Name,
                    // Config and Encodings.
                    this.Serialize(plot, writer);
                }
                writer.WriteEndElement();
            }

            // ToolTip is written only when it is not the empty expression.
            if (chart.ToolTip != ExpressionInfo.EmptyString)
                writer.WriteElementString("ToolTip", (string)chart.ToolTip);

            ReportElementSerializer<Chart>.WriteValue(writer, "AccessibleDescription", chart.AccessibleDescription,
                ReportElementSerializer<Chart>.IsNotNullOrEmptyExpression);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Each width is written only when it has a value that is not NaN. A BarOption with nothing
        /// set still produces an empty Bar element.
        /// </summary>
        private void SerializeBarOption(BarOption option, XmlWriter writer)
        {
	        // A null option writes nothing at all, which keeps a plot config without a Bar free of
	        // a Bar element.
	        if (option == null) return;

	        writer.WriteStartElement("Bar");
	        if (option.TopWidth.HasValue)
	        {
		        if (!double.IsNaN(option.TopWidth.Value))
		        {
			        // Stored fractions are written as they are, for example 0.75. Reading them
			        // back keeps 0.75 because values of 1 or less are not divided.
			        writer.WriteElementString("TopWidth", XmlConvert.ToString(option.TopWidth.Value));
		        }
	        }
	        if (option.BottomWidth.HasValue)
	        {
		        if (!double.IsNaN(option.BottomWidth.Value))
		        {
			        // BottomWidth and Width follow the same rule as TopWidth: set and not NaN.
			        writer.WriteElementString("BottomWidth", XmlConvert.ToString(option.BottomWidth.Value));
		        }
	        }
	        if (option.Width.HasValue)
	        {
		        if (!double.IsNaN(option.Width.Value))
		        {
			        writer.WriteElementString("Width", XmlConvert.ToString(option.Width.Value));
		        }
	        }
	        if (option.NeckHeight.HasValue)
	        {
		        if (!double.IsNaN(option.NeckHeight.Value))
		        {
			        // A neck height of exactly 1.0 is treated as the default and left out.
			        if (Math.Abs(option.NeckHeight.Value - 1.0) > double.Epsilon)
			        {
				        // Example: a neck height of 0.2 is written as 0.2, while exactly 1.0 is
				        // dropped and the reader leaves NeckHeight at its starting value.
				        writer.WriteElementString("NeckHeight", XmlConvert.ToString(option.NeckHeight.Value));
			        }
		        }
	        }
	        if (option.Overlap.HasValue)
	        {
		        if (!double.IsNaN(option.Overlap.Value))
		        {
			        // An overlap of 0 is treated as the default and left out.
			        if (Math.Abs(option.Overlap.Value) > double.Epsilon)
			        {
				        writer.WriteElementString("Overlap", XmlConvert.ToString(option.Overlap.Value));
			        }
		        }
	        }
	        // Closes the Bar element, which is therefore present, possibly empty, for any non-null
	        // option.
	        writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the chart-wide legend. Hidden, Orientation, Position and Wrapping are written
        /// only when they differ from false, Vertical, Right and true respectively.
        /// </summary>
        private void SerializeGlobalLegend(GlobalLegendOption option, System.Xml.XmlWriter writer)
        {
            // A null legend writes nothing, not even an empty Legend element.
            if (option == null) return;

            writer.WriteStartElement("Legend");
            // The legend style goes first, followed by the Text and Title wrappers, and only when
            // those styles are not null.
            this.WriteNonEmpty(writer, option.Style);

            SerializeTextStyle(writer, option.TextStyle, "Text");
            // Only the title style is written here. ReadGlobalLegendChild reads only Style from
            // Title as well, so the global legend has no caption.
            SerializeTextStyle(writer, option.TitleStyle, "Title");

            // Hidden is written with XmlConvert, giving lower-case true.
            if (option.Hidden) writer.WriteElementString("Hidden", XmlConvert.ToString(option.Hidden));
            if (option.Orientation != Orientation.Vertical) writer.WriteElementString("Orientation", option.Orientation.ToString());
            if (option.Position != Position.Right) writer.WriteElementString("Position", option.Position.ToString());
            // Wrapping is true by default, so only false is written.
            if (!option.Wrapping) writer.WriteElementString("Wrapping", option.Wrapping.ToString());
            writer.WriteEndElement();
        }

        private void SerializePlotArea(PlotArea area, System.Xml.XmlWriter writer)
        {
            // A null plot area writes nothing.
            if (area == null) return;

            writer.WriteStartElement("PlotArea");
            // The style is written before the Axes and Legends lists, and each list only when it
            // has entries.
            this.WriteNonEmpty(writer, area.Style);

            if (area.Axes != null && area.Axes.Count > 0)
            {
                writer.WriteStartElement("Axes");
                foreach (var axis in area.Axes)
                {
                    // Axes are written in list order, and ReadPlotArea appends them in the same
                    // order.
                    this.SerializeAxis(axis, writer);
                }
                writer.WriteEndElement();
            }

            if (area.Legends != null && area.Legends.Count > 0)
            {
                writer.WriteStartElement("Legends");
                foreach (var legend in area.Legends)
                {
                    this.SerializeLocalLegend(legend, writer);
                }
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one legend of the plot area. Type is always written, and the title element is
        /// always present even when both style and caption are empty.
        /// </summary>
        private void SerializeLocalLegend(LegendOption option, System.Xml.XmlWriter writer)
        {
            // A null legend is skipped.
            if (option == null) return;

            writer.WriteStartElement("Legend");
            this.WriteNonEmpty(writer, option.Style);

            // The title is written from DefaultTitle as a Caption element, while the reader stores
            // Caption into Title.
            SerializeTitle(writer, option.TitleStyle, option.DefaultTitle, "Title");
            SerializeTextStyle(writer, option.TextStyle, "Text");

            if (option.Hidden) writer.WriteElementString("Hidden", XmlConvert.ToString(option.Hidden));
            // IconColor is written only for Shape and Size legends. For other legend types it is
            // dropped on save even though the reader accepts it.
            if (!string.IsNullOrEmpty((string)option.IconColor) && (option.Type == LegendType.Shape || option.Type == LegendType.Size))
                writer.WriteElementString("IconColor", (string)option.IconColor);
            if (option.Orientation != Orientation.Vertical) writer.WriteElementString("Orientation", option.Orientation.ToString());
            if (option.Position != Position.Right) writer.WriteElementString("Position", option.Position.ToString());
            // Max sizes equal to the configured default, NaN or unset are left out, so reading
            // back leaves them unset.
            if (option.MaxHeight.HasValue && !double.IsNaN(option.MaxHeight.Value) && option.MaxHeight.Value != Manager2.Defaults.MaxWidthHeightDefault)
                writer.WriteElementString("MaxHeight", XmlConvert.ToString(option.MaxHeight.Value));
            if (option.MaxWidth.HasValue && !double.IsNaN(option.MaxWidth.Value) && option.MaxWidth.Value != Manager2.Defaults.MaxWidthHeightDefault)
                writer.WriteElementString("MaxWidth", XmlConvert.ToString(option.MaxWidth.Value));
            // Type is always written after the optional elements.
            writer.WriteElementString("Type", option.Type.ToString());

            if (option.RangeOptions != null && option.RangeOptions.Count > 0)
            {
                writer.WriteStartElement("LegendRangeOptions");
                foreach (var rng in option.RangeOptions)
                {
                    // Each range option goes through Serialize(LegendRangeOption) as a LegendRange
                    // element.
                    this.Serialize(rng, writer); 
                }
                writer.WriteEndElement();
            }
           
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one axis. AxisLine, Labels, MajorGrid, MinorGrid, MajorTicks, MinorTicks, Plots,
        /// Text and Title are always written as elements even when empty. Type and DateMode are
        /// always written.
        /// </summary>
        private void SerializeAxis(Axis axis, XmlWriter writer)
        {
            // A null axis is skipped, so it does not appear in the written Axes list.
            if (axis == null) return;

            writer.WriteStartElement("Axis");

            // Axis line and labels are visible by default, so Visible is written only when they
            // are hidden.
            SerializeLineStyle(writer, axis.LineStyle, axis.AxisLine, "AxisLine", true);
            // Format is written only when it is not null or empty, so a Format of "f" set while
            // reading is written back.
            ReportElementSerializer<Chart>.WriteValue(writer, XName.Get("Format"), axis.Format,
                ReportElementSerializer<Chart>.IsNotNullOrEmptyExpression);

            // LabelAngle is written only when it is not 0.
            if (axis.LabelAngle != 0) writer.WriteElementString("LabelAngle", XmlConvert.ToString(axis.LabelAngle));
            // One label row is the default, so only counts above 1 are written.
            if (axis.LabelRowCount > 1) writer.WriteElementString("LabelRowCount", XmlConvert.ToString(axis.LabelRowCount));

            SerializeLineStyle(writer, axis.LabelStyle, axis.Labels, "Labels", true);
            // A log base of 10 is the default and is left out.
            if (Math.Abs(axis.LogBase - 10.0) > double.Epsilon) writer.WriteElementString("LogBase", XmlConvert.ToString(axis.LogBase));
            // Grids are hidden by default, so Visible is written only when they are shown.
            SerializeLineStyle(writer, axis.MajorGridStyle, axis.MajorGrid, "MajorGrid");
            SerializeLineStyle(writer, axis.MinorGridStyle, axis.MinorGrid, "MinorGrid");
            // Tick marks are always wrapped in MajorTicks and MinorTicks elements.
            // SerializeParameters decides which children appear.
            SerializeParameters(writer, axis.MajorTickStyle, axis.MajorTicks, axis.MajorTickSize, "MajorTicks");
            SerializeParameters(writer, axis.MinorTickStyle, axis.MinorTicks, axis.MinorTickSize, "MinorTicks");
            // Max, Min, the units and Origin are each written only when they are not null or
            // empty.
            ReportElementSerializer<Chart>.WriteValue(writer, XName.Get("Max"), axis.Max,
                ReportElementSerializer<Chart>.IsNotNullOrEmptyExpression);
            ReportElementSerializer<Chart>.WriteValue(writer, XName.Get("Min"), axis.Min,
                ReportElementSerializer<Chart>.IsNotNullOrEmptyExpression);
            ReportElementSerializer<Chart>.WriteValue(writer, XName.Get("MinorUnit"), axis.MinorUnit,
                ReportElementSerializer<Chart>.IsNotNullOrEmptyExpression);
            ReportElementSerializer<Chart>.WriteValue(writer, XName.Get("MajorUnit"), axis.MajorUnit,
                ReportElementSerializer<Chart>.IsNotNullOrEmptyExpression);
            ReportElementSerializer<Chart>.WriteValue(writer, XName.Get("Origin"), axis.Origin,
                ReportElementSerializer<Chart>.IsNotNullOrEmptyExpression);
            // OverlappingLabels is written only when it is not the enum default.
            if (axis.OverlappingLabels != default(AxisOverlappingLabels)) writer.WriteElementString("OverlappingLabels", axis.OverlappingLabels.ToString());

            // Written even when empty. ReadStringArray then returns no entries.
            writer.WriteStartElement("Plots");
            foreach (var item in axis.Plots)
            {
                // Each plot name becomes one Plot element, which ReadStringArray reads back in
                // order.
                writer.WriteElementString("Plot", item);
            }
            writer.WriteEndElement();

            // Near is the default position.
            if (axis.Position != AxisPosition.Near) writer.WriteElementString("Position", axis.Position.ToString());
            if (axis.Reversed) writer.WriteElementString("Reversed", XmlConvert.ToString(axis.Reversed));
            // Scale is written only when it is not the enum default, so a percentage scale is
            // always written and drives the "f" format on reading.
            if (axis.Scale != default(ValueScaleType)) writer.WriteElementString("Scale", axis.Scale.ToString());

            // The axis style comes after the position and scale elements.
            this.WriteNonEmpty(writer, axis.Style);
            // Passing false with a default of false means Visible is never written for the axis
            // text, only its style.
            SerializeLineStyle(writer, axis.TextStyle, false, "Text", false);
            // The title is always written, taken from DefaultTitle, even when both its style and
            // caption are empty.
            SerializeTitle(writer, axis.TitleStyle, axis.DefaultTitle, "Title");

            // Always written, so an axis read back keeps its type even when it equals the enum
            // default.
            writer.WriteElementString("Type", axis.Type.ToString());
            writer.WriteElementString("DateMode", axis.DateMode.ToString());

            if (axis.MaxHeight.HasValue && !double.IsNaN(axis.MaxHeight.Value) && axis.MaxHeight.Value != Manager2.Defaults.MaxWidthHeightDefault)
                writer.WriteElementString("MaxHeight", XmlConvert.ToString(axis.MaxHeight.Value));
            if (axis.MaxWidth.HasValue && !double.IsNaN(axis.MaxWidth.Value) && axis.MaxWidth.Value != Manager2.Defaults.MaxWidthHeightDefault)
                writer.WriteElementString("MaxWidth", XmlConvert.ToString(axis.MaxWidth.Value));
            // Height and Width have no default to compare with and are written whenever set and
            // not NaN.
            if (axis.Height.HasValue && !double.IsNaN(axis.Height.Value))
                writer.WriteElementString("Height", XmlConvert.ToString(axis.Height.Value));
            if (axis.Width.HasValue && !double.IsNaN(axis.Width.Value))
                writer.WriteElementString("Width", XmlConvert.ToString(axis.Width.Value));
            // LabelField is the last axis element and is written only when not null or empty.
            ReportElementSerializer<Chart>.WriteValue(writer, XName.Get("LabelField"), axis.LabelField,
                ReportElementSerializer<Chart>.IsNotNullOrEmptyExpression);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one plot. Config and Encodings are always written, and both are expected to be
        /// non-null.
        /// </summary>
        private void Serialize(Plot plot, XmlWriter writer)
        {
            // A null plot is skipped. Config and Encodings are dereferenced below without a null
            // check.
            if (plot == null) return;

            writer.WriteStartElement("Plot");

            // Type and Name are always written, and the reader matches them by name.
            writer.WriteElementString("Type", plot.Type.ToString());
            writer.WriteElementString("Name", plot.Name);

            // PlotChartType and PlotChartSubtype are written only when they differ from their enum
            // defaults.
            if (plot.PlotChartType != default(PlotChartType))
                writer.WriteElementString("PlotChartType", plot.PlotChartType.ToString());
            if (plot.PlotChartSubtype != default(PlotChartSubtype))
                writer.WriteElementString("PlotChartSubtype", plot.PlotChartSubtype.ToString());

            // Serialize Config
            writer.WriteStartElement("Config");
            // Each Config element is written only when it differs from its default: BarLines
            // false, ClippingMode the enum default, Offset 0, ShowNulls Gaps, AxisMode Cartesian,
            // StartAngle 0, Sweep 360, InnerRadius 0, Opacity 1, SymbolOpacity 1 and SymbolSize
            // 10.
            if (plot.Config.BarLines)
                writer.WriteElementString("BarLines", XmlConvert.ToString(plot.Config.BarLines));

            // The BarLineStyle element is always written, even with an empty style.
            writer.WriteStartElement("BarLineStyle");
            this.WriteNonEmpty(writer, plot.Config.BarLineStyle);
            writer.WriteEndElement();

            // ClippingMode is written only when it is not the enum default.
            if (plot.Config.ClippingMode != default(ClippingMode))
                writer.WriteElementString("ClippingMode", plot.Config.ClippingMode.ToString());

            // Only positive offsets are written, so a negative offset is lost on save.
            if (plot.Config.Offset > 0)
                writer.WriteElementString("Offset", XmlConvert.ToString(plot.Config.Offset));
            // ShowNulls is compared with Gaps, and AxisMode with Cartesian. Only AxisMode is
            // written, never the legacy Radial element, so reading back sets axisModeRead.
            if (plot.Config.ShowNulls != ShowNulls.Gaps)
                writer.WriteElementString("ShowNulls", plot.Config.ShowNulls.ToString());

            //Plot attributes
            if (plot.Config.AxisMode != AxisMode.Cartesian)
             writer.WriteElementString("AxisMode", plot.Config.AxisMode.ToString());
            // StartAngle is written only when it is not 0.
            if (plot.Config.StartAngle != 0)
                writer.WriteElementString("StartAngle", XmlConvert.ToString(plot.Config.StartAngle));
            // A full 360-degree sweep is the default and is left out.
            if (plot.Config.Sweep != 360)
                writer.WriteElementString("Sweep", XmlConvert.ToString(plot.Config.Sweep));
            // InnerRadius is written only when it is above 0.
            if (plot.Config.InnerRadius > 0)
                writer.WriteElementString("InnerRadius", XmlConvert.ToString(plot.Config.InnerRadius));
            // SwapAxes is written only when true.
            if (plot.Config.SwapAxes)
                writer.WriteElementString("SwapAxes",XmlConvert.ToString(plot.Config.SwapAxes));
            if (plot.Config.LineAspect != default(LineAspect))
                writer.WriteElementString("LineAspect",plot.Config.LineAspect.ToString());
            // Opacities of 1 or more are left out. Reading back then keeps the model default.
            if (plot.Config.Opacity < 1)
                writer.WriteElementString("Opacity", XmlConvert.ToString(plot.Config.Opacity));
            if (plot.Config.SymbolOpacity < 1)
                writer.WriteElementString("SymbolOpacity", XmlConvert.ToString(plot.Config.SymbolOpacity));
            // A symbol size of 10 is the default and is left out.
            if (plot.Config.SymbolSize != 10)
                writer.WriteElementString("SymbolSize", XmlConvert.ToString(plot.Config.SymbolSize));
            // Action is written through WriteNonEmpty, so an empty action leaves no element.
            this.WriteNonEmpty(writer, plot.Config.Action);
            // The plot-level Bar goes through the same writer as the chart-level one. Widths read
            // as null stay null and are not written.
            SerializeBarOption(plot.Config.Bar, writer);
            this.WriteNonEmpty(writer, plot.Config.Style);
            // The Symbols element is always written. Visible appears only when true and Shape only
            // when it is not the enum default.
            SerializeSymbol(writer, plot.Config.SymbolStyle, plot.Config.Symbols, plot.Config.SymbolShape);
            // SerializeText and SerializeTooltip write nothing for a null config.
            SerializeText(writer, plot.Config.Text);
            SerializeTooltip(writer, plot.Config.Tooltip);

            if (plot.Config.Rules != null && plot.Config.Rules.Count > 0)
            {
                writer.WriteStartElement("Rules");
                foreach (var rule in plot.Config.Rules)
                {
                    // Each rule goes through Serilaize(Rule), which wraps it in a Rule element.
                    this.Serilaize(rule, writer);
                }
                writer.WriteEndElement();
            }

            if (plot.Config.Overlays != null && plot.Config.Overlays.Count > 0)
            {
                writer.WriteStartElement("Overlays");
                foreach (var overlay in plot.Config.Overlays)
                {
                    // Each overlay goes through Serilaize(Overlay).
                    this.Serilaize(overlay, writer);
                }
                writer.WriteEndElement();
            }

            if (plot.Config.CustomLabels != null && plot.Config.CustomLabels.Count > 0)
            {
                writer.WriteStartElement("CustomLabels");
                foreach (var customLabel in plot.Config.CustomLabels)
                {
                    // Custom labels are written before pointers, and each list only when it has
                    // entries.
                    this.Serialize(customLabel, writer);
                }
	        writer.WriteEndElement();
            }

            if (plot.Config.Pointers != null && plot.Config.Pointers.Count > 0)
            {
                writer.WriteStartElement("Pointers");
                foreach (var pointer in plot.Config.Pointers)
                {
                    // Each pointer goes through Serialize(Pointer), which skips null pointers.
                    this.Serialize(pointer, writer);               
                }
                writer.WriteEndElement();
            }
            // UnpivotData comes last in Config. The reader matches by name, so the position does
            // not matter when reading.
            if (plot.Config.UnpivotData)
                writer.WriteElementString("UnpivotData", XmlConvert.ToString(plot.Config.UnpivotData));

            // Closes Config. Encodings is written next and always, even when all its parts are
            // empty.
            writer.WriteEndElement();
            // Serialize Encodings
            writer.WriteStartElement("Encodings");
            if (plot.Encodings.Values != null && plot.Encodings.Values.Count > 0)
            {
                writer.WriteStartElement("Values");
                foreach (var valueEncoding in plot.Encodings.Values)
                {
                    // Values go through SerializeAggregateEncoding, which writes the fieldType
                    // attribute that ReadEncodingField needs. Without that attribute a value's
                    // Field reads back as null.
                    this.SerializeAggregateEncoding(valueEncoding, "Value", writer);
                }
                writer.WriteEndElement();
            }

            if (plot.Encodings.Details != null && plot.Encodings.Details.Count > 0)
            {
                writer.WriteStartElement("Details");
                foreach (var detailEncoding in plot.Encodings.Details)
                {
                    // Details go through SerializeEncoding, which writes the detail grouping and
                    // sorting elements for DetailEncoding instances.
                    this.SerializeEncoding(detailEncoding, "Detail", writer);
                }
                writer.WriteEndElement();
            }

            // Category, Color, Shape and Size are each written only when present. Values, Details
            // and Texts are written only when non-empty.
            this.SerializeEncoding(plot.Encodings.Category, "Category", writer);
            // Color and Shape go through the same writer as Category. Because they are
            // AggregateEncoding instances, that writer always includes their Aggregate.
            this.SerializeEncoding(plot.Encodings.Color, "Color", writer);
            this.SerializeEncoding(plot.Encodings.Shape, "Shape", writer);
            this.SerializeEncoding(plot.Encodings.Size, "Size", writer);

            if (plot.Encodings.Texts != null && plot.Encodings.Texts.Count > 0)
            {
                writer.WriteStartElement("Texts");
                foreach (var textEncoding in plot.Encodings.Texts)
                {
                    // Text encodings have their own writer so that captions and Target are
                    // written.
                    this.SerializeTextEncoding(textEncoding, "Text", writer);
                }
                writer.WriteEndElement();
            }
            
	        // Closes Encodings. The next call closes the Plot element.
	        writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Condition and Name are left out when empty. RuleProperties is written only when it has
        /// entries.
        /// </summary>
        private void Serilaize(Rule rule, XmlWriter writer)
        {
            // Unlike the other entry writers, this method has no null check, so Rules is expected
            // to hold no null entries.
            writer.WriteStartElement("Rule");
            if (!string.IsNullOrEmpty((string)rule.Condition))
                writer.WriteElementString("Condition", (string)rule.Condition);
            if (!string.IsNullOrEmpty(rule.Name))
                writer.WriteElementString("Name", rule.Name);
            if (rule.RuleProperties != null && rule.RuleProperties.Count > 0)
            {
                writer.WriteStartElement("RuleProperties");
                foreach (var prop in rule.RuleProperties)
                {
                    // Each property goes through Serialize(RuleProperty), which always writes
                    // TargetProperty.
                    this.Serialize(prop, writer);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Type is always written. The other fields are compared with the configured defaults and
        /// left out when equal.
        /// </summary>
        private void Serilaize(Overlay overlay, XmlWriter writer)
        {
            // Overlays are written without a null check, so the Overlays list is expected to hold
            // no null entries.
            writer.WriteStartElement("Overlay");

            if (!string.IsNullOrEmpty(overlay.Name))
                writer.WriteElementString("Name", overlay.Name);

            // Type is always written, even at the enum default.
            writer.WriteElementString("Type", overlay.Type.ToString());

            // Display is compared with the configured default, not the enum default.
            if (overlay.Display != Manager2.Defaults.OverlayDisplayDefault)
                writer.WriteElementString("Display", overlay.Display.ToString());

            // The style is written between Display and Field. The reader matches elements by name,
            // so the position has no effect on reading.
            this.WriteNonEmpty(writer, overlay.Style);

            if (!string.IsNullOrEmpty(overlay.Field))
                writer.WriteElementString("Field", overlay.Field);
            // The value is written through ToString, so a number and a text value look the same in
            // the markup. The reader turns it back into a double whenever it parses as one.
            if (overlay.Value != null)
                writer.WriteElementString("Value", overlay.Value.ToString());
            if (!string.IsNullOrEmpty(overlay.LegendLabel))
                writer.WriteElementString("LegendText", overlay.LegendLabel);
            if (overlay.Axis != Manager2.Defaults.OverlayAxisDefault)
                writer.WriteElementString("Axis", overlay.Axis.ToString());
            if (overlay.DetailLevel != Manager2.Defaults.OverlayDetailLevelDefault)
                writer.WriteElementString("DetailLevel", overlay.DetailLevel.ToString());
            if (overlay.AggregateType != Manager2.Defaults.OverlayReferenceLineAggregateTypeDefault)
                writer.WriteElementString("AggregateType", overlay.AggregateType.ToString());
            // Start and End are written with the invariant culture, which the reader also uses to
            // parse them.
            if (overlay.Start != Manager2.Defaults.OverlayStartEndDefault)
                writer.WriteElementString("Start", XmlConvert.ToString(overlay.Start));
            if (overlay.End != Manager2.Defaults.OverlayStartEndDefault)
                writer.WriteElementString("End", XmlConvert.ToString(overlay.End));
            // Order and Period share one configured default and are written with ToString.
            if (overlay.Order != Manager2.Defaults.OverlayOrderPeriodDefault)
                writer.WriteElementString("Order", overlay.Order.ToString());
            if (overlay.Period != Manager2.Defaults.OverlayOrderPeriodDefault)
                writer.WriteElementString("Period", overlay.Period.ToString());
            if (overlay.ForwardForecastPeriod != Manager2.Defaults.OverlayForecastPeriodDefault)
                writer.WriteElementString("ForwardForecastPeriod", overlay.ForwardForecastPeriod.ToString());
            if (overlay.BackwardForecastPeriod != Manager2.Defaults.OverlayForecastPeriodDefault)
                writer.WriteElementString("BackwardForecastPeriod", overlay.BackwardForecastPeriod.ToString());
            // Intercept is nullable, and any value including 0 is written.
            if (overlay.Intercept.HasValue)
                writer.WriteElementString("Intercept", XmlConvert.ToString(overlay.Intercept.Value));
            writer.WriteEndElement();
        }

        /// <summary>
        /// A pointer writes End only when it has text, and each needle width only when it is not
        /// zero.
        /// </summary>
        private void Serialize(Pointer pointer, XmlWriter writer)
        {
            // A null pointer writes nothing.
            if (pointer == null) return;
            writer.WriteStartElement("Pointer");
            this.WriteNonEmpty(writer, pointer.Style);
            // End is written only when it is not null and not the empty string, using ToString on
            // the expression.
            if (pointer.End != null && !pointer.End.IsEmptyString)

                writer.WriteElementString("End", pointer.End.ToString());

            // Each needle width is written with Length.ToString, which the reader casts back to
            // Length.
            if (!pointer.NeedlePinWidth.IsZero)
                writer.WriteElementString("NeedlePinWidth", pointer.NeedlePinWidth.ToString());
            if (!pointer.NeedleWidth.IsZero)
                writer.WriteElementString("NeedleWidth", pointer.NeedleWidth.ToString());
            writer.WriteEndElement();
        }

        private void Serialize(CustomLabel label, XmlWriter writer)
        {
            // A null label writes nothing.
            if (label == null) return;
            writer.WriteStartElement("CustomLabel");
            this.WriteNonEmpty(writer, label.Style);
            // Offsets that are undefined or zero are left out, so reading back leaves them at the
            // model default.
            if (!label.OffsetX.IsUndefined && !label.OffsetX.IsZero)
                writer.WriteElementString("OffsetX", label.OffsetX.ToString());
            if (!label.OffsetY.IsUndefined && !label.OffsetY.IsZero)
                writer.WriteElementString("OffsetY", label.OffsetY.ToString());
            // Text is written only when it is not null and not empty.
            if (label.Text != null && !label.Text.IsEmptyString)
                writer.WriteElementString("Text", label.Text.ToString());
            writer.WriteEndElement();
        }

        private void Serialize(LegendRangeOption option, XmlWriter writer)
        {
            // Range options are written without a null check, so RangeOptions is expected to hold
            // no null entries.
            writer.WriteStartElement("LegendRange");
            // To is always written, and the reader parses it with the invariant culture.
            writer.WriteElementString("To", XmlConvert.ToString(option.To));
            // Title is written only when it is non-empty.
            if (!string.IsNullOrEmpty(option.Title))
                writer.WriteElementString("Title", option.Title);
            writer.WriteEndElement();
        }

        private void Serialize(RuleProperty prop, XmlWriter writer)
        {
            // Rule properties are written without a null check.
            writer.WriteStartElement("RuleProperty");
            // TargetProperty is always written. Value only appears when non-empty.
            writer.WriteElementString("TargetProperty", prop.TargetProperty.ToString());
            if (!string.IsNullOrEmpty((string)prop.Value))
                writer.WriteElementString("Value", prop.Value.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// The ConnectingLine element is always written. Offset is written only when it is not
        /// zero, and the enum values only when they differ from their defaults.
        /// </summary>
        private void SerializeText(XmlWriter writer, TextConfig text)
        {
            // A null text config writes nothing, and reading back then leaves the plot config's
            // Text as the new config starts it.
            if (text == null) return;

            writer.WriteStartElement("Text");

            // The ConnectingLine wrapper always appears and holds the line style plus an optional
            // LinePosition.
            writer.WriteStartElement("ConnectingLine");
            this.WriteNonEmpty(writer, text.ConnectingLine);
            if (text.LinePosition != default(LinePosition)) writer.WriteElementString("LinePosition", text.LinePosition.ToString());

            writer.WriteEndElement();

            if (Math.Abs(text.Offset) > double.Epsilon)
                writer.WriteElementString("Offset", XmlConvert.ToString(text.Offset));
            // OverlappingLabels and TextPosition are written only when they differ from their enum
            // defaults.
            if (text.OverlappingLabels != default(OverlappingLabels))
                writer.WriteElementString("OverlappingLabels", text.OverlappingLabels.ToString());
            if (text.TextPosition != default(TextPosition))
                writer.WriteElementString("TextPosition", text.TextPosition.ToString());
            if (!string.IsNullOrEmpty(text.Template))
                writer.WriteElementString("Template", text.Template);

            // The text style is written last inside Text.
            this.WriteNonEmpty(writer, text.Style);

            writer.WriteEndElement();
        }

        private void SerializeTooltip(XmlWriter writer, TooltipConfig tooltip)
        {
	        // The Tooltip element is written for any non-null config, and it stays empty when
	        // there is no template.
	        if (tooltip == null) return;

	        writer.WriteStartElement("Tooltip");
	        if (!string.IsNullOrEmpty(tooltip.Template))
		        writer.WriteElementString("Template", tooltip.Template);
	        writer.WriteEndElement();
        }

        private void SerializeAggregateEncoding(ValueAggregateEncoding encoding, string element, XmlWriter writer)
        {
            // A null encoding is skipped. Field is dereferenced below without a check, so each
            // value encoding is expected to have one.
            if (encoding == null) return;

            writer.WriteStartElement(element);
            writer.WriteStartElement("Field");
            // The enum name is written as is, for example "Simple" or "Complex". ReadEncodingField
            // lower-cases it before matching.
            writer.WriteAttributeString("fieldType", encoding.Field.Type.ToString());
            switch (encoding.Field.Type)
            {
                case EncodingField.FieldType.Simple:
                    writer.WriteStartElement("Value");
                    // The cast follows from the Simple field type checked by the switch.
                    foreach (var simpleField in ((SimpleField)encoding.Field).Items)
                    {
	                    // Items with a null Value are skipped entirely, so their captions are not
	                    // written either.
	                    if (simpleField.Value != null)
	                    {
		                    writer.WriteStartElement("FieldItem");
		                    if (!string.IsNullOrEmpty(simpleField.Caption))
		                    {
			                    writer.WriteAttributeString("fieldName", simpleField.Caption);
		                    }
		                    // Text content is the expression string, and the caption goes in the
		                    // fieldName attribute that ReadFieldItems picks up.
		                    writer.WriteString((string)simpleField.Value);
		                    writer.WriteEndElement();
	                    }
                    }
                    // Closes the Value wrapper that ReadEncodingField hands to ReadFieldItems.
                    writer.WriteEndElement();
                    break;
                case EncodingField.FieldType.Complex:
                    writer.WriteStartElement("Subfields");
                    foreach (var complexField in ((ComplexField)encoding.Field).Items)
                    {
	                    writer.WriteStartElement("Subfield");
	                    // Each Subfield writes Name followed by Value. ReadSubfields drops any
	                    // entry whose Name or Value is empty, so such entries do not survive a
	                    // round trip.
	                    writer.WriteElementString("Name", complexField.Key);
	                    writer.WriteStartElement("Value");
	                    if (!string.IsNullOrEmpty(complexField.Value.Caption))
	                    {
		                    writer.WriteAttributeString("fieldName", complexField.Value.Caption);
	                    }
	                    // The expression text becomes the Value content, and its caption goes in
	                    // the fieldName attribute that ReadSubfields reads before the text.
	                    writer.WriteString((string)complexField.Value.Value);
	                    writer.WriteEndElement();
	                    writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    break;
            }

            // Closes Field. Aggregate follows as a sibling of Field inside the encoding element.
            writer.WriteEndElement();

            // Aggregate is left out at the enum default. The Values reader starts each encoding
            // fresh and does not set Aggregate when the element is absent.
            if (encoding.Aggregate != default(AggregateType))
                writer.WriteElementString("Aggregate", encoding.Aggregate.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Text encodings always write Target, even at its default. Aggregate is omitted when it is
        /// the type default.
        /// </summary>
        private void SerializeTextEncoding(ValueAggregateEncoding.TextAggregateEncoding encoding, string element, XmlWriter writer)
        {
            // A null text encoding is skipped, and its Field is used below without a null check.
            if (encoding == null) return;

            writer.WriteStartElement(element);
            writer.WriteStartElement("Field");
            writer.WriteStartElement("Value");
            // Unlike SerializeEncoding, this loop writes captions as fieldName attributes, which
            // ReadTextField reads back through ReadFieldItems.
            foreach (var item in encoding.Field.Items)
            {
	            if (item.Value != null)
	            {
		            writer.WriteStartElement("FieldItem");
		            if (!string.IsNullOrEmpty(item.Caption))
		            {
			            writer.WriteAttributeString("fieldName", item.Caption);
		            }
		            writer.WriteString((string)item.Value);
		            writer.WriteEndElement();
	            }
            }
            writer.WriteEndElement();
            writer.WriteEndElement();

            if (encoding.Aggregate != default(AggregateType))
                writer.WriteElementString("Aggregate", encoding.Aggregate.ToString());

            // Target is written after Aggregate, unconditionally.
            writer.WriteElementString("Target", encoding.Target.ToString());

            writer.WriteEndElement();
        }

        private void SerializeEncoding(ValueAggregateEncoding.Encoding encoding, string element, XmlWriter writer)
        {
            // A null encoding writes nothing, so a plot without a Category, Color, Shape or Size
            // omits that element.
            if (encoding == null) return;

            writer.WriteStartElement(element);
            writer.WriteStartElement("Field");
            writer.WriteStartElement("Value");
            // Every item is written through WriteValue with IsExpressionNotNull, so items with a
            // null expression are left out.
            foreach (var item in encoding.Field.Items)
            {
                // Only the expression is written for these encodings, without a fieldName
                // attribute. Captions are therefore not kept for category, detail and aggregate
                // fields.
                ReportElementSerializer<Chart>.WriteValue(writer, XName.Get("FieldItem"), item.Value,
                    ReportElementSerializer<Chart>.IsExpressionNotNull);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();

            // These type tests are independent, so an encoding that matches more than one type
            // writes each matching group of elements.
            if (encoding is ValueAggregateEncoding.AggregateEncoding aggregateEncoding)
            {
                // Aggregate is always written for Color, Shape and Size, so their List default
                // survives a round trip. Value and text encodings omit the type default.
                writer.WriteElementString("Aggregate", aggregateEncoding.Aggregate.ToString());
                this.WriteNonEmpty(writer, aggregateEncoding.Action);
            }

            // Detail-only elements are written only for DetailEncoding instances, each when it
            // differs from its default.
            if (encoding is ValueAggregateEncoding.DetailEncoding detailEncoding)
            {
                if (detailEncoding.Group != default(ValueAggregateEncoding.DetailEncoding.GroupType))
                    writer.WriteElementString("Group", detailEncoding.Group.ToString());
                if (detailEncoding.ExcludeNulls)
                    writer.WriteElementString("ExcludeNulls", XmlConvert.ToString(detailEncoding.ExcludeNulls));
                if (detailEncoding.Sort != default(SortType))
                    writer.WriteElementString("Sort", detailEncoding.Sort.ToString());
                // SortingField is written whenever it is not null.
                ReportElementSerializer<Chart>.WriteValue(writer, XName.Get("SortingField"), detailEncoding.SortingField,
                    ReportElementSerializer<Chart>.IsExpressionNotNull);
                if (detailEncoding.SortingAggregate != default(AggregateType))
                    writer.WriteElementString("SortingAggregate", detailEncoding.SortingAggregate.ToString());
            }

            // A category encoding writes only its sort settings, with no Group or ExcludeNulls.
            if (encoding is ValueAggregateEncoding.CategoryEncoding categoryEncoding)
            {
                if (categoryEncoding.Sort != default(SortType))
                    writer.WriteElementString("Sort", categoryEncoding.Sort.ToString());
                ReportElementSerializer<Chart>.WriteValue(writer, XName.Get("SortingField"), categoryEncoding.SortingField,
                    ReportElementSerializer<Chart>.IsExpressionNotNull);
                if (categoryEncoding.SortingAggregate != default(AggregateType))
                    writer.WriteElementString("SortingAggregate", categoryEncoding.SortingAggregate.ToString());
            }
            // Closes the element named by the element argument.
            writer.WriteEndElement();
        }

        private void SerializeSymbol(XmlWriter writer, Style style, bool visible, SymbolShape shape)
        {
            // The Symbols element is always written, so every saved plot config has one.
            writer.WriteStartElement("Symbols");
            this.WriteNonEmpty(writer, style);

            if (visible)
                writer.WriteElementString("Visible", XmlConvert.ToString(visible));
            // Shape is written only when it is not the enum default, and the reader's Shape case
            // restores it.
            if (shape != default(SymbolShape))
                writer.WriteElementString("Shape", shape.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// A null header or footer writes nothing. HAlign defaults to the enum default and VAlign
        /// to Middle, so those values are left out.
        /// </summary>
        private void WriteHeaderFooter(XmlWriter writer, HeaderFooterOption option, string key)
        {
            // Header and footer share this writer, and key supplies the element name.
            if (option != null)
            {
                writer.WriteStartElement(key);
                // The box style comes first, then the Text wrapper, which appears only when
                // TextStyle is not null.
                this.WriteNonEmpty(writer, option.Style);
                SerializeTextStyle(writer, option.TextStyle, "Text");
                if (option.HAlign != default(HAlign)) writer.WriteElementString("HAlign", option.HAlign.ToString());
                // VAlign is compared with Middle, not with the enum default.
                if (option.VAlign != VAlign.Middle) writer.WriteElementString("VAlign", option.VAlign.ToString());
                // DefaultTitle is what gets written, while the reader fills Title.
                ReportElementSerializer<Chart>.WriteValue(writer, XName.Get("Title"), option.DefaultTitle,
                    ReportElementSerializer<Chart>.IsNotNullOrEmptyExpression); 
                // Height is written whenever set and not NaN. There is no default value to compare
                // with.
                if (option.Height.HasValue && !double.IsNaN(option.Height.Value))
                    writer.WriteElementString("Height", XmlConvert.ToString(option.Height.Value));
                // Closes the Header or Footer element.
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Always writes the element, even when both style and caption are empty.
        /// </summary>
        private void SerializeTitle(XmlWriter writer, Style style, ExpressionInfo title, string key)
        {
            // Used for axis and local legend titles. The Caption element appears only when the
            // title is not null or empty.
            writer.WriteStartElement(key);
            this.WriteNonEmpty(writer, style);
            ReportElementSerializer<Chart>.WriteValue(writer, XName.Get("Caption"), title,
                ReportElementSerializer<Chart>.IsNotNullOrEmptyExpression);
            writer.WriteEndElement();
        }

        /// <summary>
        /// A null style writes nothing, not even the wrapping element.
        /// </summary>
        private void SerializeTextStyle(XmlWriter writer, Style style, string key)
        {
            // Used for Text wrappers on headers, footers and legends, and for the chart legend's
            // Title.
            if (style != null)
            {
                writer.WriteStartElement(key);
                this.WriteNonEmpty(writer, style);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Visible is written only when it differs from defaultValue. With a default of true, that
        /// means only when the item is hidden.
        /// </summary>
        private void SerializeLineStyle(XmlWriter writer, Style style, bool visible, string key, bool defaultValue = false)
        {
            // The wrapper is always written, even when style is null and Visible matches its
            // default.
            writer.WriteStartElement(key);
            this.WriteNonEmpty(writer, style);

            // The reader starts from the model's own default, so the defaultValue passed here has
            // to match it, or the value changes on a round trip.
            if (visible != defaultValue)
                writer.WriteElementString("Visible", XmlConvert.ToString(visible));

            writer.WriteEndElement();
        }

        private void SerializeParameters(XmlWriter writer, Style style, TickMark tickMark, ExpressionInfo size, string key)
        {
            // Used for the MajorTicks and MinorTicks wrappers, which are always written.
            writer.WriteStartElement(key);

            this.WriteNonEmpty(writer, style);

            // Outside is the default tick mark and is left out.
            if (tickMark != TickMark.Outside)
                writer.WriteElementString("TickMark", tickMark.ToString());
            // Size is written whenever the expression is not null, so an empty size still produces
            // an element.
            ReportElementSerializer<Chart>.WriteValue(writer, XName.Get("Size"), size,
                ReportElementSerializer<Chart>.IsExpressionNotNull);

            // Closes the tick wrapper named by key.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Handles the children of the chart-wide Legend. Title only takes a Style, and unknown
        /// children return false for the caller to handle.
        /// </summary>
        private bool ReadGlobalLegendChild(GlobalLegendOption legend, RdlXmlReader rdr, ReportElementSerializer<Chart> s)
        {
            // The cases follow what SerializeGlobalLegend writes: Style, Text, Title, Hidden,
            // Orientation, Position and Wrapping.
            switch (rdr.LocalName)
            {
                case "Position":
                    // Position is written only when it is not Right.
                    legend.Position = ReaderExtensions.ReadEnum<Position>(rdr, legend.Position, false);
                    break;
                case "Style":
                    legend.Style = s.ReadSurrogateNamed<Style>("Style", rdr);
                    break;
                case "Text":
                    // Only a Style child inside Text is used for the chart legend.
                    ReadElementWithHandler(rdr, "Text", () =>
                        {
                            if (rdr.LocalName == "Style")
                            {
                                legend.TextStyle = s.ReadSurrogateNamed<Style>("Style", rdr);
                            }
                        }
                    );
                    break;
                case "Title":
                    // Any Caption inside Title is ignored, so the chart legend keeps no title
                    // text.
                    ReadElementWithHandler(rdr, "Title", () =>
                        {
                            if (rdr.LocalName == "Style")
                            {
                                legend.TitleStyle = s.ReadSurrogateNamed<Style>("Style", rdr);
                            }
                        }
                    );
                    break;
                case "Hidden":
                    // Hidden is written only when true.
                    legend.Hidden = ReaderExtensions.Read(rdr, legend.Hidden);
                    break;
                case "Orientation":
                    legend.Orientation = ReaderExtensions.ReadEnum<Orientation>(rdr, legend.Orientation, false);
                    break;
                case "Wrapping":
                    // Handles the Wrapping element, which SerializeGlobalLegend writes only when
                    // it is false.
                    legend.Wrapping = ReaderExtensions.Read(rdr, legend.Wrapping);
                    break;
                default:
                    // Unknown legend children are left to ReadItemProperties.
                    return false;
            }

            return true;
        }
    }
}
