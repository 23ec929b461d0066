/*
 * Reads an RDL Chart element into a ChartDefinition and, when ChartImportOptions.ConvertToDV is
 * set, passes the finished definition to RdlChartConverter.ConvertToDV and keeps the result in
 * ConvertedItem. ReadProperties2 drives the read. It matches each child element by its local name
 * and hands it to a private reader for hierarchies, series, data points, areas, axes, legends,
 * titles or palette colours. Those readers call one another through the serializer that each
 * callback receives, cast back to ChartImporter. Most readers build their objects through
 * base-class helpers, but ReadRdlChartTitles, ReadRdlChartCustomPaletteColors and ReadRdlAction
 * step through the XmlReader by hand up to their container's end tag. Any attempt to write is
 * refused with NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Import;
using GrapeCity.ActiveReports.Rdl.Tools;
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    /// <summary>
    /// RDL importer.
    /// </summary>
    internal sealed class ChartImporter : DataRegionSerializer<ChartDefinition>, IConvertedItemHolder
    {
        /// <summary>
        /// Converted item.
        /// </summary>
        private ReportItem convertedItem;

        /// <summary>
        /// Converted item.
        /// </summary>
        public ReportItem ConvertedItem
        {
            // Nothing in this class resets the field. An importer reused for several charts with
            // ConvertToDV on therefore returns the conversion of the most recent chart, and one
            // with the option off returns whatever was last assigned, which is null if nothing
            // was.
            get
            {
                return convertedItem;
            }
            // ReadProperties2 assigns the conversion result through this setter. Any other caller
            // can also replace or clear the value between reads.
            set
            {
                convertedItem = value;
            }
        }

        /// <summary>
        /// Set once by the constructor. In this class only ConvertToDV is read from it, at the end
        /// of ReadProperties2, so every chart read by one instance follows the same setting.
        /// </summary>
        private ChartImportOptions importOptions;

        /// <summary>
        /// Initializes a new instance of <see cref='ChartImporter' />.
        /// </summary>
        /// <param name="manager">The Import manager.</param>
        /// <param name="options">The chart import options.</param>
        public ChartImporter(RdlSerializationContext manager, ChartImportOptions options)
            : base(manager, "Chart")
        {
            // The options are stored as given, with no null check. If they are null, the
            // NullReferenceException comes only when ReadProperties2 tests ConvertToDV after a
            // whole chart has been read.
            importOptions = options;
        }

        /// <summary>
        /// The importer only reads: the chart it reads is converted, and the converted item is
        /// written by its own serializer.
        /// </summary>
        protected override void WriteProperties2(XmlWriter writer, ChartDefinition item)
        {
            throw new NotSupportedException("The chart importer does not write charts.");
        }

        /// <summary>
        /// Fills item from the children of the current Chart element and then may convert it.
        /// Collection-valued elements such as ChartAreas, ChartLegends and ChartCustomPaletteColors
        /// append to the existing lists. Single-valued ones such as Palette, PageBreak, ChartTitles
        /// and the hierarchies replace the property, so when one of those is repeated only its last
        /// value remains.
        /// </summary>
        protected override void ReadProperties2(RdlXmlReader reader, ChartDefinition item)
        {
            // The fourth argument here is ReadReportItemName. Every nested ReadItemProperties call
            // in this class passes null in that position, so among those calls only the chart
            // element itself gets that callback.
            ReadItemProperties(reader, item, (ChartDefinition chart, RdlXmlReader r, ReportElementSerializer<ChartDefinition> b) =>
            {
                // Elements shared by all data regions are offered to the base reader first, so the
                // chart-specific cases below only see names that reader did not claim.
                if (TryReadDataRegionElement(chart, r, b))
                    return true;

                // Each handled case breaks to the shared return true below the switch. Only names
                // that no case lists reach default and are reported as unhandled with false.
                switch (r.LocalName)
                {
                    case "ChartData":
                        // ChartData has no model object of its own. A throwaway object is used
                        // only to walk its children, and the series are added directly to
                        // chart.ChartData.
                        b.ReadItemProperties(r, new object(), (obj, rdr, rdb) =>
                        {
                            // For example, a ChartData holding a ChartSeriesCollection with one
                            // ChartSeries named S1 appends that one series. Any other child of
                            // ChartData returns false here.
                            if (rdr.LocalName == "ChartSeriesCollection")
                            {
                                // The callback hands back the serializer as the base type. The
                                // cast holds because the serializer passed down is this importer.
                                chart.ChartData.ChartSeriesCollection.AddRange(((ChartImporter)rdb).ReadRdlChartSeriesCollection(rdr));
                                return true;
                            }

                            return false;
                        }, null);
                        break;
                    // PageBreak is delegated to the base serializer's ReadSurrogate, with the
                    // model type as the type argument. Style, Grouping and Action are read the
                    // same way elsewhere in this class.
                    case "PageBreak":
                        chart.PageBreak = b.ReadSurrogate<PageBreak>(r);
                        break;
                    case "ChartCategoryHierarchy":
                        // Category and series hierarchies share the same shape; each is a
                        // ChartHierarchy whose ChartMembers list is read recursively.
                        chart.ChartCategoryHierarchy = b.ReadItemProperties(r, new ChartHierarchy(), (hierarchy, cr, rb) =>
                        {
                            // Only ChartMembers is handled inside a hierarchy element; any other
                            // child returns false. Each time the element appears, the members are
                            // appended to a freshly created ChartHierarchy.
                            if (cr.LocalName == "ChartMembers")
                            {
                                hierarchy.ChartMembers.AddRange(((ChartImporter)rb).ReadRdlChartMemberCollection(cr));
                                return true;
                            }

                            return false;
                        }, null);
                        break;
                    case "ChartSeriesHierarchy":
                        // This has the same shape as the category hierarchy above. Because the
                        // property is assigned, a second ChartSeriesHierarchy element replaces the
                        // first rather than merging with it.
                        chart.ChartSeriesHierarchy = b.ReadItemProperties(r, new ChartHierarchy(), (hierarchy, cr, rb) =>
                        {
                            if (cr.LocalName == "ChartMembers")
                            {
                                hierarchy.ChartMembers.AddRange(((ChartImporter)rb).ReadRdlChartMemberCollection(cr));
                                return true;
                            }

                            return false;
                        }, null);
                        break;
                    case "ChartAreas":
                        // Each ChartArea in the list becomes one ChartArea2 appended to
                        // chart.ChartAreas. The category and value axes inside an area are read by
                        // ReadRdlChartAxis.
                        chart.ChartAreas.AddRange(((ChartImporter)b).ReadRdlChartAreas(r));
                        break;
                    case "Palette":
                        // The palette text is kept as an expression, so a palette name or a
                        // computed expression are both accepted.
                        chart.Palette = (ExpressionInfo)r.ReadString();
                        break;
                    case "ChartCustomPaletteColors":
                        // The colours are appended to CustomPaletteColors. Two
                        // ChartCustomPaletteColors elements with two colours each therefore give
                        // four entries, in document order.
                        chart.CustomPaletteColors.AddRange(((ChartImporter)b).ReadRdlChartCustomPaletteColors(r));
                        break;
                    case "ChartTitles":
                        // Only one title is kept on the chart. ReadRdlChartTitles returns the
                        // first ChartTitle it finds.
                        chart.Title = ((ChartImporter)b).ReadRdlChartTitles(r);
                        break;
                    case "ChartLegends":
                        // Each ChartLegend element adds one ChartLegend2, named from its Name
                        // attribute. Legends are appended, unlike the title, of which only one is
                        // kept.
                        chart.Legends.AddRange(((ChartImporter)b).ReadRdlChartLegends(r));
                        break;
                    case "ChartNoDataMessage":
                        // The no-data message has the same shape as a title, so the title reader
                        // is reused.
                        chart.ChartNoDataMessage = ReadRdlChartTitle(r);
                        break;
                    default:
                        return false;
                }

                return true;
            }, ReadReportItemName);

            // Conversion runs only after every chart element has been read, so the converter sees
            // the complete definition. When the option is off, ConvertedItem keeps whatever value
            // it had before, which is null for a new importer.
            if (importOptions.ConvertToDV)
                ConvertedItem = RdlChartConverter.ConvertToDV(item);
        }

        /// <summary>
        /// Reads one ChartMembers list into new ChartMember objects. Unknown child elements are
        /// reported as unhandled so the base reader can deal with them.
        /// </summary>
        private ICollection<ChartMember> ReadRdlChartMemberCollection(RdlXmlReader reader)
        {
            // Chart members nest: a ChartMembers child is read by this same method recursively,
            // which builds the category or series tree to any depth.
            return ReadNewItemCollection(reader, new Collection<ChartMember>(), "ChartMember", (ChartMember member, RdlXmlReader r, ReportElementSerializer<ChartDefinition> rb) =>
            {
                // For each ChartMember element a new ChartMember is created and its children are
                // routed to this switch. Unlike axes, legends and series, no attribute callback is
                // supplied, so nothing in this method copies a Name attribute onto a member.
                switch (r.LocalName)
                {
                    // The member's Grouping is read by ReadSurrogate. A member without a Group
                    // element keeps whatever Grouping a new ChartMember starts with.
                    case "Group":
                        member.Grouping = rb.ReadSurrogate<Grouping>(r);
                        break;
                    case "SortExpressions":
                        // Sort expressions are appended, so each SortExpression element inside
                        // SortExpressions adds one ChartSortExpression to this member.
                        member.SortExpressions.AddRange(((ChartImporter)rb).ReadRdlSortExpressionCollection(r));
                        break;
                    case "Label":
                        // The member's label comes from its Label child through ReadExpression. A
                        // member without one keeps the label a new ChartMember starts with.
                        member.Label = ReadExpression(r);
                        break;
                    // Example: a member grouped by Year whose ChartMembers holds one member
                    // grouped by Quarter becomes a Year member with one child. That child gets no
                    // members added unless it has a ChartMembers element of its own.
                    case "ChartMembers":
                        member.ChartMembers.AddRange(((ChartImporter)rb).ReadRdlChartMemberCollection(r));
                        break;
                    default:
                        return false;
                }

                return true;
            }, null, false);
        }

        /// <summary>
        /// Each SortExpression element becomes one ChartSortExpression holding a Value and a
        /// Direction. Any other child of SortExpression is reported unhandled.
        /// </summary>
        private ICollection<ChartSortExpression> ReadRdlSortExpressionCollection(RdlXmlReader reader)
        {
            return ReadNewItemCollection(reader, new Collection<ChartSortExpression>(), "SortExpression", (est, r, rb) =>
            {
                switch (r.LocalName)
                {
                    case "Value":
                        est.Value = ReadExpression(r);
                        break;
                    case "Direction":
                        // The current Direction is passed as the fallback, so a value that cannot
                        // be parsed leaves the default in place.
                        est.Direction = ReaderExtensions.ReadEnum<SortByDirection>(r, est.Direction, false);
                        break;
                    default:
                        return false;
                }

                return true;
            }, null, false);
        }

        /// <summary>
        /// Each ChartLegend element becomes one ChartLegend2. The second callback copies its Name
        /// attribute, and the first handles its child elements.
        /// </summary>
        private ICollection<ChartLegend2> ReadRdlChartLegends(RdlXmlReader reader)
        {
            return ReadNewItemCollection(reader, new Collection<ChartLegend2>(), "ChartLegend", (isl, r, rb) =>
                                                                    {
                                                                            switch (r.LocalName)
                                                                            {
                                                                                case ("Hidden"):
                                                                                    isl.Hidden = ReadExpression(r);
                                                                                    break;
                                                                                case ("Style"):
                                                                                    isl.Style = rb.ReadSurrogate<Style>(r);
                                                                                    break;
                                                                                // Position is assigned the raw element text from
                                                                                // ReadString, whereas Hidden and MaxAutoSize go
                                                                                // through ReadExpression.
                                                                                case ("Position"):
                                                                                    isl.Position = r.ReadString();
                                                                                    break;
                                                                                case ("ChartLegendTitle"):
                                                                                    // The legend title also uses the general title
                                                                                    // reader.
                                                                                    isl.Title = this.ReadRdlChartTitle(r);
                                                                                    break;
                                                                                case ("MaxAutoSize"):
                                                                                    isl.MaxAutoSize = ReadExpression(r);
                                                                                    break;
                                                                                // Children other than Hidden, Style, Position,
                                                                                // ChartLegendTitle and MaxAutoSize are reported
                                                                                // unhandled.
                                                                                default:
                                                                                    return false;
                                                                            }
                                                                            return true;
                                                                        }, (isl, r) =>
                                                                        {
                                                                            // The Name attribute is read from the start element
                                                                            // before its children are read.
                                                                            isl.Name = r.GetAttribute("Name");
                                                                        }, true);
        }

        /// <summary>
        /// The chart title, the no-data message, legend titles and axis titles all come through
        /// this method. A change to the names it handles therefore affects all four places.
        /// </summary>
        private ChartTitle2 ReadRdlChartTitle(RdlXmlReader reader)
        {
            // Reads Caption, Position, TextAlign and Style into a new ChartTitle2. Any other child
            // is reported as unhandled.
            return ReadItemProperties(reader, new ChartTitle2(), (titlee, its, rb) =>
                                                        {
                                                            switch (reader.LocalName)
                                                            {
                                                                // Caption, Position and TextAlign are all read
                                                                // through ReadExpression, unlike the legend's
                                                                // Position, which is kept as plain text.
                                                                case ("Caption"):
                                                                    titlee.Caption = ReadExpression(its);
                                                                    break;
                                                                case ("Position"):
                                                                    titlee.Position = ReadExpression(its);
                                                                    break;
                                                                case ("TextAlign"):
                                                                    titlee.TextAlign = ReadExpression(its);
                                                                    break;
                                                                case ("Style"):
                                                                    titlee.Style = rb.ReadSurrogate<Style>(its);
                                                                    break;
                                                                default:
                                                                    return false;
                                                            }
                                                            return true;
                                                        }, null);
        }

        /// <summary>
        /// Scans the children of the current element and returns the first ChartTitle. If the
        /// container closes without one, an empty ChartTitle2 is returned, so callers never get
        /// null.
        /// </summary>
        private ChartTitle2 ReadRdlChartTitles(RdlXmlReader reader)
        {
            // The container name is captured so the loop can recognise its end tag. A ChartTitle
            // found earlier ends the scan before that point.
            string name = reader.LocalName;
            // For an empty ChartTitles written with separate start and end tags, the first Read
            // lands on the end tag, which matches name, so the loop breaks and an empty
            // ChartTitle2 is returned. Non-title elements are not skipped whole: Read walks into
            // them, so their descendants are scanned too.
            while (reader.Read())
            {
                XmlNodeType nodeType = reader.NodeType;
                if (nodeType == XmlNodeType.Element)
                {
                    if (reader.LocalName == "ChartTitle")
                    {
                        // Returns as soon as the first title is read. Any later sibling titles are
                        // not consumed here.
                        return this.ReadRdlChartTitle(reader);
                    }
                }
                else if (nodeType == XmlNodeType.EndElement && reader.LocalName == name)
                {
                    break;
                }
            }

            // Reached when the container has no ChartTitle child.
            return new ChartTitle2();
        }

        /// <summary>
        /// Each ChartArea element becomes one ChartArea2. No attribute callback is supplied, so
        /// nothing here copies a Name attribute onto an area.
        /// </summary>
        private ICollection<ChartArea2> ReadRdlChartAreas(RdlXmlReader reader)
        {
            return ReadNewItemCollection(reader, new Collection<ChartArea2>(), "ChartArea", (chartArea, r, rb) =>
                                                                    {
                                                                            switch (r.LocalName)
                                                                            {
                                                                                case ("ChartCategoryAxes"):
                                                                                    // Category and value axes use the same reader; only
                                                                                    // the collection they are added to differs.
                                                                                    chartArea.CategoryAxes.AddRange(((ChartImporter)rb).ReadRdlChartAxis(r));
                                                                                    break;
                                                                                case ("ChartValueAxes"):
                                                                                    chartArea.ValueAxes.AddRange(((ChartImporter)rb).ReadRdlChartAxis(r));
                                                                                    break;
                                                                                case ("Style"):
                                                                                    chartArea.Style = rb.ReadSurrogate<Style>(r);
                                                                                    break;

                                                                                // Children other than the two axis lists and Style
                                                                                // are reported unhandled.
                                                                                default:
                                                                                    return false;
                                                                            }
                                                                            return true;
                                                                        }, null, true);
        }

        /// <summary>
        /// Each text node inside each ChartCustomPaletteColor becomes one Variant expression, in
        /// document order. An empty container yields an empty collection.
        /// </summary>
        private CustomPaletteColorsCollection ReadRdlChartCustomPaletteColors(RdlXmlReader reader)
        {
            CustomPaletteColorsCollection ccc = new CustomPaletteColorsCollection();

            // The container's name is captured before reading moves on, so the loop can tell when
            // the container itself closes.
            string name = reader.LocalName;
            // This check is needed because a self-closing container produces no EndElement node.
            // Without the early return, the loop below would read past the container into the
            // nodes that follow it.
            if (reader.IsEmptyElement)
                return ccc;

            // Example: a container with two ChartCustomPaletteColor children, one holding Red and
            // one holding =Fields!Color.Value, yields two entries: Red first, then the expression.
            // Whitespace between the children is neither Element nor EndElement and is passed
            // over.
            while (reader.Read())
            {
                // A self-closing child holds no text, adds nothing and is passed over.
                if (reader.IsEmptyElement)
                    continue;

                XmlNodeType nodeType = reader.NodeType;
                if (nodeType == XmlNodeType.Element)
                {
                    // Reads up to the matching closing ChartCustomPaletteColor, so text from the
                    // next colour is never attached to this one.
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == "ChartCustomPaletteColor")
                            break;

                        // Only Text nodes are collected. Whitespace, comments and CDATA sections
                        // have other node types and add nothing.
                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            // The raw text is parsed as a Variant expression, so a plain colour
                            // name and an "=..." expression are both accepted.
                            ExpressionInfo ei = ExpressionInfo.Parse(reader.Value, ExpressionResultType.Variant);
                            ccc.Add(ei);
                        }
                    }
                }
                else if (nodeType == XmlNodeType.EndElement && reader.LocalName == name)
                {
                    break;
                }
            }

            return ccc;
        }

        /// <summary>
        /// Each ChartAxis element inside ChartCategoryAxes or ChartValueAxes becomes one ChartAxis
        /// named from its Name attribute. Grid lines, tick marks and the axis title are read by
        /// their own helpers.
        /// </summary>
        private IEnumerable<ChartAxis> ReadRdlChartAxis(RdlXmlReader reader)
        {
            return ReadNewItemCollection(reader, new Collection<ChartAxis>(), "ChartAxis", (chartAxis, its, rb) =>
                                                                                    {
                                                                                        switch (its.LocalName)
                                                                                        {
                                                                                            case ("CrossAt"):
                                                                                                // CrossAt, Maximum and Minimum are parsed from the
                                                                                                // raw element text as Variant expressions, so
                                                                                                // numeric literals and expressions are both kept.
                                                                                                chartAxis.CrossAt = ExpressionInfo.Parse(its.ReadString(), ExpressionResultType.Variant);
                                                                                                break;
                                                                                            // Location is taken as raw text and is not parsed as
                                                                                            // an expression.
                                                                                            case ("Location"):
                                                                                                chartAxis.Location = its.ReadString();
                                                                                                break;
                                                                                            case ("Maximum"):
                                                                                                chartAxis.Max = ExpressionInfo.Parse(its.ReadString(), ExpressionResultType.Variant);
                                                                                                break;
                                                                                            case ("Minimum"):
                                                                                                chartAxis.Min = ExpressionInfo.Parse(its.ReadString(), ExpressionResultType.Variant);
                                                                                                break;
                                                                                            // LogBase, LogScale, HideLabels, Interval, Reverse,
                                                                                            // Angle and Visible go through ReadExpression. Angle
                                                                                            // lands in the LabelsAngle property.
                                                                                            case ("LogBase"):
                                                                                                chartAxis.LogBase = ReadExpression(reader);
                                                                                                break;
                                                                                            case ("LogScale"):
                                                                                                chartAxis.LogScale = ReadExpression(reader);
                                                                                                break;
                                                                                            case ("HideLabels"):
                                                                                                chartAxis.HideLabels = ReadExpression(reader);
                                                                                                break;
                                                                                            case ("Interval"):
                                                                                                chartAxis.Interval = ReadExpression(reader);
                                                                                                break;
                                                                                            case ("Reverse"):
                                                                                                chartAxis.Reverse = ReadExpression(reader);
                                                                                                break;
                                                                                            case ("Angle"):
                                                                                                chartAxis.LabelsAngle = ReadExpression(reader);
                                                                                                break;
                                                                                            // Major and minor grid lines share one reader and
                                                                                            // differ only in the property assigned. A repeated
                                                                                            // element replaces the earlier value.
                                                                                            case ("ChartMajorGridLines"):
                                                                                                chartAxis.MajorGridLines = ((ChartImporter)rb).ReadRdlChartGridLines(its);
                                                                                                break;
                                                                                            case ("ChartMinorGridLines"):
                                                                                                chartAxis.MinorGridLines = ((ChartImporter)rb).ReadRdlChartGridLines(its);
                                                                                                break;
                                                                                            // Tick marks follow the same pattern through
                                                                                            // ReadRdlChartTickMarks, with major and minor marks
                                                                                            // differing only in the property assigned.
                                                                                            case ("ChartMajorTickMarks"):
                                                                                                chartAxis.MajorTickMarks = ((ChartImporter)rb).ReadRdlChartTickMarks(its);
                                                                                                break;
                                                                                            case ("ChartMinorTickMarks"):
                                                                                                chartAxis.MinorTickMarks = ((ChartImporter)rb).ReadRdlChartTickMarks(its);
                                                                                                break;
                                                                                            case ("Style"):
                                                                                                chartAxis.Style = rb.ReadSurrogate<Style>(its);
                                                                                                break;
                                                                                            case ("Visible"):
                                                                                                chartAxis.Visible = ReadExpression(reader);
                                                                                                break;
                                                                                            // The axis title goes through the general title
                                                                                            // reader, so it carries Caption, Position, TextAlign
                                                                                            // and Style just as the chart title does.
                                                                                            case ("ChartAxisTitle"):
                                                                                                chartAxis.Title = ((ChartImporter)rb).ReadRdlChartTitle(its);
                                                                                                break;
                                                                                            default:
                                                                                                return false;
                                                                                        }
                                                                                        return true;
                                                                                    }, (chartAxis, r) =>
                                                                                    {
                                                                                        // The axis name is taken from its Name attribute.
                                                                                        // Series refer to axes by this name through
                                                                                        // CategoryAxisName and ValueAxisName.
                                                                                        chartAxis.Name = r.GetAttribute("Name");
                                                                                    }, true);
        }

        /// <summary>
        /// Reads Interval, Enabled and Style into a new ChartGridLines. Major and minor grid lines
        /// share this reader.
        /// </summary>
        private ChartGridLines ReadRdlChartGridLines(RdlXmlReader reader)
        {
            return this.ReadItemProperties(reader, new ChartGridLines(), (chrtaxis, its, rb) =>
                                                                    {
                                                                            switch (its.LocalName)
                                                                            {
                                                                                case ("Interval"):
                                                                                    chrtaxis.Interval = ReadExpression(reader);
                                                                                    break;
                                                                                case ("Enabled"):
                                                                                    chrtaxis.Enabled = ReadExpression(reader);
                                                                                    break;
                                                                                case ("Style"):
                                                                                    chrtaxis.Style = rb.ReadSurrogate<Style>(its);
                                                                                    break;

                                                                                // Any child of a grid-lines element other than
                                                                                // Interval, Enabled or Style is reported unhandled.
                                                                                default:
                                                                                    return false;
                                                                            }
                                                                            return true;
                                                                        }, null);
        }

        /// <summary>
        /// Reads tick mark settings into a new ChartTickMarks. Major and minor tick marks share
        /// this reader.
        /// </summary>
        private ChartTickMarks ReadRdlChartTickMarks(RdlXmlReader reader)
        {
            // Length is matched in its own switch before the others; each handled case returns at
            // once, so one element is never processed twice.
            return this.ReadItemProperties(reader, new ChartTickMarks(), (chrtaxis, its, rb) =>
                                                                    {
                                                                            switch (its.LocalName)
                                                                            {
                                                                                case ("Length"):
                                                                                    chrtaxis.Length = ReadExpression(reader);
                                                                                    return true;
                                                                            }
                                                                            switch (its.LocalName)
                                                                            {
                                                                                case ("Style"):
                                                                                    chrtaxis.Style = rb.ReadSurrogate<Style>(its);
                                                                                    return true;

                                                                                case ("Type"):
                                                                                    chrtaxis.Type = ReadExpression(reader);
                                                                                    return true;

                                                                                // Enabled breaks instead of returning. It falls
                                                                                // through to the return true after the switch, so it
                                                                                // is treated as handled just like Style and Type.
                                                                                case ("Enabled"):
                                                                                    chrtaxis.Enabled = ReadExpression(reader);
                                                                                    break;

                                                                                default:
                                                                                    // Names other than Length, Style, Type and Enabled
                                                                                    // reach this default and are reported unhandled.
                                                                                    return false;
                                                                            }
                                                                            return true;
                                                                        }, null);
        }

        /// <summary>
        /// Each ChartSeries element becomes one ChartSeries2, with its data points, legend entry
        /// and axis names read here. ReadProperties2 appends the resulting series to
        /// chart.ChartData.
        /// </summary>
        private ICollection<ChartSeries2> ReadRdlChartSeriesCollection(RdlXmlReader reader)
        {
            // Series are read with their Name attribute and child elements. Data points are nested
            // inside each series.
            return ReadNewItemCollection(reader, new Collection<ChartSeries2>(), "ChartSeries", (chrtseries, r, rb) =>
                                                                        {
                                                                            switch (r.LocalName)
                                                                            {
                                                                                // CategoryAxisName and ValueAxisName are kept as raw
                                                                                // text. This reader does not compare them with the
                                                                                // axis names that ReadRdlChartAxis reads.
                                                                                case ("CategoryAxisName"):
                                                                                    chrtseries.CategoryAxisName = r.ReadString();
                                                                                    break;
                                                                                case ("ValueAxisName"):
                                                                                    chrtseries.ValueAxisName = r.ReadString();
                                                                                    break;
                                                                                // Type and Subtype are also raw strings, stored
                                                                                // exactly as written.
                                                                                case ("Type"):
                                                                                    chrtseries.Type = r.ReadString();
                                                                                    break;
                                                                                case ("Subtype"):
                                                                                    chrtseries.Subtype = r.ReadString();
                                                                                    break;
                                                                                case ("ChartDataPoints"):
                                                                                    chrtseries.DataPoints.AddRange(((ChartImporter)rb).ReadRdlChartDataPointCollection(r));
                                                                                    break;
                                                                                case ("Hidden"):
                                                                                    // The expression read from the Hidden element is
                                                                                    // stored, as read, in the Visible property.
                                                                                    chrtseries.Visible = ReadExpression(r);
                                                                                    break;
                                                                                case ("ChartItemInLegend"):
                                                                                    // The inner callback returns true for every child,
                                                                                    // so no child of ChartItemInLegend is reported
                                                                                    // unhandled. Only LegendText and Hidden are stored;
                                                                                    // other children are not kept.
                                                                                    chrtseries.ChartItemInLegend = rb.ReadItemProperties(r, new ChartLegendItem(), (cli, rdr, rd) =>
                                                                                    {
                                                                                        switch (r.LocalName)
                                                                                        {
                                                                                            case ("LegendText"):
                                                                                                cli.LegendText = ReadExpression(rdr);
                                                                                                break;
                                                                                            case ("Hidden"):
                                                                                                cli.Hidden = ReadExpression(rdr);
                                                                                                break;
                                                                                        }
                                                                                        return true;
                                                                                    }, null);
                                                                                    break;
                                                                                default:
                                                                                    return false;
                                                                            }
                                                                            return true;
                                                                        }
                                                                        ,
                                                                        (chartseries, r) =>
                                                                        {
                                                                            // The series name comes from the Name attribute on
                                                                            // the ChartSeries element.
                                                                            chartseries.Name = r.GetAttribute("Name");
                                                                        }, true);
        }

        /// <summary>
        /// Scans the children of ActionInfo and returns the first Action. If there is none, an
        /// empty Action is returned rather than null.
        /// </summary>
        private GrapeCity.ActiveReports.PageReportModel.Action ReadRdlAction(RdlXmlReader reader, ReportElementSerializer<ChartDefinition> serializer)
        {
            // The container's name is captured before reading moves on, so the loop stops at its
            // own end tag.
            string name = reader.LocalName;
            // Example: for an ActionInfo holding an Actions element that holds an Action, Read
            // steps into Actions and then reaches Action, which is returned. The wrapper needs no
            // case of its own because Read descends into it.
            while (reader.Read())
            {
                XmlNodeType nodeType = reader.NodeType;
                if (nodeType == XmlNodeType.Element)
                {
                    if (reader.LocalName == "Action")
                    {
                        // Only the first Action is returned. It is read with the serializer the
                        // caller passed in.
                        return serializer.ReadSurrogate<GrapeCity.ActiveReports.PageReportModel.Action>(reader);
                    }
                }
                else if (nodeType == XmlNodeType.EndElement && reader.LocalName == name)
                {
                    break;
                }
            }

            // Reached when the container closes with no Action inside, so the data point always
            // receives a non-null Action.
            return new GrapeCity.ActiveReports.PageReportModel.Action();
        }

        private ICollection<ChartDataPoint2> ReadRdlChartDataPointCollection(RdlXmlReader reader)
        {
            // Data points go through ReadCollectionItems with a factory callback, so each
            // ChartDataPoint element produces exactly one new point.
            return ReadCollectionItems(reader, new Collection<ChartDataPoint2>(), "ChartDataPoint", (pointReader, serializer) =>
                                                {
                                                    return serializer.ReadItemProperties(pointReader, new ChartDataPoint2(), (chartDataPoint, r, rb) =>
                                                    {
                                                        switch (r.LocalName)
                                                        {
                                                            case ("DataElementName"):
                                                                // DataElementName is kept as raw text and not parsed
                                                                // as an expression.
                                                                chartDataPoint.DataElementName = r.ReadString();
                                                                break;
                                                            case ("DataElementOutput"):
                                                                // The existing DataElementOutput is passed as the
                                                                // fallback for text that does not parse.
                                                                chartDataPoint.DataElementOutput = ReaderExtensions.ReadEnum<DataElementOutput>(r, chartDataPoint.DataElementOutput, false);
                                                                break;
                                                            case ("ChartItemInLegend"):
                                                                // This legend item has the same shape as the one on
                                                                // a series: only LegendText and Hidden are stored,
                                                                // and every child is reported as handled.
                                                                chartDataPoint.ChartItemInLegend = rb.ReadItemProperties(reader, new ChartLegendItem(), (cli, rdr, rd) =>
                                                                {
                                                                    switch (r.LocalName)
                                                                    {
                                                                        case ("LegendText"):
                                                                            cli.LegendText = ReadExpression(rdr);
                                                                            break;
                                                                        case ("Hidden"):
                                                                            cli.Hidden = ReadExpression(rdr);
                                                                            break;
                                                                    }
                                                                    return true;
                                                                }, null);
                                                                break;
                                                            case ("ActionInfo"):
                                                                // The point's action comes from the first Action
                                                                // inside ActionInfo, read with the serializer this
                                                                // callback received.
                                                                chartDataPoint.Action = this.ReadRdlAction(r, rb);
                                                                break;
                                                            case ("ChartDataPointValues"):
                                                                // Example: a ChartDataPointValues holding only Y
                                                                // with =Sum(Fields!Sales.Value) sets only Y on a new
                                                                // ChartPointValues. X, High, Low, Start, End, Mean,
                                                                // Median and Size keep their initial values.
                                                                chartDataPoint.ChartDataPointValues = rb.ReadItemProperties(reader, new ChartPointValues(), (cdpv, rdr, rdr2) =>
                                                                {
                                                                    switch (r.LocalName)
                                                                    {
                                                                        case "X":
                                                                            cdpv.X = ReadExpression(r);
                                                                            break;
                                                                        case "Y":
                                                                            cdpv.Y = ReadExpression(r);
                                                                            break;
                                                                        case "High":
                                                                            cdpv.High = ReadExpression(r);
                                                                            break;
                                                                        case "Low":
                                                                            cdpv.Low = ReadExpression(r);
                                                                            break;
                                                                        case "Start":
                                                                            cdpv.Start = ReadExpression(r);
                                                                            break;
                                                                        case "End":
                                                                            cdpv.End = ReadExpression(r);
                                                                            break;
                                                                        case "Mean":
                                                                            cdpv.Mean = ReadExpression(r);
                                                                            break;
                                                                        case "Median":
                                                                            cdpv.Median = ReadExpression(r);
                                                                            break;
                                                                        case "Size":
                                                                            cdpv.Size = ReadExpression(r);
                                                                            break;
                                                                        // The default case breaks rather than returning
                                                                        // false. Any unlisted child of ChartDataPointValues
                                                                        // is therefore reported as handled without being
                                                                        // stored.
                                                                        default:
                                                                            break;
                                                                    }
                                                                    return true;
                                                                }, null);
                                                                break;
                                                            case ("ChartDataLabel"):
                                                                // The data label keeps its text in Value, read from
                                                                // the Label element by ReadRdlChartDataLabel.
                                                                chartDataPoint.ChartDataLabel = ((ChartImporter)rb).ReadRdlChartDataLabel(r);
                                                                break;
                                                            case ("ChartMarker"):
                                                                // The marker's Type, Size and Style are read by
                                                                // ReadRdlChartMarker and assigned to the Marker
                                                                // property.
                                                                chartDataPoint.Marker = ((ChartImporter)rb).ReadRdlChartMarker(r);
                                                                break;
                                                            case ("Style"):
                                                                chartDataPoint.Style = rb.ReadSurrogate<Style>(r);
                                                                break;
                                                            case ("ToolTip"):
                                                                // ToolTip is held as an expression on the point
                                                                // itself, separate from the data label's own
                                                                // Tooltip.
                                                                chartDataPoint.ToolTip = ReadExpression(r);
                                                                break;
                                                            default:
                                                                return false;
                                                        }

                                                        return true;
                                                    }, null);
                                                }, false);
        }

        /// <summary>
        /// In the source, the label text is stored in the Label element; here it is assigned to
        /// Value.
        /// </summary>
        private ChartDataLabel ReadRdlChartDataLabel(RdlXmlReader reader)
        {
            return ReadItemProperties(reader, new ChartDataLabel(), (label, r, rb) =>
            {
                switch (r.LocalName)
                {
                    case ("Label"):
                        label.Value = ReadExpression(r);
                        break;
                    // The name is matched case-sensitively with a lower-case t. An element spelled
                    // ToolTip, as on the data point, does not match here and falls to default.
                    case ("Tooltip"):
                        label.Tooltip = ReadExpression(r);
                        break;
                    // Position, Rotation and Visible are read through ReadExpression, like Label
                    // and Tooltip.
                    case ("Position"):
                        label.Position = ReadExpression(r);
                        break;
                    case ("Rotation"):
                        label.Rotation = ReadExpression(r);
                        break;
                    case ("Style"):
                        label.Style = rb.ReadSurrogate<Style>(r);
                        break;
                    case ("Visible"):
                        label.Visible = ReadExpression(r);
                        break;
                    // Any child of ChartDataLabel not listed above is reported unhandled.
                    default:
                        return false;
                }
                return true;
            }, null);
        }

        /// <summary>
        /// Reads Type, Size and Style into a new ChartMarker for one data point.
        /// </summary>
        private ChartMarker ReadRdlChartMarker(RdlXmlReader reader)
        {
            return this.ReadItemProperties(reader, new ChartMarker(), (chartMarker, r, rb) =>
                                        {
                                            switch (r.LocalName)
                                            {
                                                // Type and Size go through ReadExpression. Style
                                                // goes through ReadSurrogate, like the other Style
                                                // elements in this class.
                                                case ("Type"):
                                                    chartMarker.Type = ReadExpression(r);
                                                    break;
                                                case ("Size"):
                                                    chartMarker.Size = ReadExpression(reader);
                                                    break;
                                                case ("Style"):
                                                    chartMarker.Style = rb.ReadSurrogate<Style>(r);
                                                    break;
                                                // Marker children other than Type, Size and Style
                                                // are reported unhandled.
                                                default:
                                                    return false;
                                            }
                                            return true;
                                        }, null);
        }
    }
}
