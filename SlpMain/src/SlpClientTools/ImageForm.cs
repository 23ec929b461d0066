// Written for the build: the screen of the report images that SlpMain's menu opens. Its own screen is
// not in this tree: this one lists the SR and UNI-7 preset images with their pictures and prints them (ListReportForm).
using System.Collections;
using System.Data;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the report images.
	/// </summary>
	public class ImageForm : ListReportForm
	{
		protected override DataTable ReadList()
		{
			m_sTitle = "SR & UNI-7 Preset Image";
			m_aImages = new ArrayList();
			DataTable list = new DataTable();
			list.Columns.Add("Image_No", typeof(int));
			list.Columns.Add("ImageName", typeof(string));
			list.Columns.Add("ImageData", typeof(byte[]));
			foreach (SlpDataTableId nTableId in new[] { SlpDataTableId.SrKeyImage, SlpDataTableId.Uni7KeyImage })
			{
				// a table the setup's scales do not hold is left out
				if (m_SlpClient.GetTable(nTableId) == null)
					continue;
				DataTable images = Read(nTableId);
				if (images == null)
					return null;
				foreach (DataRow row in images.Rows)
					list.Rows.Add(row[0], row["ImageName"], row["ImageData"]);
			}
			return list;
		}
	}
}
