using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.Rdl.Tools
{
	/// <summary>
	/// Used to load resources (eg. custom reportItems, shared datasets) for designer.
	/// </summary>
	public class LoadHelper
	{
		/// <summary>
		/// The serialization context is created lazily on first use and then shared by every load;
		/// the null check is not locked.
		/// </summary>
		private static RdlSerializationContext _manager;

		static RdlSerializationContext Manager
		{
			get
			{
				if (_manager == null)
					_manager = new RdlSerializationContext();

				return _manager;
			}
		}

		/// <summary>
		/// Loads shared DataSet
		/// </summary>
		/// <param name="resourceLocator">ResourceLocator instance</param>
		/// <param name="dataSetReference">reference name of shared DataSet</param>
		public static IDataSet LoadDataSet(ResourceLocator resourceLocator, string dataSetReference)
		{
			var res = resourceLocator.GetResource(new ResourceInfo(dataSetReference, ResourceType.SharedDataSet));
			if (res.Value == null)
				return null;

			using (var reader = new RdlXmlReader(new System.Xml.XmlTextReader(res.Value), Manager))
			{
				var surrogate = Manager.Surrogates.GetSurrogate(typeof(DataSet));
				// Advances the reader onto the root element so the surrogate starts reading at the
				// data set node.
				reader.Read();
				return (IDataSet)surrogate.Read(reader);
			}
		}
	}

}
