/*
 * Reads and writes the BandLayoutOptions element of an RDL report: column and row counts plus
 * optional CoverFlow, PlayAxis and TabStrip settings. Reading goes through the static ReadProperty
 * callback, which claims each known child by name, and the nested settings are read and written
 * through the serializer's named surrogate methods.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	/// <summary>
	/// Serializer for definition BandLayoutOptions
	/// </summary>
	internal sealed class BandLayoutOptionsSerializer : ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.BandLayoutOptions>
	{
		#region Constructor
		/// <summary>
		/// Initializes new instance of the <see cref="BandLayoutOptions"/> serializer
		/// </summary>
		public BandLayoutOptionsSerializer(RdlSerializationContext manager)
			: base(manager, "BandLayoutOptions")
		{ }
		#endregion

		#region GetItem
		/// <summary>
		/// Reads and parses item of type BandLayoutOptions
		/// </summary>
		/// <param name="reader">Xml reader</param>
		/// <param name="item">Target to populate</param>
		protected override void ReadProperties2(
			RdlXmlReader reader,
			GrapeCity.ActiveReports.PageReportModel.BandLayoutOptions item)
		{
			ReadItemProperties(
				reader,
				item,
				ReadProperty,
			null);
		}

		/// <summary>
		/// Returns true for the five element names it handles and false for any other, leaving that
		/// element to ReadItemProperties.
		/// </summary>
		static bool ReadProperty(GrapeCity.ActiveReports.PageReportModel.BandLayoutOptions options, RdlXmlReader reader, ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.BandLayoutOptions> serializer)
		{
			switch (reader.LocalName)
			{
				case "ColumnCount":
					// Both counts go through ReadZIndex with a range of 0 to int.MaxValue, so zero
					// is within the accepted range.
					options.ColumnCount = ReadZIndex(reader, 0, int.MaxValue);
					return true;

				case "RowCount":
					options.RowCount = ReadZIndex(reader, 0, int.MaxValue);
					return true;

			    case "CoverFlow":
			        // Each nested setting is read through its named surrogate and replaces
			        // whatever value the options held before.
			        options.CoverFlow = serializer.ReadSurrogateNamed<CoverFlow>("CoverFlow", reader);
			        return true;
			    case "PlayAxis":
			        options.PlayAxis = serializer.ReadSurrogateNamed<PlayAxis>("PlayAxis", reader);
			        return true;
			    case "TabStrip":
			        options.TabStrip = serializer.ReadSurrogateNamed<TabStrip>("TabStrip", reader);
			        return true;
			}
			return false;
		}
		#endregion

		#region WriteItem
		/// <summary>
		/// Writes item of type BandLayoutOptions
		/// </summary>
		/// <param name="writer">Xml writer</param>
		/// <param name="item">Item to write</param>
		protected override void WriteProperties2(
			System.Xml.XmlWriter writer,
			GrapeCity.ActiveReports.PageReportModel.BandLayoutOptions item)
		{
			WriteObjectElement(writer, "BandLayoutOptions", item, delegate (System.Xml.XmlWriter itemWriter, GrapeCity.ActiveReports.PageReportModel.BandLayoutOptions options, ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.BandLayoutOptions> serializer)
			{
				// Both counts are always written, even when zero, and formatted with the invariant
				// culture so the XML does not depend on the machine's current culture.
				itemWriter.WriteElementString("ColumnCount", options.ColumnCount.ToString(System.Globalization.CultureInfo.InvariantCulture));
				itemWriter.WriteElementString("RowCount", options.RowCount.ToString(System.Globalization.CultureInfo.InvariantCulture));

			    // The nested settings are optional: a null one writes no element.
			    if (options.CoverFlow != null) 
			        serializer.WriteSurrogateNamed(options.CoverFlow, "CoverFlow", itemWriter);
			    if (options.PlayAxis != null) 
			        serializer.WriteSurrogateNamed(options.PlayAxis, "PlayAxis", itemWriter);
			    if (options.TabStrip != null) 
			        serializer.WriteSurrogateNamed(options.TabStrip, "TabStrip", itemWriter);
			});
		}
		#endregion
	}
}
