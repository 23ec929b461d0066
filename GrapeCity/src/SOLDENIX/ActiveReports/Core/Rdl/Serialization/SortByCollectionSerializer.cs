/*
 * Converts a SortByCollection to and from a SortExpressions element whose SortExpression children
 * each hold a Direction and a Value. Reading loops over child elements with the base helpers
 * IsAtElementEnd and IsAtNamedElementEnd, building one SortBy per SortExpression. Writing emits
 * the same layout, so a written collection reads back in order.
 */
using System;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{ 
    #region SortByCollectionSerializer Class
    internal class SortByCollectionSerializer : ObjectSerializer
    { 
        public SortByCollectionSerializer(RdlSerializationContext manager): 
            base(manager) 
        { 
        } 

    
        public override string ElementName
        { 
            get
            { 
                return "SortExpressions";
            } 
        } 

    
        public override Type ObjectType
        { 
            get
            { 
                return typeof(SortByCollection);
            } 
        } 

        /// <summary>
        /// Position of the element being read, saved before ReadString moves the reader so that a
        /// Direction error points at the element's start; it is overwritten for every child.
        /// </summary>
        private int lineNumber;

        private int linePosition;

        protected override object ReadCore(RdlXmlReader reader)
        { 
            SortByCollection sortings = new SortByCollection();

            // Loops for as long as IsAtElementEnd returns true; only SortExpression children
            // become items.
            while (IsAtElementEnd(reader))
            { 
                if (reader.LocalName == "SortExpression")
                { 
                    SortBy sortBy = ReadSortBy(reader);
                    sortings.Add(sortBy);
                } 
            } 

            return sortings;
        } 

        private SortBy ReadSortBy(RdlXmlReader reader)
        { 
            SortBy sortBy = new SortBy();

            // Reads children until IsAtNamedElementEnd stops the loop at this SortExpression's
            // end.
            while (IsAtNamedElementEnd(reader, "SortExpression"))
            { 
                lineNumber = reader.LineNumber;
                linePosition = reader.LinePosition;
                switch (reader.LocalName)
                { 
                    case "Direction":
                        try
                        { 
                            // Enum.Parse matches names case-sensitively and also accepts numeric
                            // text; text naming no member throws ArgumentException, which is
                            // handed to the validator, and Direction then keeps the value the new
                            // SortBy started with.
                            sortBy.Direction = (SortByDirection)Enum.Parse(typeof(SortByDirection), reader.ReadString());
                        } 
                        catch (ArgumentException)
                        { 
                            ValueValidator.ProcessInvalidDataTypeError(reader.LocalName, lineNumber, linePosition);
                        } 

            
                        break;
                    case "Value":
                        sortBy.SortExpression = ExpressionInfo.Parse(reader.ReadString());
                        break;
                    default:
                        // Unknown children are skipped whole, so the elements nested inside them
                        // are not read.
                        reader.Skip();
                        break;
                } 
            } 

            return sortBy;
        } 

        protected override void WriteCore(object value, XmlWriter writer)
        { 
            SortByCollection sortings = value as SortByCollection;
            // A null or empty collection writes nothing, not even an empty SortExpressions
            // wrapper.
            if (sortings == null || sortings.Count == 0)
            { 
                return;
            } 

            writer.WriteStartElement("SortExpressions");
            foreach (SortBy sortBy in sortings)
            { 
                writer.WriteStartElement("SortExpression");
                // ToString writes the member name, which Enum.Parse reads back.
                writer.WriteElementString("Direction", sortBy.Direction.ToString());
                writer.WriteElementString("Value", (string)sortBy.SortExpression);
                writer.WriteEndElement();
            } 

            writer.WriteEndElement();
        } 
    } 

    #endregion
} 
