/*
 * Reads a chart element of an RDL report, tree by tree, into a Chart model and can also hand the
 * result to a transformer. ImportChartElement is the entry point; it passes ReadChartElement to
 * the base machinery as the callback for each child element. Each Read* helper builds one part of
 * the chart: hierarchies and members, series and data points, areas and axes, legends, titles and
 * palette colours. Every callback returns true for a child it consumed and false otherwise. The
 * converted item is kept in a field on the importer between calls, so a caller reads ConvertedItem
 * after importing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using GrapeCity.ActiveReports.Import.Models;
using GrapeCity.ActiveReports.Rdl.Import;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Tools.ReportUpgrade;
using GrapeCity.Enterprise.Data.Expressions;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;
using CustomPaletteColorsCollection = GrapeCity.ActiveReports.PageReportModel.CustomPaletteColorsCollection;
using DataElementOutput = GrapeCity.ActiveReports.PageReportModel.DataElementOutput;
using Grouping = GrapeCity.ActiveReports.PageReportModel.Grouping;
using PageBreak = GrapeCity.ActiveReports.PageReportModel.PageBreak;
using SortByDirection = GrapeCity.ActiveReports.PageReportModel.SortByDirection;
using Style = GrapeCity.ActiveReports.PageReportModel.Style;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    /// <summary>
    /// Chart importer that fills the Chart model from XML and, when the options ask for it, keeps a
    /// transformed copy of the chart in ConvertedItem.
    /// </summary>
    internal sealed class ChartImporter
        : DataRegionSerializer<Chart>
        , IReportItemConverter
    {
        /// <summary>
        /// Holds the result of the last conversion; it is written only when ConvertToDV is on, so
        /// with the option off it keeps whatever value it had before.
        /// </summary>
        private GrapeCity.ActiveReports.PageReportModel.ReportItem convertedItem;
        /// <summary>
        /// Options given at construction; only ConvertToDV is read here, after each chart has been
        /// read.
        /// </summary>
        private GrapeCity.ActiveReports.Rdl.Import.ChartImportOptions importOptions;

        /// <summary>
        /// Read by callers after ImportChartElement; it can be null when no transformer exists for
        /// the chart.
        /// </summary>
        public GrapeCity.ActiveReports.PageReportModel.ReportItem ConvertedItem
        {
            get { return convertedItem; }
            set { convertedItem = value; }
        }

        /// <summary>
        /// Passes the fixed name "Chart" to the base together with the manager, and stores the
        /// options for later use in ImportChartElement.
        /// </summary>
        public ChartImporter(ImportManager manager, ChartImportOptions options) : base(manager, "Chart")
        {
            importOptions = options;
        }

        /// <summary>
        /// Reads the whole chart first, then converts it. The order matters because the transformer
        /// must see the fully populated chart.
        /// </summary>
        protected override void ImportChartElement(RdlXmlReader a, Chart b)
        {
            // ReadChartElement is tried for each child, and ElementReader<Chart>.blo is handed
            // over as the second delegate.
            this.blu(a, b, ReadChartElement, ElementReader<Chart>.blo);
            if (importOptions.ConvertToDV)
            {
                // The null-conditional call means a chart type with no transformer sets
                // ConvertedItem to null rather than throwing.
                ConvertedItem = ReportItemTransformersFactory.GetTransformer(b)?.TransformReportItem(b);
            }
        }

        /// <summary>
        /// Dispatches one child element of the chart by its local name; a false return leaves the
        /// element to the caller.
        /// </summary>
        private bool ReadChartElement(Chart a, RdlXmlReader b, ElementReader<Chart> c)
        {
            // Shared data-region properties are tried before the chart-specific names, so a name
            // the data region handles never reaches the switch below.
            if (DataRegionSerializer<Chart>.TryReadDataRegionProperty(a, b, c)) return true;
            switch (b.LocalName)
            {
                case "ChartCategoryHierarchy":
                    // A fresh ChartHierarchy replaces any earlier one, and only its ChartMembers
                    // child is consumed; every other child is reported as unhandled.
                    a.ChartCategoryHierarchy = c.blu<ChartHierarchy>(b, new ChartHierarchy(), (a2, b2, c2) =>
                    {
                        if (b2.LocalName == "ChartMembers")
                        {
                            a2.ChartMembers.AddRange(ReadChartMembers(b2));
                            return true;
                        }
                        return false;
                    });
                    break;
                case "ChartSeriesHierarchy":
                    a.ChartSeriesHierarchy = c.blu<ChartHierarchy>(b, new ChartHierarchy(), (a2, b2, c2) =>
                    {
                        if (b2.LocalName == "ChartMembers")
                        {
                            a2.ChartMembers.AddRange(ReadChartMembers(b2));
                            return true;
                        }
                        return false;
                    });
                    break;
                case "ChartData":
                    // A throwaway object is the read target because the series go straight into
                    // the chart's existing ChartData collection rather than into a new container.
                    c.blu<object>(b, new object(), (a2, b2, c2) =>
                    {
                        if (b2.LocalName == "ChartSeriesCollection")
                        {
                            a.ChartData.ChartSeriesCollection.AddRange(ReadChartSeries(b2));
                            return true;
                        }
                        return false;
                    });
                    break;
                case "ChartAreas":
                    a.ChartAreas.AddRange(ReadChartAreas(b));
                    break;
                case "Palette":
                    // The palette text is cast to an expression as read, with no check on its
                    // value.
                    a.Palette = (ExpressionInfo) b.ReadString();
                    break;
                case "ChartCustomPaletteColors":
                    a.CustomPaletteColors.AddRange(ReadCustomPaletteColors(b));
                    break;
                case "Title":
                    // The single Title also goes into ChartTitles, so code that reads only
                    // ChartTitles still sees it.
                    a.Title = ReadTitle(b);
                    a.ChartTitles.Add(a.Title);
                    break;
                case "ChartTitles":
                    a.ChartTitles.AddRange(ReadChartTitles(b));
                    // The first title in the list becomes Title. If a Title element came earlier,
                    // it sits at index 0; for example, a Title followed by two ChartTitle entries
                    // gives three ChartTitles, and Title stays the first one.
                    if (a.ChartTitles.Count > 0)
                    {
                        a.Title = a.ChartTitles[0];
                    }

                    break;
                case "ChartLegends":
                    a.Legends.AddRange(ReadChartLegends(b));
                    break;
                case "ChartNoDataMessage":
                    // The no-data message reuses the title reader, so it has the same Position,
                    // TextAlign, Style and Caption fields.
                    a.ChartNoDataMessage = ReadTitle(b);
                    break;
                case "PageBreak":
                    a.PageBreak = c.blh<PageBreak>(b);
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Collects every ChartTitle entry into a new collection; each entry accepts Position,
        /// TextAlign, Style and Caption.
        /// </summary>
        private ICollection<Title> ReadChartTitles(RdlXmlReader a)
        {
            // bmd gets a new collection, the item element name and a per-item callback; the
            // callback returns false for child names it does not know.
            return this.bmd(a, new Collection<Title>(), "ChartTitle", (a2, b, c) =>
            {
                string d = a.LocalName;
                switch (d)
                {
                    case "Position":
                        a2.Position = ElementReader<Chart>.blr(b);
                        break;
                    case "TextAlign":
                        a2.TextAlign = ElementReader<Chart>.blr(b);
                        break;
                    case "Style":
                        a2.Style = c.blh<Style>(b);
                        break;
                    case "Caption":
                        a2.Caption = ElementReader<Chart>.blr(b);
                        break;
                    default:
                        return false;
                }

                return true;
            });
        }

        /// <summary>
        /// Recurses through nested ChartMembers, so the member tree in the model has the same depth
        /// as the XML nesting.
        /// </summary>
        private ICollection<ChartMember> ReadChartMembers(RdlXmlReader a)
        {
            return this.bmd(a, new Collection<ChartMember>(), "ChartMember", (a2, b, c) =>
            {
                switch (b.LocalName)
                {
                    case "Group":
                        a2.Grouping = c.blh<Grouping>(b);
                        break;
                    case "SortExpressions":
                        a2.SortExpressions.AddRange(ReadSortExpressions(b));
                        break;
                    case "ChartMembers":
                        // The recursive call builds a new collection for each nested level and
                        // appends it to the parent member's own ChartMembers.
                        a2.ChartMembers.AddRange(ReadChartMembers(b));
                        break;
                    case "Label":
                        a2.Label = ElementReader<Chart>.blr(b);
                        break;
                    default:
                        return false;
                }

                return true;
            });
        }

        /// <summary>
        /// Reads the sort keys of a chart member. Value is read as an expression and Direction as a
        /// SortByDirection enum.
        /// </summary>
        private ICollection<SortExpression> ReadSortExpressions(RdlXmlReader a)
        {
            return this.bmd(a, new Collection<SortExpression>(), "SortExpression", (a2, b, c) =>
            {
                switch (b.LocalName)
                {
                    case "Value":
                        a2.Value = ElementReader<Chart>.blr(b);
                        break;
                    case "Direction":
                        // The member's current Direction is passed in along with the reader.
                        a2.Direction = ReaderExtensions.ReadEnum<SortByDirection>(b, a2.Direction);
                        break;
                    default:
                        return false;
                }

                return true;
            });
        }

        /// <summary>
        /// Reads each ChartLegend; the extra delegate copies the Name attribute of the ChartLegend
        /// element onto the legend.
        /// </summary>
        private ICollection<ChartLegend> ReadChartLegends(RdlXmlReader a)
        {
            return this.bmd(a, new Collection<ChartLegend>(), "ChartLegend", (a2, b, c) =>
            {
                switch (b.LocalName)
                {
                    case "Hidden":
                        a2.Hidden = ElementReader<Chart>.blr(b);
                        break;
                    case "Style":
                        a2.Style = c.blh<Style>(b);
                        break;
                    case "Position":
                        // Position is kept as a plain string, while Hidden and MaxAutoSize go
                        // through the expression reader.
                        a2.Position = b.ReadString();
                        break;
                    case "ChartLegendTitle":
                        // The legend title uses the same reader as chart titles.
                        a2.Title = ReadTitle(b);
                        break;
                    case "MaxAutoSize":
                        a2.MaxAutoSize = ElementReader<Chart>.blr(b);
                        break;
                    default:
                        return false;
                }

                return true;
            }, (a2, b) => { a2.Name = b.GetAttribute("Name"); }, true);
        }

        /// <summary>
        /// Builds one Title from a single element. It is shared by chart titles, legend titles,
        /// axis titles and the no-data message.
        /// </summary>
        private Title ReadTitle(RdlXmlReader a)
        {
            return this.blu(a, new Title(), (a2, b, c) =>
            {
                string d = a.LocalName;
                switch (d)
                {
                    case "Position":
                        a2.Position = ElementReader<Chart>.blr(b);
                        break;
                    case "TextAlign":
                        a2.TextAlign = ElementReader<Chart>.blr(b);
                        break;
                    case "Style":
                        a2.Style = c.blh<Style>(b);
                        break;
                    case "Caption":
                        a2.Caption = ElementReader<Chart>.blr(b);
                        break;
                    default:
                        return false;
                }

                return true;
            });
        }

        /// <summary>
        /// Reads the chart areas; each area collects category and value axes through one shared
        /// axis reader. No name delegate is passed here, so areas take no Name attribute.
        /// </summary>
        private ICollection<ChartArea> ReadChartAreas(RdlXmlReader a)
        {
            return this.bmd(a, new Collection<ChartArea>(), "ChartArea", (a2, b, c) =>
            {
                switch (b.LocalName)
                {
                    case "Style":
                        a2.Style = c.blh<Style>(b);
                        break;
                    case "ChartCategoryAxes":
                        // Category and value axes are both appended rather than replaced, so
                        // repeated axis lists in one area add up.
                        a2.CategoryAxes.AddRange(ReadChartAxes(b));
                        break;
                    case "ChartValueAxes":
                        a2.ValueAxes.AddRange(ReadChartAxes(b));
                        break;
                    default:
                        return false;
                }

                return true;
            }, null, true);
        }

        /// <summary>
        /// Walks the reader by hand instead of using the element helpers, turning the text of each
        /// colour entry into an expression.
        /// </summary>
        private CustomPaletteColorsCollection ReadCustomPaletteColors(RdlXmlReader a)
        {
            CustomPaletteColorsCollection result = new CustomPaletteColorsCollection();
            // The container's own name is saved so the outer loop can stop at its matching end
            // tag.
            string m = a.LocalName;
            // An empty ChartCustomPaletteColors yields an empty collection.
            if (a.IsEmptyElement)
            {
                return result;
            }

            // The outer loop runs until the container's end tag or the end of input.
            while (a.Read())
            {
                // A self-closing colour element holds no text, adds nothing and is passed over.
                if (a.IsEmptyElement)
                {
                    continue;
                }

                // Any child start element opens the inner loop, not only ChartCustomPaletteColor
                // ones.
                if (a.NodeType == System.Xml.XmlNodeType.Element)
                {
                    // Collects text until the end tag of a ChartCustomPaletteColor. For example,
                    // two entries holding Red and Blue give two expressions, in document order.
                    while (a.Read())
                    {
                        if (a.NodeType == System.Xml.XmlNodeType.EndElement && a.LocalName == "ChartCustomPaletteColor")
                        {
                            break;
                        }

                        if (a.NodeType == System.Xml.XmlNodeType.Text)
                        {
                            // Each text node becomes its own DiscreteDataset expression, so text
                            // split across several text nodes yields several entries.
                            ExpressionInfo expression = ExpressionInfo.FromString(a.Value, ExpressionResultType.DiscreteDataset);
                            result.Add(expression);
                        }
                    }

                    continue;
                }

                // Stops at the container's end tag; the reader is left on that end tag.
                if (a.NodeType == System.Xml.XmlNodeType.EndElement && a.LocalName == m)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads each ChartAxis with its Name attribute; both major and minor grid lines share one
        /// reader, and so do both tick-mark kinds.
        /// </summary>
        private IEnumerable<ChartAxis> ReadChartAxes(RdlXmlReader a)
        {
            return this.bmd(a, new Collection<ChartAxis>(), "ChartAxis", (a2, b, c) =>
            {
                string d = b.LocalName;
                switch (d)
                {
                    case "ChartAxisTitle":
                        a2.Title = ReadTitle(b);
                        break;
                    case "Style":
                        a2.Style = c.blh<Style>(b);
                        break;
                    case "Visible":
                        a2.Visible = ElementReader<Chart>.blr(a);
                        break;
                    case "Angle":
                        a2.LabelsAngle = ElementReader<Chart>.blr(a);
                        break;
                    case "Reverse":
                        a2.Reverse = ElementReader<Chart>.blr(a);
                        break;
                    case "Minimum":
                        // Minimum, Maximum and CrossAt are parsed from the raw string as
                        // DiscreteDataset expressions instead of going through blr.
                        a2.Min = ExpressionInfo.FromString(b.ReadString(), ExpressionResultType.DiscreteDataset);
                        break;
                    case "Maximum":
                        a2.Max = ExpressionInfo.FromString(b.ReadString(), ExpressionResultType.DiscreteDataset);
                        break;
                    case "Interval":
                        a2.Interval = ElementReader<Chart>.blr(a);
                        break;
                    case "CrossAt":
                        a2.CrossAt = ExpressionInfo.FromString(b.ReadString(), ExpressionResultType.DiscreteDataset);
                        break;
                    case "HideLabels":
                        a2.HideLabels = ElementReader<Chart>.blr(a);
                        break;
                    case "LogBase":
                        a2.LogBase = ElementReader<Chart>.blr(a);
                        break;
                    case "LogScale":
                        a2.LogScale = ElementReader<Chart>.blr(a);
                        break;
                    case "Location":
                        // Location is kept as the raw string.
                        a2.Location = b.ReadString();
                        break;
                    case "ChartMajorGridLines":
                        a2.MajorGridLines = ReadGridLines(b);
                        break;
                    case "ChartMajorTickMarks":
                        a2.MajorTickMarks = ReadTickMarks(b);
                        break;
                    case "ChartMinorGridLines":
                        a2.MinorGridLines = ReadGridLines(b);
                        break;
                    case "ChartMinorTickMarks":
                        a2.MinorTickMarks = ReadTickMarks(b);
                        break;
                    default:
                        return false;
                }

                return true;
            }, (a2, b) => { a2.Name = b.GetAttribute("Name"); }, true);
        }

        /// <summary>
        /// Reads one grid-line element into a new GridLines object with Enabled, Interval and
        /// Style.
        /// </summary>
        private GridLines ReadGridLines(RdlXmlReader a)
        {
            return this.blu(a, new GridLines(), (a2, b, c) =>
            {
                string d = b.LocalName;
                switch (d)
                {
                    case "Enabled":
                        a2.Enabled = ElementReader<Chart>.blr(a);
                        break;
                    case "Interval":
                        a2.Interval = ElementReader<Chart>.blr(a);
                        break;
                    case "Style":
                        a2.Style = c.blh<Style>(b);
                        break;
                    default:
                        return false;
                }

                return true;
            });
        }

        /// <summary>
        /// Reads one tick-mark element; each case returns at once instead of breaking out of the
        /// switch.
        /// </summary>
        private TickMarks ReadTickMarks(RdlXmlReader a)
        {
            return this.blu(a, new TickMarks(), (a2, b, c) =>
            {
                switch (b.LocalName)
                {
                    case "Type":
                        a2.Type = ElementReader<Chart>.blr(a);
                        return true;
                    case "Length":
                        a2.Length = ElementReader<Chart>.blr(a);
                        return true;
                    case "Enabled":
                        a2.Enabled = ElementReader<Chart>.blr(a);
                        return true;
                    case "Style":
                        a2.Style = c.blh<Style>(b);
                        return true;
                    default:
                        return false;
                }
            });
        }

        /// <summary>
        /// Reads each ChartSeries with its Name attribute, along with its type, axis names, legend
        /// entry and data points.
        /// </summary>
        private ICollection<ChartSeries> ReadChartSeries(RdlXmlReader a)
        {
            return this.bmd(a, new Collection<ChartSeries>(), "ChartSeries", (a2, b, c) =>
            {
                switch (b.LocalName)
                {
                    case "Type":
                        // Type and Subtype are plain strings, kept as read and not parsed as
                        // expressions.
                        a2.Type = b.ReadString();
                        break;
                    case "Subtype":
                        a2.Subtype = b.ReadString();
                        break;
                    case "ValueAxisName":
                        a2.ValueAxisName = b.ReadString();
                        break;
                    case "CategoryAxisName":
                        a2.CategoryAxisName = b.ReadString();
                        break;
                    case "Hidden":
                        a2.Visible = ElementReader<Chart>.blr(b);
                        break;
                    case "ChartItemInLegend":
                        // The legend-entry callback returns true for every child, including names
                        // it does not set, so no child of ChartItemInLegend is reported as
                        // unhandled.
                        a2.ChartItemInLegend = c.blu(b, new ChartItemInLegend(), (a3, b2, c2) =>
                        {
                            string d = b.LocalName;
                            switch (d)
                            {
                                case "LegendText":
                                    a3.LegendText = ElementReader<Chart>.blr(b2);
                                    break;
                                case "Hidden":
                                    a3.Hidden = ElementReader<Chart>.blr(b2);
                                    break;
                            }

                            return true;
                        });
                        break;
                    case "ChartDataPoints":
                        // Data points are appended, so several ChartDataPoints blocks in one
                        // series add up.
                        a2.DataPoints.AddRange(ReadDataPoints(b));
                        break;
                    default:
                        return false;
                }

                return true;
            }, (a2, b) => { a2.Name = b.GetAttribute("Name"); }, true);
        }

        /// <summary>
        /// Scans the children of an ActionInfo element and returns the first Action found, read by
        /// the element reader.
        /// </summary>
        private Action ReadAction(RdlXmlReader a, ElementReader<Chart> b)
        {
            // Saves the container's name so the scan ends at its own end tag.
            string m = a.LocalName;
            while (a.Read())
            {
                if (a.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (a.LocalName == "Action")
                    {
                        // Returns as soon as the Action is read, without reading on to the
                        // ActionInfo end tag.
                        return b.blh<Action>(a);
                    }
                }
                else if (a.NodeType == System.Xml.XmlNodeType.EndElement && a.LocalName == m)
                {
                    break;
                }
            }

            // When no Action child appears before the end tag, an empty Action is returned, so the
            // data point never gets null here.
            return new Action();
        }

        /// <summary>
        /// Reads each ChartDataPoint. Unlike bmd, the bme callback receives the element reader and
        /// builds the DataPoint itself with blu.
        /// </summary>
        private ICollection<DataPoint> ReadDataPoints(RdlXmlReader a)
        {
            return this.bme(a, new Collection<DataPoint>(), "ChartDataPoint", (a2, r) =>
            {
                return r.blu(a2, new DataPoint(), (a3, b, c) =>
                {
                    string d = a2.LocalName;
                    switch (d)
                    {
                        case "DataElementOutput":
                            // The point's current DataElementOutput value is passed to ReadEnum
                            // along with the reader.
                            a3.DataElementOutput = ReaderExtensions.ReadEnum<DataElementOutput>(a2, a3.DataElementOutput);
                            break;
                        case "ChartItemInLegend":
                            // The same legend-entry shape as on series; its callback also treats
                            // every child as handled.
                            a3.ChartItemInLegend = c.blu(a2, new ChartItemInLegend(), (a4, b2, c2) =>
                            {
                                string d2 = b2.LocalName;
                                switch (d2)
                                {
                                    case "LegendText":
                                        a4.LegendText = ElementReader<Chart>.blr(b2);
                                        break;
                                    case "Hidden":
                                        a4.Hidden = ElementReader<Chart>.blr(b2);
                                        break;
                                }

                                return true;
                            });
                            break;
                        case "ActionInfo":
                            // The element reader is passed on so ReadAction can read the nested
                            // Action with it.
                            a3.Action = ReadAction(a2, c);
                            break;
                        case "DataElementName":
                            a3.DataElementName = a2.ReadString();
                            break;
                        case "ChartDataPointValues":
                            // Reads the point's values: X, Y, High, Low, Mean, Median, Start, End
                            // and Size, each as an expression.
                            a3.ChartDataPointValues = c.blu(a2, new DataPointValue(), (a4, b2, c2) =>
                            {
                                string d2 = a2.LocalName;
                                switch (d2)
                                {
                                    case "X":
                                        a4.X = ElementReader<Chart>.blr(a2);
                                        break;
                                    case "Y":
                                        a4.Y = ElementReader<Chart>.blr(a2);
                                        break;
                                    case "High":
                                        a4.High = ElementReader<Chart>.blr(a2);
                                        break;
                                    case "Low":
                                        a4.Low = ElementReader<Chart>.blr(a2);
                                        break;
                                    case "Mean":
                                        a4.Mean = ElementReader<Chart>.blr(a2);
                                        break;
                                    case "Median":
                                        a4.Median = ElementReader<Chart>.blr(a2);
                                        break;
                                    case "Start":
                                        a4.Start = ElementReader<Chart>.blr(a2);
                                        break;
                                    case "End":
                                        a4.End = ElementReader<Chart>.blr(a2);
                                        break;
                                    case "Size":
                                        a4.Size = ElementReader<Chart>.blr(a2);
                                        break;
                                    default:
                                        a4 = null;
                                        break;
                                }

                                return true;
                            });
                            break;
                        case "ChartDataLabel":
                            // Label settings and the marker come from their own readers and
                            // replace any earlier value on the point.
                            a3.ChartDataLabel = this.ReadDataLabel(a2);
                            break;
                        case "ChartMarker":
                            a3.Marker = this.ReadMarker(a2);
                            break;
                        case "Style":
                            a3.Style = c.blh<Style>(a2);
                            break;
                        case "ToolTip":
                            a3.ToolTip = ElementReader<Chart>.blr(a2);
                            break;
                        default:
                            return false;
                    }

                    return true;
                });
            });
        }

        /// <summary>
        /// Reads one data label: Visible, Position, Style, Rotation, Label and Tooltip.
        /// </summary>
        private DataLabel ReadDataLabel(RdlXmlReader a)
        {
            return this.blu(a, new DataLabel(), (a2, b, c) =>
            {
                string d = b.LocalName;
                switch (d)
                {
                    case "Visible":
                        a2.Visible = ElementReader<Chart>.blr(b);
                        break;
                    case "Position":
                        a2.Position = ElementReader<Chart>.blr(b);
                        break;
                    case "Style":
                        a2.Style = c.blh<Style>(b);
                        break;
                    case "Rotation":
                        a2.Rotation = ElementReader<Chart>.blr(b);
                        break;
                    case "Label":
                        // The Label element is stored in the Value property of the label.
                        a2.Value = ElementReader<Chart>.blr(b);
                        break;
                    case "Tooltip":
                        a2.Tooltip = ElementReader<Chart>.blr(b);
                        break;
                    default:
                        return false;
                }

                return true;
            });
        }

        /// <summary>
        /// Reads one marker element into a new Marker object with Type, Size and Style.
        /// </summary>
        private Marker ReadMarker(RdlXmlReader a)
        {
            return this.blu(a, new Marker(), (a2, b, c) =>
            {
                string d = b.LocalName;
                switch (d)
                {
                    case "Type":
                        a2.Type = ElementReader<Chart>.blr(b);
                        break;
                    case "Size":
                        a2.Size = ElementReader<Chart>.blr(a);
                        break;
                    case "Style":
                        a2.Style = c.blh<Style>(b);
                        break;
                    default:
                        return false;
                }

                return true;
            });
        }
    }
}
