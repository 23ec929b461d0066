/*
 * Reads and writes a sort list as a SortExpressions element holding SortExpression entries, each
 * with a Direction and a Value. ReadElement builds a SortByCollection by handing each
 * SortExpression child to ReadSortBy, and WriteElement writes the same layout back. Direction is
 * stored by enum name and Value as the expression's text.
 */
using System;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal class SortExpressionsSerializer : SerializerBase
    {
        public SortExpressionsSerializer(ImportManager manager)
            : base(manager)
        { }

        override public string ElementName
        {
            get { return "SortExpressions"; }
        }

        override public Type ObjectType
        {
            get
            {
                return typeof(SortByCollection);
            }
        }

        protected override Object ReadElement(RdlXmlReader reader)
        {
            SortByCollection sortByCollection = new SortByCollection();
            // Children other than SortExpression are not added to the collection.
            while (IsAtOwnElement(reader))
            {
                if (reader.LocalName == "SortExpression")
                {
                    SortBy sortBy = ReadSortBy(reader);
                    sortByCollection.Add(sortBy);
                }
            }
            return sortByCollection;
        }

        private SortBy ReadSortBy(RdlXmlReader reader)
        {
            SortBy sortBy = new SortBy();
            while (IsAtElement(reader, "SortExpression"))
            {
                // The position is taken before ReadString moves the reader, so a reported error
                // points at the Direction element itself.
                int lineNumber = reader.LineNumber;
                int linePosition = reader.LinePosition;
                switch (reader.LocalName)
                {
                    case "Direction":
                        try
                        {
                            // Enum.Parse is case-sensitive and accepts a member name or a numeric
                            // string; text that matches neither throws ArgumentException, which is
                            // reported as an invalid data type and leaves Direction unchanged.
                            sortBy.Direction = (SortByDirection)Enum.Parse(typeof(SortByDirection), reader.ReadString());
                        }
                        catch (ArgumentException)
                        {
                            DeserializationValidator.ProcessInvalidDataTypeError(reader.LocalName, lineNumber, linePosition);
                        }
                        break;
                    case "Value":
                        sortBy.SortExpression = Enterprise.Data.Expressions.ExpressionInfo.FromString(reader.ReadString());
                        break;
                    default:
                        // Unknown children inside a SortExpression are skipped.
                        reader.Skip();
                        break;
                }
            }
            return sortBy;
        }

        override protected void WriteElement(Object o, XmlWriter xw)
        {
            SortByCollection sortByCollection = o as SortByCollection;
            // Null, an object of another type or an empty collection writes nothing, not even the
            // SortExpressions wrapper.
            if (sortByCollection == null || sortByCollection.Count == 0)
            {
                return;
            }
            xw.WriteStartElement("SortExpressions");

            // write elements 
            foreach (SortBy s in sortByCollection)
            {
                xw.WriteStartElement("SortExpression");
                // Direction is written by its enum name, the form Enum.Parse reads back.
                xw.WriteElementString("Direction", s.Direction.ToString());
                xw.WriteElementString("Value", (string)s.SortExpression);
                xw.WriteEndElement();
            }
            xw.WriteEndElement();
        }
    }
}
