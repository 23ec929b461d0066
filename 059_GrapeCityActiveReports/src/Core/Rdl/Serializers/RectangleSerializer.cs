/*
 * Reads and writes a rectangle container: its shape and common report item settings through
 * ShapeBaseSerializer, plus paging settings, its child report items and its growth options.
 * Reading first sets KeepTogether for newer RDL. TryReadShapeElement then gets each child element
 * before the container-specific switch does. After that, growth settings read under the
 * ActiveReports2 and ActiveReports3 namespaces are normalised. Writing adds the container elements
 * through the WriteExtraElements hook, which ShapeBaseSerializer calls after the shared elements.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Generic;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal class RectangleSerializer : ShapeBaseSerializer<Container>
    {
        public RectangleSerializer(SerializationContext manager) : base(manager, "Rectangle") { }

        protected override void ReadContent(RdlXmlReader reader, Container output)
        {
            // For RDL newer than 2005, KeepTogether and its stored default both start false. A
            // file with no KeepTogether element therefore ends up false, and WriteExtraElements
            // compares against KeepTogetherDefault, so the element is left out again on save.
            if (XmlReaderExtensions.RdlVersion(reader) > 2005)
            {
                output.KeepTogether = false;
                output.KeepTogetherDefault = false;
            }

            ReadBaseProperties(
                reader, output,
                    (o, r, ser) =>
                    {
                        // Shared shape and report item elements are tried first, so only names
                        // that TryReadShapeElement rejects reach the container switch below.
                        if (TryReadShapeElement(o, r, ser))
                            return true;

                        switch (NamespaceResolver.GetNamespaceUriIdentifier(r.NamespaceURI))
                        {
                            default:
                                switch (r.LocalName)
                                {
                                    case nameof(Container.CanGrow):
                                        {
                                            // CanGrow is read only under the ActiveReports2 or
                                            // ActiveReports3 namespace. In any other namespace the
                                            // case breaks out and the lambda returns false,
                                            // marking the element as unhandled.
                                            var namespaceId = r.Manager.NamespaceId;
                                            if (namespaceId == NamespaceUriIdentifier.ActiveReports2 || namespaceId == NamespaceUriIdentifier.ActiveReports3)
                                            {
                                                o.CanGrow = r.ReadBool();
                                                return true;
                                            }
                                        }
                                        break;

                                    case nameof(Container.Overflow):
                                        // Overflow is read only when the manager reports an
                                        // ActiveReports namespace; otherwise it falls through to
                                        // the same false result.
                                        if (r.Manager.IsArNamespace)
                                        {
                                            o.Overflow = ReaderExtensions.ReadEnum(r, o.Overflow, false);
                                            return true;
                                        }
                                        break;

                                    case nameof(Container.ConsumeWhiteSpace):
                                        o.ConsumeWhiteSpace = r.ReadBool();
                                        return true;
                                    case nameof(Container.NewPage):
                                        o.NewPage = ReaderExtensions.ReadEnum(r, o.NewPage, false);
                                        return true;

                                    case nameof(Container.KeepTogether):
                                        o.KeepTogether = ReaderExtensions.Read(r, o.KeepTogether);
                                        return true;

                                    case nameof(Container.PageBreakAtEnd):
                                        o.PageBreakAtEnd = ReaderExtensions.Read(r, o.PageBreakAtEnd);
                                        return true;

                                    case nameof(Container.PageBreakAtStart):
                                        o.PageBreakAtStart = ReaderExtensions.Read(r, o.PageBreakAtStart);
                                        return true;

                                    case nameof(Container.PageName):
                                        o.PageName = ExpressionInfo.FromString(r.ReadString());
                                        return true;

                                    case nameof(Container.ReportItems):
                                        // The child items are read by the serializer for the
                                        // ReportItems collection and then appended to the
                                        // collection the container already owns.
                                        o.ReportItems.AddRange(ser.ReadChild<ICollection<ReportItem>>("ReportItems", r));
                                        return true;
                                }

                                return false;
                        }
                    },
                    AfterRead);

            // For ActiveReports2 and ActiveReports3 input, CanGrow true is turned into
            // Overflow.Grow and CanGrow is cleared; after that, Visible maps to Auto and Hidden to
            // Clip. The CanGrow step comes first so Grow is never remapped. For example, CanGrow
            // true with Overflow Visible ends as Overflow Grow with CanGrow false.
            var readerNamespaceId = reader.Manager.NamespaceId;
            if (readerNamespaceId == NamespaceUriIdentifier.ActiveReports2 || readerNamespaceId == NamespaceUriIdentifier.ActiveReports3)
            {
                if (output.CanGrow)
                {
                    output.Overflow = Overflow.Grow;
                    output.CanGrow = false;
                }

                switch (output.Overflow)
                {
                    case Overflow.Visible:
                        output.Overflow = Overflow.Auto;
                        break;
                    case Overflow.Hidden:
                        output.Overflow = Overflow.Clip;
                        break;
                }
            }
        }

        /// <summary>
        /// ShapeBaseSerializer.WriteContent calls this after ToolTip and before the closing tag, so
        /// these elements always follow the shared ones.
        /// </summary>
        protected override void WriteExtraElements(XmlWriter writer, Container instance)
        {
            // KeepTogether is compared with the instance's own KeepTogetherDefault, which
            // ReadContent sets according to the RDL version. The page break flags are compared
            // with Manager.Defaults instead.
            WriteExpressionElementIfNecessary(writer, nameof(instance.KeepTogether), instance.KeepTogether,
                DiffersFrom(instance.KeepTogetherDefault));

            WriteExpressionElementIfNecessary(writer, nameof(instance.PageBreakAtEnd), instance.PageBreakAtEnd,
                DiffersFrom(Manager.Defaults.PageBreakAtEndDefault));

            WriteExpressionElementIfNecessary(writer, nameof(instance.PageBreakAtStart), instance.PageBreakAtStart,
                DiffersFrom(Manager.Defaults.PageBreakAtStartDefault));

            // An empty child list is left out, and ConsumeWhiteSpace is written only when true.
            // ConsumeWhiteSpace and NewPage go through WriteDDElementString with Manager rather
            // than plain WriteElementString.
            if (instance.ReportItems.Count > 0)
                WriteChild(instance.ReportItems, nameof(Container.ReportItems), writer);

            if (instance.ConsumeWhiteSpace)
                WriterExtensions.WriteDDElementString(writer, nameof(Container.ConsumeWhiteSpace), "True", Manager);

            if (instance.NewPage != default(StartNewPage))
                WriterExtensions.WriteDDElementString(writer, nameof(Container.NewPage),
                instance.NewPage.ToString(), Manager);

            // CanGrow and Overflow are written only for an ActiveReports namespace, matching the
            // reading side, and each only when it differs from the value passed to DiffersFrom.
            if (Manager.IsArNamespace)
            {
                WriteExpressionElementIfNecessary(writer, nameof(instance.CanGrow), instance.CanGrow, DiffersFrom(true));
                WriteExpressionElementIfNecessary(writer, nameof(instance.Overflow), instance.Overflow, DiffersFrom(Overflow.Visible));
            }

            WriteExpressionElementIfNecessary(writer, nameof(instance.PageName), instance.PageName, IsNotNullOrEmpty);
        }
    }
}
