/*
 * Reads and writes a Slider's LabelData and Hidden values. Reading passes ReadSliderProperty to
 * ReadItemProperties as the per-element callback, and writing goes through WriteObjectElement with
 * a lambda that writes each child only when it carries information.
 */
using System;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{ 
    #region SliderSerializer Class
    internal sealed class SliderSerializer : ReportElementSerializer<Slider>
    { 
        public SliderSerializer(RdlSerializationContext manager) : 
            base(manager, "Slider") 
        { 
        }

        protected override void ReadProperties2(RdlXmlReader reader, Slider slider)
        { 
            // Unlike ShapeSerializer, no name-reading callback is passed here.
            ReadItemProperties(reader, slider, (Func<Slider, RdlXmlReader, ReportElementSerializer<Slider>, bool>)ReadSliderProperty, null);
        } 

        private static bool ReadSliderProperty(Slider slider, RdlXmlReader reader, ReportElementSerializer<Slider> serializer)
        { 
            string elementName = reader.LocalName;
      switch (elementName)
      { 
        case "Hidden":
                    slider.Hidden = reader.ReadBool();
                    return true;
                default:
                    break;
            } 
            switch (elementName)
            { 
                case "LabelData":
                    // LabelData is read by the surrogate for that type, using the current
                    // element's name.
                    slider.LabelData = serializer.ReadSurrogateNamed<LabelData>(reader.LocalName, reader);
                    break;
                default:
                    // False tells ReadItemProperties that this element was not handled.
                    return false;
            } 
            return true;
        } 

        protected override void WriteProperties2(XmlWriter writer, Slider slider)
        { 
            WriteObjectElement(writer, "Slider", slider, (Action<XmlWriter, Slider, ReportElementSerializer<Slider>>)
        ((xmlWriter, item, serializer) =>
            { 
                // A null LabelData produces no element, which reads back as null.
                if (item.LabelData != null)
                { 
                    serializer.WriteSurrogateNamed(item.LabelData, "LabelData", xmlWriter);
                } 
                // Hidden is written only when it differs from SliderHiddenDefault in the context
                // defaults; when omitted, the value the Slider starts with is kept on read.
                WriteValue(xmlWriter, "Hidden", item.Hidden, new System.Predicate<bool>[]{NotDefault(serializer.Manager2.Defaults.SliderHiddenDefault)});
            }));
        } 
    } 

    #endregion
} 
