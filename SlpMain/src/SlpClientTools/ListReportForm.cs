// Written for the build: the list report screens that SlpMain's menu opens (PLU lists, message list, preset
// image list) are not in this tree. This is their common form: the list's records in a grid, printed through
// PrintControl (print preview or the printer) from a data file of the list and the print format file
// ReportFormat.xml beside the program.
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of a list report.
	/// </summary>
	public abstract class ListReportForm : TableEditForm
	{
		/// <summary>The print format file PrintControl reads fonts, colours and alignment from.</summary>
		public const string FORMAT_FILE = "ReportFormat.xml";
		protected PrintControl m_printControl = new PrintControl();
		/// <summary>Title printed on each page.</summary>
		protected string m_sTitle;
		/// <summary>Images of the list's image column (each an ArrayList holding the bytes), or null.</summary>
		protected ArrayList m_aImages;

		/// <summary>The list's records, or null (its error shown) when they cannot be read.</summary>
		protected abstract DataTable ReadList();

		protected override void OnLoad(EventArgs e)
		{
			Text = m_sTitle = ResourceManage.GetString(m_sTitle);
			m_dataTable = ReadList();
			if (m_dataTable != null)
				base.OnLoad(e);
		}

		protected override void AddButtons()
		{
			AddButton("Preview", delegate { PrintList(true); });
			AddButton("Print", delegate { PrintList(false); });
			m_panelButtons.Controls.Add(m_printControl);
		}

		/// <summary>Writes the list's data file and prints it to the preview or the printer.</summary>
		private void PrintList(bool bPreview)
		{
			if (m_dataTable.Rows.Count == 0)
			{
				ShowMessage(ResourceManage.GetString("There is no data to print."));
				return;
			}
			// Table sizes its page count by image rows only when the data file's name ends so.
			string sFile = Path.Combine(Path.GetTempPath(), GetType().Name + (m_aImages != null ? "ImageReport.xml" : "Report.xml"));
			ArrayList aFieldNames = new ArrayList();
			ArrayList aRecords = new ArrayList();
			WriteData(sFile, aFieldNames, aRecords);
			m_printControl.XmlFormat = Path.Combine(Application.StartupPath, FORMAT_FILE);
			m_printControl.XmlData = sFile;
			m_printControl.imageData = m_aImages;
			m_printControl.FieldNames = aFieldNames;
			m_printControl.Records = aRecords;
			if (bPreview)
				m_printControl.Preview();
			else
				m_printControl.Print();
		}

		/// <summary>
		/// The data file as PrintControl reads it: under root a title, then the table (drawn last, so that it
		/// decides the pages) with its head row and a body row per record; sizes in millimetres.
		/// </summary>
		private void WriteData(string sFile, ArrayList aFieldNames, ArrayList aRecords)
		{
			if (m_aImages != null)
				m_aImages.Clear();
			XmlDocument doc = new XmlDocument();
			XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement(PrintElement.ROOT));
			XmlElement title = (XmlElement)root.AppendChild(doc.CreateElement(PrintElement.TITLE));
			Item(title, "item", m_sTitle, 10, 8);
			XmlElement table = Item(root, PrintElement.TABLE, null, 10, 20);
			int nWidth = 180 / m_dataTable.Columns.Count;
			XmlElement head = Row(table, PrintElement.TABLE_HEAD, 12);
			foreach (DataColumn column in m_dataTable.Columns)
			{
				Cell(head, ResourceManage.GetString(column.ColumnName), nWidth, "center");
				aFieldNames.Add(column.ColumnName);
			}
			XmlElement body = (XmlElement)table.AppendChild(doc.CreateElement(PrintElement.TABLE_BODY));
			foreach (DataRow row in m_dataTable.Rows)
			{
				XmlElement tr = (XmlElement)body.AppendChild(doc.CreateElement("tr"));
				tr.SetAttribute("height", m_aImages != null ? "25" : "6");
				ArrayList aRecord = new ArrayList();
				foreach (DataColumn column in m_dataTable.Columns)
				{
					object value = row[column];
					string sText = Convert.ToString(value);
					if (value is byte[])
					{
						// an image cell names its image by index
						sText = PrintElement.IMAGE_FLAG + m_aImages.Count;
						m_aImages.Add(new ArrayList { value });
					}
					Cell(tr, sText, nWidth, value is string ? "near" : "far");
					aRecord.Add(sText);
				}
				aRecords.Add(aRecord);
			}
			doc.Save(sFile);
		}

		private static XmlElement Item(XmlElement parent, string sName, string sText, int x, int y)
		{
			XmlElement item = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(sName));
			item.SetAttribute("x", x.ToString());
			item.SetAttribute("y", y.ToString());
			if (sText != null)
				item.InnerText = sText;
			return item;
		}

		private static XmlElement Row(XmlElement table, string sPart, int nHeight)
		{
			XmlElement part = (XmlElement)table.AppendChild(table.OwnerDocument.CreateElement(sPart));
			XmlElement tr = (XmlElement)part.AppendChild(table.OwnerDocument.CreateElement("tr"));
			tr.SetAttribute("height", nHeight.ToString());
			return tr;
		}

		private static void Cell(XmlElement tr, string sText, int nWidth, string sAlign)
		{
			XmlElement td = (XmlElement)tr.AppendChild(tr.OwnerDocument.CreateElement("td"));
			td.SetAttribute("width", nWidth.ToString());
			td.SetAttribute("align", sAlign);
			td.InnerText = sText;
		}

		/// <summary>Reads a table the setup offers; null (its error shown) when it cannot.</summary>
		protected DataTable Read(SlpDataTableId nTableId)
		{
			SlpDbTable table = m_SlpClient.GetTable(nTableId);
			if (table == null)
				return null;
			DataTable dataTable;
			SlpErrCode nErrCode = table.Get(out dataTable);
			if (nErrCode != SlpErrCode.OK)
			{
				ClientUtils.ShowErrorMessage(nErrCode);
				return null;
			}
			return dataTable;
		}
	}
}
