/*
 * Helpers shared by report item serializers for reading and writing the properties common to every
 * report item. The read helper dispatches on the current element's local name. Custom,
 * CustomProperties, Visibility and Style go to surrogate readers, and the rest go to expression,
 * length, enum or z-index readers. It returns false for unknown names so the calling serializer
 * can handle them itself. The write helper emits Bookmark, position and size, Style, Visibility,
 * ZIndex, CustomProperties and LayerName, each only under its own condition.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using GrapeCity.ActiveReports.PageReportModel;

using GrapeCity.Enterprise.Data.Expressions;

using GrapeCity.ActiveReports.Core.Rdl;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal abstract class ReportItemSerializerBase<T> : ReportElementSerializer<T> where T: new()
    {
        protected ReportItemSerializerBase( RdlSerializationContext context, string elementName ) : base( context, elementName ) { }

        /// <summary>
        /// Returns true when the current element was recognized and read into item, and false when
        /// the caller must deal with it.
        /// </summary>
        protected static bool ReadReportItemAttribute(
          RdlXmlReader reader,
          ReportItem item,
          ReportElementSerializer<T> serializer)
        {
            switch ( reader.LocalName )
            {
                case "Custom":
                    item.Custom = serializer.ReadSurrogateNamed<Custom>( "Custom", reader );
                    break;
                case "CustomProperties":
                    // Parsed definitions are appended to the item's existing collection, not
                    // assigned in place of it, so several CustomProperties elements accumulate.
                    item.CustomProperties.AddRange( (IEnumerable<CustomPropertyDefinition>)serializer.ReadSurrogateNamed<CustomPropertyDefinitionCollection>( "CustomProperties", reader ) );
                    break;
                case "DataElementName":
                    item.DataElementName = reader.ReadString();
                    break;
                case "DataElementOutput":
                    // The item's current DataElementOutput is passed to ReadEnum along with the
                    // reader.
                    item.DataElementOutput = ReaderExtensions.ReadEnum<DataElementOutput>( reader, item.DataElementOutput, false );
                    break;
                case "DocumentMapLabel":
                // DocumentMapLabel and Label both set Label, so whichever appears later in the XML
                // wins.
                case "Label":
                    item.Label = ReadExpression( reader );
                    break;
                case "Bookmark":
                    item.Bookmark = ReadExpression( reader );
                    break;
                case "Height":
                    // Height, Left and Width are read with bounds 0 to 160, while Top alone allows
                    // up to 340.
                    item.Height = ReadLength( reader, 0, 160 );
                    break;
                case "Left":
                    item.Left = ReadLength( reader, 0, 160 );
                    break;
                case "ToolTip":
                    item.ToolTip = ReadExpression( reader );
                    break;
                case "Top":
                    item.Top = ReadLength( reader, 0, 340 );
                    break;
                case "Visibility":
                    item.Visibility = serializer.ReadSurrogateNamed<Visibility>( "Visibility", reader );
                    break;
                case "Width":
                    item.Width = ReadLength( reader, 0, 160 );
                    break;
                case "ZIndex":
                    // ZIndex is accepted anywhere from 0 to Int32.MaxValue.
                    item.ZIndex = ReadZIndex( reader, 0, Int32.MaxValue );
                    break;
                case "Style":
                    item.Style = serializer.ReadSurrogate<Style>( reader );
                    break;
                default:
                    return false;
            }

            return true;
        }

        protected void WriteReportItemAttributes(
          XmlWriter writer,
          ReportItem item )
        {
            // One predicate is built from the item and shared by all four position and size
            // attributes.
            Predicate<Length> notCellLocated = Condition.NotCellLocated( item );
            WriteValue( writer, "Bookmark", item.Bookmark, IsNotNullOrEmptyExpression );
            // Top and Left also pass Condition.SkipDefault, while Width and Height are written
            // whenever the notCellLocated predicate allows.
            WriteLengthAttribute( writer, item.Top, "Top", notCellLocated, Condition.SkipDefault );
            WriteLengthAttribute( writer, item.Left, "Left", notCellLocated, Condition.SkipDefault );
            WriteLengthAttribute( writer, item.Width, "Width", notCellLocated );
            WriteLengthAttribute( writer, item.Height, "Height", notCellLocated );
            WriteNonEmpty<Style>( writer, item.Style );

            // Visibility is written only when one is set.
            if ( item.Visibility != null )
            {
                WriteSurrogateNamed( item.Visibility, "Visibility", writer );
            }

            // ZIndex is omitted when it equals the context's ZIndexDefault.
            WriteValue( writer, "ZIndex", item.ZIndex, NotDefault<Int32>( Manager2.Defaults.ZIndexDefault ) );

            // Empty CustomProperties are omitted, so no empty element is produced.
            if ( item.CustomProperties.Count > 0 )
            {
                WriteSurrogateNamed( item.CustomProperties, "CustomProperties", writer );
            }

            // LayerName is skipped when it is null, empty or "default" in any letter case, such as
            // "Default"; any other name is written.
            if ( !string.IsNullOrEmpty( item.LayerName ) &&
              !string.Equals( item.LayerName, "default", StringComparison.InvariantCultureIgnoreCase ) )
            {
                WriterExtensions.WriteDDElementString( writer, "LayerName", item.LayerName, Manager2 );
            }
        }
    }
}
