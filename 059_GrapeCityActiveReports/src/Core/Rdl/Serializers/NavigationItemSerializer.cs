/*
 * Serializes a navigation item, which points at a report item either through a nested ReportItem
 * element or through a ReportItemReference string. Reading sends each child element through
 * FillPropertiesFromElements. Writing emits the nested item first, through the surrogate
 * registered for it, and then the reference.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;


namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	/// <summary>
	///    Class instance parser for the 'NavigationItem' tag. Implements <see cref="ElementReader{T}"/>
	/// </summary>
	internal sealed class NavigationItemSerializer : ElementReader<NavigationItem>
	{
		/// <summary>
		/// Creates a Tag parser for the &lt;NavigationItem&gt; element. 
		/// </summary>
		/// <param name="manager">The parse context manager.</param>
		public NavigationItemSerializer(ImportManager manager)
			: base(manager, "NavigationItem")
		{
		}

        protected override void ReadCore(RdlXmlReader reader, NavigationItem navigationItem)
        {
            FillObject(reader, navigationItem, FillPropertiesFromElements, null);
        }
        /// <summary>
        /// Returns true when the current child element was consumed and false for unknown names, so
        /// they are reported as not handled.
        /// </summary>
        private static bool FillPropertiesFromElements(NavigationItem navigationItem, RdlXmlReader reader, ElementReader<NavigationItem> model)
        {
            switch (reader.LocalName)
            {
                case "ReportItemReference":
                    navigationItem.ReportItemReference = reader.ReadString();
                    break;
                case "ReportItem":
                    var reportItem = model.ReadRdl<ReportItem>("ReportItem", reader);
                    // A null result leaves any ReportItem already set in place, and the element
                    // still counts as handled.
                    if(reportItem == null)
                        break;
                    navigationItem.ReportItem = reportItem;
                    break;
                default:
                    return false;
            }

            return true;
        }

		protected override void WriteCore(System.Xml.XmlWriter writer, NavigationItem navigationItem)
		{
		    WriteObject(writer, "NavigationItem", navigationItem, (w, nav, model) =>
		    {
                if (nav.ReportItem != null)
		        {
		            // The item is written by whatever surrogate the serialization context holds
		            // for it. With no surrogate, the nested item is left out and only the
		            // reference is written.
		            var surrogate = model.SerializationContext.Surrogates.GetSurrogate(nav.ReportItem);
		            surrogate?.Write(nav.ReportItem, w);
		        }

		        w.WriteElementString("ReportItemReference", nav.ReportItemReference);
		    });
		}

	}
}
