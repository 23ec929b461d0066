/*
 * Packs a report item into a stub that stores the item's serialized form as Base64 text, and
 * restores the item from such a stub. Both directions use the IComponentSerializationService that
 * a DesignerSerializationProvider returns for the item's runtime type. The stub's type travels
 * through ReportModelConverter.GetDesignerType and back through GetRomSystemType, so restoring
 * picks a serializer for the mapped model type. Afterwards, ReportModelConverter.ConvertReportItem
 * applies the shared report item properties.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class ReportItemStubConverter
    {
        /// <summary>
        /// A new provider, with a factory that creates an empty Report, is built on every call, so
        /// no provider instance is shared between conversions.
        /// </summary>
        private static GrapeCity.ActiveReports.PageReportModel.IComponentSerializationProvider CreateSerializationProvider()
        {
            return (GrapeCity.ActiveReports.PageReportModel.IComponentSerializationProvider)new GrapeCity.ActiveReports.PageReportModel.DesignerSerializationProvider(() => new GrapeCity.ActiveReports.PageReportModel.Report());
        }

        private static GrapeCity.ActiveReports.PageReportModel.IComponentSerializationService GetSerializer(
          System.Type type)
        {
            // Throws when the provider returns null or an object that is not an
            // IComponentSerializationService, naming the requested type.
            if (!(CreateSerializationProvider().GetSerializer(type) is GrapeCity.ActiveReports.PageReportModel.IComponentSerializationService serializer))
                throw new System.Exception(string.Format("Cannot get serializer for {0}.", (object)type.FullName));
            return serializer;
        }

        private static string EncodeBase64(string plainText)
        {
            return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(plainText));
        }

        private static byte[] DecodeBase64(string base64EncodedText)
        {
            return System.Convert.FromBase64String(base64EncodedText);
        }

        private static string Serialize(
          GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem)
        {
            System.Type type = reportItem.GetType();
            GrapeCity.ActiveReports.PageReportModel.IComponentSerializationService serializer = ReportItemStubConverter.GetSerializer(type);
            string str = string.Empty;
            // The serializer writes into an in-memory stream whose bytes are read back as UTF-8
            // text. Empty output counts as a failure before encoding, so a stub's Xml is never
            // empty.
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            {
                serializer.Serialize((object)reportItem, (System.IO.Stream)memoryStream);
                str = System.Text.Encoding.UTF8.GetString(memoryStream.ToArray());
            }
            if (string.IsNullOrEmpty(str))
                throw new System.Exception(string.Format("Cannot serialize {0}.", (object)type.FullName));
            return ReportItemStubConverter.EncodeBase64(str);
        }

        private static GrapeCity.ActiveReports.PageReportModel.ReportItem Deserialize(
          string serializedData,
          System.Type reportItemType)
        {
            if (string.IsNullOrEmpty(serializedData))
                throw new System.ArgumentException("Serialized data cannot be null or empty", nameof(serializedData));
            if ((object)reportItemType == null)
                throw new System.ArgumentNullException(nameof(reportItemType));
            GrapeCity.ActiveReports.PageReportModel.IComponentSerializationService serializer = ReportItemStubConverter.GetSerializer(reportItemType);
            // The Base64-decoded bytes go straight to the serializer. Text that is not valid
            // Base64 makes Convert.FromBase64String throw a FormatException.
            System.IO.MemoryStream serializationStream = new System.IO.MemoryStream(ReportItemStubConverter.DecodeBase64(serializedData));
            if (!(serializer.Deserialize((System.IO.Stream)serializationStream) is GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem))
                throw new System.Exception(string.Format("Cannot deserialize {0}.", (object)reportItemType.FullName));
            return reportItem;
        }

        public static GrapeCity.ActiveReports.Rdl.Json.Design.ReportItemStub Convert(
          GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem)
        {
            if (reportItem == null)
                throw new System.ArgumentNullException(nameof(reportItem));
            // The stub's type comes from ReportModelConverter.GetDesignerType for the item, and
            // Xml holds the Base64 payload produced by Serialize.
            GrapeCity.ActiveReports.Rdl.Json.Design.ReportItemStub reportItemStub = new GrapeCity.ActiveReports.Rdl.Json.Design.ReportItemStub(ReportModelConverter.GetDesignerType(reportItem))
            {
                Xml = ReportItemStubConverter.Serialize(reportItem)
            };
            ReportModelConverter.ConvertReportItem((GrapeCity.ActiveReports.Rdl.Json.Design.ReportItem)reportItemStub, reportItem);
            return reportItemStub;
        }

        public static GrapeCity.ActiveReports.PageReportModel.ReportItem Convert(
          GrapeCity.ActiveReports.Rdl.Json.Design.ReportItemStub stub)
        {
            if (stub == null)
                throw new System.ArgumentNullException(nameof(stub));
            // ConvertReportItem runs after deserialization, so the stub's shared report item
            // properties are applied onto the restored item.
            System.Type romSystemType = ReportModelConverter.GetRomSystemType(stub.Type);
            GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem = ReportItemStubConverter.Deserialize(stub.Xml, romSystemType);
            ReportModelConverter.ConvertReportItem(reportItem, (GrapeCity.ActiveReports.Rdl.Json.Design.ReportItem)stub);
            return reportItem;
        }
    }
}
