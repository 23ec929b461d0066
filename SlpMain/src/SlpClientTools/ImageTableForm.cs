// Written for the build: the image screens that SlpMain's menu opens are not in this tree. This is
// their common form: the common table screen, with Load Image, which takes an image file as a new
// record of the table (its number, name, size, type and data).
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the records of an image table.
	/// </summary>
	public class ImageTableForm : TableEditForm
	{
		protected override void AddButtons()
		{
			base.AddButtons();
			if (m_SlpClient.IsDataAddSupported((SlpDataTableId)m_table.m_nTableIdx))
				AddButton("Load Image", delegate { LoadImage(); });
		}

		private void LoadImage()
		{
			string sFile;
			using (OpenFileDialog openFileDialog = new OpenFileDialog())
			{
				openFileDialog.Filter = "Images|*.bmp;*.png;*.jpg;*.jpeg;*.gif|All|*.*";
				if (openFileDialog.ShowDialog() != DialogResult.OK)
					return;
				sFile = openFileDialog.FileName;
			}
			byte[] aData = File.ReadAllBytes(sFile);
			DataRow row = m_dataTable.NewRow();
			long nImageNo = m_SlpClient.GetUnusedRecordNo((SlpDataTableId)m_table.m_nTableIdx);
			m_table.SetDefaults(row, nImageNo);
			row["ImageName"] = Path.GetFileNameWithoutExtension(sFile);
			row["ImageSize"] = aData.Length;
			row["ImageType"] = Path.GetExtension(sFile).TrimStart('.').ToUpper();
			row["ImageData"] = aData;
			m_dataTable.Rows.Add(row);
			Save();
		}
	}
}
