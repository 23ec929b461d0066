/*
 * Holds one extra metadata entry: a namespace choice plus a key and value.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Settings
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class AdditionalMetadataInfo
	{
		public AdditionalMetadataNamespace Namespace { get; set; }

		public string Key { get; set; }

		public string Value { get; set; }
	}
}
