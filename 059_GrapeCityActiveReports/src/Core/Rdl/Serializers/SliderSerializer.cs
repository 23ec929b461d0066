/*
 * Reads and writes a Slider element with two properties, a Hidden flag and a LabelData child.
 * Reading goes through ReadComplexElement with an inline matcher for those two names. Writing goes
 * through WriteComplexElement with an inline writer that omits values equal to what reading would
 * assume.
 */
using System;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class SliderSerializer : ElementReader<GrapeCity.ActiveReports.PageReportModel.Slider>
    {
        public SliderSerializer(ImportManager manager)
            : base(manager, "Slider")
        {
        }

        protected override void ReadProperties(RdlXmlReader reader, GrapeCity.ActiveReports.PageReportModel.Slider slider)
        {
            // The matcher claims only Hidden and LabelData; no unknown-element handler is given
            // for the rest.
            base.ReadComplexElement<GrapeCity.ActiveReports.PageReportModel.Slider>(reader, slider, delegate (GrapeCity.ActiveReports.PageReportModel.Slider target, RdlXmlReader elementReader, ElementReader<GrapeCity.ActiveReports.PageReportModel.Slider> serializer) {
                String localName = elementReader.LocalName;

                if (localName == "Hidden")
                {
                    target.Hidden = elementReader.ReadBool();
                    return true;
                }

                if (localName == "LabelData")
                {
                    // LabelData is read through the serializer's ReadChild for the LabelData type,
                    // under the element's own name.
                    target.LabelData = serializer.ReadChild<LabelData>(elementReader.LocalName, elementReader);
                    return true;
                }

                return false;
            }, null);
        }

        protected override void WriteProperties(XmlWriter writer, GrapeCity.ActiveReports.PageReportModel.Slider slider)
        {
            base.WriteComplexElement<GrapeCity.ActiveReports.PageReportModel.Slider>(writer, "Slider", slider, delegate (XmlWriter elementWriter, GrapeCity.ActiveReports.PageReportModel.Slider source, ElementReader<GrapeCity.ActiveReports.PageReportModel.Slider> serializer) {
                // A missing LabelData writes no element, so nothing is read for it on the way
                // back.
                if (source.LabelData != null)
                {
                    serializer.WriteChild(source.LabelData, "LabelData", elementWriter);
                }
                // Hidden is written only when it differs from the manager's SliderHiddenDefault,
                // so a default value is stored as an absent element.
                ElementReader<GrapeCity.ActiveReports.PageReportModel.Slider>.WriteOptionalElement<bool>(elementWriter, "Hidden", source.Hidden, new Predicate<bool>[] { ElementReader<GrapeCity.ActiveReports.PageReportModel.Slider>.IsEqualTo<bool>(serializer.Manager.Defaults.SliderHiddenDefault) });
            });
        }
    }
}
