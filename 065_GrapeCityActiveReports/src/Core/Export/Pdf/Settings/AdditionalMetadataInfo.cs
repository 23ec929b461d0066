using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Settings
{
	/// <summary>
	/// Additional metadata information.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class AdditionalMetadataInfo
	{
		/// <summary>
		/// Additional metadata namespace.
		/// </summary>
		public AdditionalMetadataNamespace Namespace { get; set; }

		/// <summary>
		/// Metadata key.
		/// </summary>
		public string Key { get; set; }
		
		/// <summary>
		/// Metadata value.
		/// </summary>
		public string Value { get; set; }
	}
}
