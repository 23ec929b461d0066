/*
 * Reads and writes a report section's page settings as RDL XML. ReadContent walks the child
 * elements in any order and passes each one to DeserializeProperties, which parses lengths, the
 * column count, header and footer children and the orientation expression. After reading, if no
 * orientation was parsed, ReadContent derives one from the page size. WriteContent emits a Page
 * element whose children always come in one fixed order, and it omits values that match defaults.
 */
using System;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal class ReportSectionPageSerializer : ElementSerializer<ReportSectionPage>
    {
        /// <summary>
        /// This is the default column spacing, and WriteContent leaves ColumnSpacing out when the
        /// value equals it.
        /// </summary>
        private static readonly Length COLUMN_SPACING_LENGTH = new Length("0.5in");

        public ReportSectionPageSerializer(ImportManager manager)
            : base(manager, "ReportSectionPage")
        {
        }

        protected override void ReadContent(RdlXmlReader reader_, ReportSectionPage surrogate_)
        {
            //NOTE: Introduced to avoid issues with definitions taken from older versions of RDL that did not have
            //      PaperOrientation element at all. In this case the orientation is derived from PageWidth/Height.
            var postFixOrientation = new[] { true };
            ReadChildren(reader_, surrogate_, (a, b, c) =>
            {
                var name = b.LocalName;
                var res = DeserializeProperties(a, b, c);
                if (name == "PaperOrientation" && res) postFixOrientation[0] = false;
                return res;
            }, null);

            if (postFixOrientation[0])
            {
                // Both dimensions must be positive. For example, 11in wide by 8.5in high becomes
                // Landscape, while an equal or taller size becomes Portrait.
                if (surrogate_.PageWidth.ToTwips() > 0)
                    if (surrogate_.PageHeight.ToTwips() > 0)
                        surrogate_.PaperOrientation = surrogate_.PageWidth > surrogate_.PageHeight ?
                            PaperOrientation.Landscape : PaperOrientation.Portrait;
            }
        }

        /// <summary>
        /// Returns true when the current element is recognized and consumed. It returns false for
        /// unknown names and for orientation text that does not parse, and in both cases
        /// ReadContent keeps the size-based fallback.
        /// </summary>
        private static bool DeserializeProperties(ReportSectionPage a, RdlXmlReader b, ElementSerializer<ReportSectionPage> c)
        {
            switch (b.LocalName)
            {
                case "PageWidth":
                    a.PageWidth = BeginReadLengthProperty(b, 0, 160);
                    return true;
                case "PageHeight":
                    a.PageHeight = BeginReadLengthProperty(b, 0, 1000);
                    return true;
                case "TopMargin":
                    a.TopMargin = BeginReadLengthProperty(b, 0, 160);
                    return true;
                case "BottomMargin":
                    a.BottomMargin = BeginReadLengthProperty(b, 0, 160);
                    return true;
                case "LeftMargin":
                    a.LeftMargin = BeginReadLengthProperty(b, 0, 160);
                    return true;
                case "RightMargin":
                    a.RightMargin = BeginReadLengthProperty(b, 0, 160);
                    return true;
                case "PageHeader":
                    a.PageHeader = c.ReadChildByType<PageHeaderFooter>(b);
                    return true;
                case "PageFooter":
                    a.PageFooter = c.ReadChildByType<PageHeaderFooter>(b);
                    return true;
                case "Columns":
                    a.Columns = BeginReadIntProperty(b, 1, 1000);
                    return true;
                case "ColumnSpacing":
                    a.ColumnSpacing = BeginReadLengthProperty(b, 0, 160);
                    return true;
                case "PaperOrientation":
                    var expression = BeginReadExpressionProperty(b);
                    // A missing expression yields a null string and fails the parse. Otherwise the
                    // constant value is matched against PaperOrientation names without regard to
                    // case, so "landscape" is accepted.
                    var orientationStr = expression?.EvalConst(false)?.ToString();
                    if (Enum.TryParse(orientationStr, true, out PaperOrientation paperOrientation))
                    {
                        a.PaperOrientation = paperOrientation;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
            }

            return false;
        }

        protected override void WriteContent(XmlWriter writer_, ReportSectionPage surrogate_)
        {
            // Deserialization by definition allows all children to be in any order
            // Serialization must always serialize the elments in the same order
            writer_.WriteStartElement("Page");

            // Each non-null header or footer pushes its role name onto the manager context before
            // it is written as a PageHeaderFooter child.
            if (surrogate_.PageHeader != null)
            {
                Manager.Context.Push("PageHeader");
                WriteChild(surrogate_.PageHeader, "PageHeaderFooter", writer_);
            }

            if (surrogate_.PageFooter != null)
            {
                Manager.Context.Push("PageFooter");
                WriteChild(surrogate_.PageFooter, "PageHeaderFooter", writer_);
            }

            // Columns is written only when it differs from the manager's default.
            if (surrogate_.Columns != Manager.Defaults.ColumnDefault)
                writer_.WriteElementString("Columns", XmlConvert.ToString(surrogate_.Columns));

            if (!surrogate_.ColumnSpacing.IsUndefined && surrogate_.ColumnSpacing != COLUMN_SPACING_LENGTH)
                writer_.WriteElementString("ColumnSpacing", (string)surrogate_.ColumnSpacing);

            // PaperOrientation is always written, so rereading the output skips the size-based
            // orientation fallback.
            writer_.WriteElementString("PaperOrientation", surrogate_.PaperOrientation.ToString());

            // Height and width are written with SkipInvalid, while the four margins are written
            // without that condition.
            BeginWriteLengthProperty(writer_, surrogate_.PageHeight, "PageHeight", Condition.SkipInvalid);
            BeginWriteLengthProperty(writer_, surrogate_.PageWidth, "PageWidth", Condition.SkipInvalid);
            BeginWriteLengthProperty(writer_, surrogate_.TopMargin, "TopMargin");
            BeginWriteLengthProperty(writer_, surrogate_.BottomMargin, "BottomMargin");
            BeginWriteLengthProperty(writer_, surrogate_.LeftMargin, "LeftMargin");
            BeginWriteLengthProperty(writer_, surrogate_.RightMargin, "RightMargin");
            writer_.WriteEndElement();
        }
    }
}
