/*
 * Describes the export formats a viewer can offer and builds the list for a given document format.
 * A static constructor fills three fixed lists once: formats shared by every document, plus two
 * extra sets. GetPageExportFormatInfos copies the shared list and appends the set that matches the
 * document format, so the shared entries always come first. Each entry pairs an ExportType with a
 * localized display name and a file extension. FilterString turns that into a file-dialog filter.
 */
namespace GrapeCity.Viewer.Common.Model
{
	public class ExportFormatInfo
	{
		private static readonly global::System.Collections.Generic.List<global::GrapeCity.Viewer.Common.Model.ExportFormatInfo> _commonExportFormats;

		private static readonly global::System.Collections.Generic.List<global::GrapeCity.Viewer.Common.Model.ExportFormatInfo> _ddrSpecificExportFormats;

		private static readonly global::System.Collections.Generic.List<global::GrapeCity.Viewer.Common.Model.ExportFormatInfo> _arSpecificExportFormats;

		public ExportFormatInfo(global::GrapeCity.Viewer.Common.Model.ExportType exportType, string displayName, string extension)
		{
			ExportType = exportType;
			DisplayName = displayName;
			Extension = extension;
		}

		public global::GrapeCity.Viewer.Common.Model.ExportType ExportType
		{
			get;
			private set;
		}

		public string DisplayName
		{
			get;
			private set;
		}

		public string Extension
		{
			get;
			private set;
		}

		/// <summary>
		/// With a display name of Pdf and extension ".pdf" this yields "Pdf files (*.pdf) | *.pdf",
		/// because the {1} item is used twice. Without an extension only the display name is
		/// returned, so the entry carries no file pattern.
		/// </summary>
		public string FilterString
		{
			get
			{
				if (!string.IsNullOrEmpty(Extension))
				{
					return string.Format("{0} files (*{1}) | *{1}", DisplayName, Extension);
				}
				return DisplayName;
			}
		}

		/// <summary>
		/// The lists are built once for the type and never modified afterwards, because callers
		/// only receive copies of them.
		/// </summary>
		static ExportFormatInfo()
		{
			_commonExportFormats = new global::System.Collections.Generic.List<global::GrapeCity.Viewer.Common.Model.ExportFormatInfo>
			{
				new global::GrapeCity.Viewer.Common.Model.ExportFormatInfo(global::GrapeCity.Viewer.Common.Model.ExportType.Pdf, global::GrapeCity.ActiveReports.Viewer.Common.Properties.Resources.ExportType_Pdf, ".pdf"),
				new global::GrapeCity.Viewer.Common.Model.ExportFormatInfo(global::GrapeCity.Viewer.Common.Model.ExportType.Xls, global::GrapeCity.ActiveReports.Viewer.Common.Properties.Resources.ExportType_Excel, ".xlsx"),
				new global::GrapeCity.Viewer.Common.Model.ExportFormatInfo(global::GrapeCity.Viewer.Common.Model.ExportType.Html, global::GrapeCity.ActiveReports.Viewer.Common.Properties.Resources.ExportType_Html, ".mht"),
				new global::GrapeCity.Viewer.Common.Model.ExportFormatInfo(global::GrapeCity.Viewer.Common.Model.ExportType.Csv, global::GrapeCity.ActiveReports.Viewer.Common.Properties.Resources.ExportType_Csv, ".csv")
			};
			_ddrSpecificExportFormats = new global::System.Collections.Generic.List<global::GrapeCity.Viewer.Common.Model.ExportFormatInfo>
			{
				new global::GrapeCity.Viewer.Common.Model.ExportFormatInfo(global::GrapeCity.Viewer.Common.Model.ExportType.Word, global::GrapeCity.ActiveReports.Viewer.Common.Properties.Resources.ExportType_Word, ".doc"),
				new global::GrapeCity.Viewer.Common.Model.ExportFormatInfo(global::GrapeCity.Viewer.Common.Model.ExportType.Docx, global::GrapeCity.ActiveReports.Viewer.Common.Properties.Resources.ExportType_Docx, ".docx"),
				new global::GrapeCity.Viewer.Common.Model.ExportFormatInfo(global::GrapeCity.Viewer.Common.Model.ExportType.Xml, global::GrapeCity.ActiveReports.Viewer.Common.Properties.Resources.ExportType_Xml, ".xml")
			};
			_arSpecificExportFormats = new global::System.Collections.Generic.List<global::GrapeCity.Viewer.Common.Model.ExportFormatInfo>
			{
				new global::GrapeCity.Viewer.Common.Model.ExportFormatInfo(global::GrapeCity.Viewer.Common.Model.ExportType.Word, global::GrapeCity.ActiveReports.Viewer.Common.Properties.Resources.ExportType_RichText, ".rtf"),
				new global::GrapeCity.Viewer.Common.Model.ExportFormatInfo(global::GrapeCity.Viewer.Common.Model.ExportType.Xml, global::GrapeCity.ActiveReports.Viewer.Common.Properties.Resources.ExportType_Text, ".txt")
			};
		}

		/// <summary>
		/// Rpx and Rdf both receive the same extra set and Rdlx receives the other. Any other
		/// DocumentFormat value throws ArgumentOutOfRangeException rather than returning only the
		/// shared formats.
		/// </summary>
		internal static global::System.Collections.Generic.IList<global::GrapeCity.Viewer.Common.Model.ExportFormatInfo> GetPageExportFormatInfos(global::GrapeCity.Viewer.Common.DocumentFormat format)
		{
			// Copying into a new list keeps the AddRange below from growing the static shared
			// list.
			global::System.Collections.Generic.List<global::GrapeCity.Viewer.Common.Model.ExportFormatInfo> result = new global::System.Collections.Generic.List<global::GrapeCity.Viewer.Common.Model.ExportFormatInfo>(_commonExportFormats);
			switch (format)
			{
				case global::GrapeCity.Viewer.Common.DocumentFormat.Rpx:
				case global::GrapeCity.Viewer.Common.DocumentFormat.Rdf:
					result.AddRange(_arSpecificExportFormats);
					break;
				case global::GrapeCity.Viewer.Common.DocumentFormat.Rdlx:
					result.AddRange(_ddrSpecificExportFormats);
					break;
				default:
					throw new global::System.ArgumentOutOfRangeException();
			}
			// The read-only wrapper stops callers from adding or removing entries. The entries
			// themselves are the same instances held by the static lists, but they expose no
			// public setters.
			return result.AsReadOnly();
		}
	}
}
