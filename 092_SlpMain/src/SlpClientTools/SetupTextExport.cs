// Written for the build: the screen of the export to text file that SlpMain's menu opens. Its own screen is
// not in this tree: this one chooses the data and exports it from the database to the file (TextExport).
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the export to text file.
	/// </summary>
	public class SetupTextExport : SetupTextImport
	{
		public SlpSetupExport m_ExportSettings;

		protected override int DataId
		{
			get { return m_ExportSettings.m_nExportData; }
		}

		protected override string RunText
		{
			get { return "Export"; }
		}

		protected override SlpErrCode Run(SlpDataTableId nTableId)
		{
			m_ExportSettings.m_sFilePath = m_sFilePathName;
			m_ExportSettings.m_nExportData = (int)nTableId;
			return new TextExport(m_SlpClient, m_ExportSettings).DoExport(null);
		}
	}
}
