// Written for the build: the library window of ConfigManager, from its callers (ConfigManager.*,
// EditLabel, EditLabelUnitList). It shows a library (SlpConfigLibrary) as a tree of models, each with
// its config, label format, logo and field title groups. The master library is read from and
// written to the database tables; another library comes from a file.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class LibraryManager : FormEx
	{
		/// <summary>
		/// Tag of the group nodes under a model node.
		/// </summary>
		public enum ViewLibraryImages
		{
			Config,
			Label,
			Logo,
			Title,
		}

		/// <summary>
		/// Text of a label format node: number and name.
		/// </summary>
		public const string FORMAT_TITLE = "{0}: {1}";

		public SlpClient m_SlpClient;
		public SlpConfigLibrary m_Library;
		public string m_sLibraryPath = "";
		public bool m_bMaster = false;
		public bool m_bIsModified = false;
		public bool m_bShowAllTitles = true;
		public LibraryTreeView treeView1;

		public LibraryManager()
		{
			treeView1 = new LibraryTreeView();
			treeView1.Dock = DockStyle.Fill;
			treeView1.HideSelection = false;
			treeView1.DoubleClick += new EventHandler(treeView1_DoubleClick);
			Controls.Add(treeView1);
			Size = new Size(400, 500);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (m_Library == null)
			{
				m_Library = m_bMaster ? LoadMasterLibrary() : new SlpConfigLibrary();
			}
			treeView1.Nodes.Clear();
			foreach (SlpConfigDataSet dataSet in m_Library.m_aDataSets)
			{
				AddRootNode(dataSet.m_nModel, SlpUtils.GetScaleModelName(dataSet.m_nModel));
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (m_bIsModified && !m_bMaster && m_sLibraryPath != "")
			{
				DialogResult res = MessageBox.Show(ResourceManage.GetString("Save changes?"), Text, MessageBoxButtons.YesNoCancel);
				if (res == DialogResult.Cancel)
				{
					e.Cancel = true;
					return;
				}
				if (res == DialogResult.Yes)
				{
					SaveLibraryFile();
				}
			}
			base.OnClosing(e);
		}

		#region Library data

		private SlpConfigLibrary LoadMasterLibrary()
		{
			SlpConfigLibrary library = new SlpConfigLibrary();
			library.m_sName = ResourceManage.GetString("Master Library File");
			ArrayList aDataSets;
			if (m_SlpClient == null || m_SlpClient.GetAllRecords(SlpDataTableId.ConfigDataSet, null, out aDataSets) != SlpErrCode.OK || aDataSets == null)
			{
				return library;
			}
			foreach (ArrayList rec in aDataSets)
			{
				SlpScaleModel nModel = (SlpScaleModel)Convert.ToInt32(rec[(int)ConfigDataSetTable.DataFields.Model]);
				if (library.GetDataSet(nModel) != null)
				{
					continue;
				}
				SlpConfigDataSet dataSet = NewDataSet(library, nModel);
				ReadTable(dataSet, SlpDataTableId.LabelFormat);
				ReadTable(dataSet, SlpDataTableId.Logos);
				ReadTable(dataSet, SlpDataTableId.FieldTitles);
			}
			return library;
		}

		private SlpConfigDataSet NewDataSet(SlpConfigLibrary library, SlpScaleModel nModel)
		{
			SlpConfigDataSet dataSet = new SlpConfigDataSet();
			dataSet.m_nModel = nModel;
			dataSet.m_sName = SlpUtils.GetScaleModelName(nModel);
			dataSet.m_nCountryVersion = SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion;
			dataSet.m_Library = library;
			library.m_aDataSets.Add(dataSet);
			return dataSet;
		}

		private SlpConfigDataSet GetDataSet(SlpScaleModel nModel)
		{
			SlpConfigDataSet dataSet = m_Library.GetDataSet(nModel);
			return dataSet ?? NewDataSet(m_Library, nModel);
		}

		/// <summary>
		/// Reads the records of one table that belong to the data set's model into the data set.
		/// </summary>
		private SlpErrCode ReadTable(SlpConfigDataSet dataSet, SlpDataTableId nTable)
		{
			int nDataSetId;
			ArrayList aRecords;
			SlpErrCode err = m_SlpClient.GetDataSetId(dataSet.m_nModel, false, out nDataSetId);
			if (err != SlpErrCode.OK || nDataSetId <= 0)
			{
				return err;
			}
			err = m_SlpClient.GetAllRecords(nTable, null, out aRecords);
			if (err != SlpErrCode.OK || aRecords == null)
			{
				return err;
			}
			SlpSetupLabel setup = SlpApp.theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(dataSet.m_nModel);
			switch (nTable)
			{
				case SlpDataTableId.LabelFormat:
					dataSet.m_aLabelFormats.Clear();
					foreach (ArrayList rec in aRecords)
					{
						if (Convert.ToInt32(rec[(int)LABFMT_FIELDS.DATASET]) != nDataSetId) continue;
						SlpLabelFormat label = new SlpLabelFormat();
						label.m_LabelSetup = setup;
						label.m_cfgDataSet = dataSet;
						label.m_aTitles = dataSet.m_aTitles;
						byte[] aData = rec[(int)LABFMT_FIELDS.LABEL_DATA] as byte[];
						if (aData != null && aData.Length > 0)
						{
							label.ConvertFromScale(aData, aData.Length, dataSet.m_nModel);
						}
						label.m_nModel = dataSet.m_nModel;
						label.m_Header.m_nFormatNo = Convert.ToInt32(rec[(int)LABFMT_FIELDS.LABEL_NO]);
						label.m_sLabelName = Convert.ToString(rec[(int)LABFMT_FIELDS.NAME]);
						dataSet.InsertLabel(label);
					}
					break;
				case SlpDataTableId.Logos:
					dataSet.m_aLogos.Clear();
					foreach (ArrayList rec in aRecords)
					{
						if (Convert.ToInt32(rec[(int)LOGO_FIELDS.DATASET]) != nDataSetId) continue;
						SlpLogo logo = new SlpLogo();
						logo.m_nModel = dataSet.m_nModel;
						logo.m_nLogoNo = Convert.ToInt32(rec[(int)LOGO_FIELDS.LOGO_NO]);
						logo.m_sLogoName = Convert.ToString(rec[(int)LOGO_FIELDS.NAME]);
						logo.SetImageData(rec[(int)LOGO_FIELDS.BITMAP_DATA] as byte[],
							Convert.ToInt64(rec[(int)LOGO_FIELDS.BMP_DATA_LENGTH]),
							Convert.ToInt32(rec[(int)LOGO_FIELDS.BMP_COMPRESSION]));
						dataSet.InsertLogo(logo);
					}
					break;
				case SlpDataTableId.FieldTitles:
					dataSet.m_aTitles.Clear();
					foreach (ArrayList rec in aRecords)
					{
						// Title_No, DataSet_No, TitleText (Unicode bytes)
						if (Convert.ToInt32(rec[1]) != nDataSetId) continue;
						SlpFieldTitle title = new SlpFieldTitle();
						title.m_nModel = dataSet.m_nModel;
						title.m_nTitleNo = Convert.ToInt32(rec[0]);
						byte[] aText = rec[2] as byte[];
						title.m_strTitleText = aText == null ? Convert.ToString(rec[2]) : Encoding.Unicode.GetString(aText).TrimEnd('\0');
						dataSet.InsertTitle(title);
					}
					break;
			}
			return SlpErrCode.OK;
		}

		/// <summary>
		/// Writes the items of one table numbered nStart to nEnd for the model to the database.
		/// </summary>
		private SlpErrCode WriteTable(SlpScaleModel nModel, SlpDataTableId nTable, int nStart, int nEnd)
		{
			SlpConfigDataSet dataSet = m_Library == null ? null : m_Library.GetDataSet(nModel);
			if (dataSet == null || m_SlpClient == null)
			{
				return SlpErrCode.OK;
			}
			int nDataSetId;
			SlpErrCode err = m_SlpClient.GetDataSetId(nModel, true, out nDataSetId);
			if (err != SlpErrCode.OK)
			{
				return err;
			}
			ArrayList aFieldIds = new ArrayList();
			ArrayList aRecords = new ArrayList();
			switch (nTable)
			{
				case SlpDataTableId.LabelFormat:
					aFieldIds.AddRange(new int[] { (int)LABFMT_FIELDS.LABEL_NO, (int)LABFMT_FIELDS.NAME, (int)LABFMT_FIELDS.DATASET, (int)LABFMT_FIELDS.LABEL_DATA });
					foreach (SlpLabelFormat label in dataSet.m_aLabelFormats)
					{
						int nNo = label.m_Header.m_nFormatNo;
						if (nNo < nStart || nNo > nEnd) continue;
						SlpCommsSerialize ar;
						byte[] aBuffer = new byte[LabelFormatTable.nMaxDataLength];
						err = label.ConvertToScale(aBuffer, aBuffer.Length, nModel, out ar);
						if (err != SlpErrCode.OK)
						{
							return err;
						}
						byte[] aData = new byte[ar.m_nOffset];
						Array.Copy(ar.m_aData, aData, ar.m_nOffset);
						aRecords.Add(new ArrayList(new object[] { nNo, label.m_sLabelName, nDataSetId, aData }));
					}
					break;
				case SlpDataTableId.Logos:
					aFieldIds.AddRange(new int[] { (int)LOGO_FIELDS.LOGO_NO, (int)LOGO_FIELDS.NAME, (int)LOGO_FIELDS.DATASET, (int)LOGO_FIELDS.BMP_COMPRESSION, (int)LOGO_FIELDS.BMP_DATA_LENGTH, (int)LOGO_FIELDS.BITMAP_DATA });
					foreach (SlpLogo logo in dataSet.m_aLogos)
					{
						if (logo.m_nLogoNo < nStart || logo.m_nLogoNo > nEnd) continue;
						long nLength;
						int nCompress;
						byte[] aImage = logo.GetImageData(out nLength, out nCompress);
						aRecords.Add(new ArrayList(new object[] { logo.m_nLogoNo, logo.m_sLogoName, nDataSetId, nCompress, (int)nLength, aImage }));
					}
					break;
				case SlpDataTableId.FieldTitles:
					aFieldIds.AddRange(new int[] { 0, 1, 2 });
					foreach (SlpFieldTitle title in dataSet.m_aTitles)
					{
						if (title.m_nTitleNo < nStart || title.m_nTitleNo > nEnd) continue;
						aRecords.Add(new ArrayList(new object[] { title.m_nTitleNo, nDataSetId, Encoding.Unicode.GetBytes(title.m_strTitleText ?? "") }));
					}
					break;
			}
			if (aRecords.Count == 0)
			{
				return SlpErrCode.OK;
			}
			return m_SlpClient.SubmitRecordUpdates(nTable, aFieldIds, aRecords);
		}

		public SlpErrCode UpdateLabelFormatTable(SlpScaleModel nModel, int nStart, int nEnd)
		{
			return WriteTable(nModel, SlpDataTableId.LabelFormat, nStart, nEnd);
		}

		public SlpErrCode UpdateLogoTable(SlpScaleModel nModel, int nStart, int nEnd)
		{
			return WriteTable(nModel, SlpDataTableId.Logos, nStart, nEnd);
		}

		public SlpErrCode UpdateFieldTitleTable(SlpScaleModel nModel, int nStart, int nEnd)
		{
			return WriteTable(nModel, SlpDataTableId.FieldTitles, nStart, nEnd);
		}

		public void SaveLibraryFile()
		{
			if (string.IsNullOrEmpty(m_sLibraryPath))
			{
				using (SaveFileDialog dlg = new SaveFileDialog())
				{
					dlg.Filter = ResourceManage.GetString("TitleLibraryFilter");
					if (dlg.ShowDialog() != DialogResult.OK)
					{
						return;
					}
					m_sLibraryPath = dlg.FileName;
				}
			}
			using (FileStream fs = new FileStream(m_sLibraryPath, FileMode.Create, FileAccess.Write))
			{
				SlpArchive archive = new SlpArchive(new BinaryWriter(fs));
				m_Library.SlpSerialize(archive);
				archive.BinWriter.Flush();
			}
			m_bIsModified = false;
		}

		/// <summary>
		/// Copies every label format, logo and field title of another library into this one.
		/// </summary>
		public void CopyFromLibrary(SlpConfigLibrary library)
		{
			foreach (SlpConfigDataSet source in library.m_aDataSets)
			{
				SlpConfigDataSet dataSet = GetDataSet(source.m_nModel);
				foreach (SlpLabelFormat label in source.m_aLabelFormats)
				{
					SlpLabelFormat copy = label.Clone();
					copy.m_cfgDataSet = dataSet;
					dataSet.InsertLabel(copy);
				}
				foreach (SlpLogo logo in source.m_aLogos)
				{
					dataSet.InsertLogo(logo.Clone());
				}
				foreach (SlpFieldTitle title in source.m_aTitles)
				{
					dataSet.InsertTitle(title.Clone());
				}
				if (m_bMaster)
				{
					UpdateLabelFormatTable(source.m_nModel, 0, int.MaxValue);
					UpdateLogoTable(source.m_nModel, 0, int.MaxValue);
					UpdateFieldTitleTable(source.m_nModel, 0, int.MaxValue);
				}
			}
			m_bIsModified = true;
			OnLoad(EventArgs.Empty);
		}

		public void ImportTitles(ArrayList aTitles, SlpScaleModel nModel)
		{
			SlpConfigDataSet dataSet = GetDataSet(nModel);
			foreach (SlpFieldTitle title in aTitles)
			{
				title.m_nModel = nModel;
				dataSet.InsertTitle(title);
			}
			if (m_bMaster)
			{
				UpdateFieldTitleTable(nModel, 0, int.MaxValue);
			}
			m_bIsModified = true;
			RefreshTitleDisplay(nModel);
		}

		/// <summary>
		/// The field titles a label can use: those of its model's data set.
		/// </summary>
		public SlpArrayList GetActiveTextIdList(SlpLabelFormat labelFormat)
		{
			if (labelFormat == null)
			{
				return new SlpArrayList();
			}
			SlpConfigDataSet dataSet = m_Library == null ? null : m_Library.GetDataSet(labelFormat.m_nModel);
			return dataSet != null ? dataSet.m_aTitles : labelFormat.m_aTitles;
		}

		#endregion

		#region Tree

		public void AddRootNode(SlpScaleModel nModel, string sModel)
		{
			if (m_Library == null)
			{
				m_Library = new SlpConfigLibrary();
			}
			SlpConfigDataSet dataSet = GetDataSet(nModel);
			TreeNode root = new TreeNode(sModel);
			root.Tag = nModel;
			root.ImageIndex = root.SelectedImageIndex = 1;
			foreach (ViewLibraryImages group in Enum.GetValues(typeof(ViewLibraryImages)))
			{
				TreeNode groupNode = new TreeNode(ResourceManage.GetString(group.ToString()));
				groupNode.Tag = group;
				groupNode.ImageIndex = groupNode.SelectedImageIndex = 2;
				root.Nodes.Add(groupNode);
			}
			treeView1.Nodes.Add(root);
			FillGroups(root, dataSet);
		}

		private void FillGroups(TreeNode root, SlpConfigDataSet dataSet)
		{
			foreach (TreeNode groupNode in root.Nodes)
			{
				groupNode.Nodes.Clear();
				switch ((ViewLibraryImages)groupNode.Tag)
				{
					case ViewLibraryImages.Config:
						if (dataSet.m_ScaleConfig != null)
						{
							AddItemNode(groupNode, dataSet.m_sName, dataSet.m_ScaleConfig);
						}
						break;
					case ViewLibraryImages.Label:
						foreach (SlpLabelFormat label in dataSet.m_aLabelFormats)
						{
							AddItemNode(groupNode, string.Format(FORMAT_TITLE, label.m_Header.m_nFormatNo, label.m_sLabelName), label);
						}
						break;
					case ViewLibraryImages.Logo:
						foreach (SlpLogo logo in dataSet.m_aLogos)
						{
							AddItemNode(groupNode, string.Format(FORMAT_TITLE, logo.m_nLogoNo, logo.m_sLogoName), logo);
						}
						break;
					case ViewLibraryImages.Title:
						SlpArrayList aUsed = m_bShowAllTitles ? null : UsedTitleNumbers(dataSet);
						foreach (SlpFieldTitle title in dataSet.m_aTitles)
						{
							if (aUsed == null || aUsed.Contains(title.m_nTitleNo))
							{
								AddItemNode(groupNode, string.Format(FORMAT_TITLE, title.m_nTitleNo, title.m_strTitleText), title);
							}
						}
						break;
				}
			}
		}

		private static void AddItemNode(TreeNode groupNode, string sText, object item)
		{
			TreeNode node = new TreeNode(sText);
			node.Tag = item;
			node.ImageIndex = node.SelectedImageIndex = 3;
			groupNode.Nodes.Add(node);
		}

		/// <summary>
		/// Numbers of the field titles that the model's label formats print.
		/// </summary>
		private static SlpArrayList UsedTitleNumbers(SlpConfigDataSet dataSet)
		{
			SlpArrayList aUsed = new SlpArrayList();
			foreach (SlpLabelFormat label in dataSet.m_aLabelFormats)
			{
				foreach (SlpLabelUnit unit in label.m_aUnits)
				{
					int nTextId = unit.m_UnitData.GetNumericValue((int)SlpLabelProp.TextId);
					if (nTextId > 0 && !aUsed.Contains(nTextId))
					{
						aUsed.Add(nTextId);
					}
				}
			}
			return aUsed;
		}

		private TreeNode GetRootNode(SlpScaleModel nModel)
		{
			foreach (TreeNode node in treeView1.Nodes)
			{
				if (node.Tag is SlpScaleModel && (SlpScaleModel)node.Tag == nModel)
				{
					return node;
				}
			}
			return null;
		}

		/// <summary>
		/// Reloads one table of the model node from the database (master) and redraws its groups.
		/// </summary>
		public void RefreshTreeNode(TreeNode modelNode, SlpDataTableId nTable)
		{
			SlpScaleModel nModel = GetNodeScaleModel(modelNode);
			SlpConfigDataSet dataSet = GetDataSet(nModel);
			if (m_bMaster && m_SlpClient != null)
			{
				ReadTable(dataSet, nTable);
			}
			FillGroups(GetRootNode(nModel) ?? modelNode, dataSet);
		}

		public void RefreshTitleDisplay(SlpScaleModel nModel)
		{
			TreeNode root = GetRootNode(nModel);
			if (root != null)
			{
				FillGroups(root, GetDataSet(nModel));
			}
		}

		public SlpScaleModel GetNodeScaleModel(TreeNode node)
		{
			while (node != null && node.Parent != null)
			{
				node = node.Parent;
			}
			return node != null && node.Tag is SlpScaleModel ? (SlpScaleModel)node.Tag : SlpScaleModel.NoModel;
		}

		private ViewLibraryImages? GetNodeGroup(TreeNode node)
		{
			for (; node != null; node = node.Parent)
			{
				if (node.Tag is ViewLibraryImages)
				{
					return (ViewLibraryImages)node.Tag;
				}
			}
			return null;
		}

		private void treeView1_DoubleClick(object sender, EventArgs e)
		{
			TreeNode node = treeView1.CurrentNode;
			if (node == null) return;
			if (node.Tag is SlpLabelFormat) EditLabelFormat((SlpLabelFormat)node.Tag);
			else if (node.Tag is SlpLogo) EditLogo();
			else if (node.Tag is SlpFieldTitle) EditFieldTitle();
		}

		#endregion

		#region Label formats

		public void OnLabelUpdated(SlpLabelFormat labelFormat)
		{
			SlpConfigDataSet dataSet = GetDataSet(labelFormat.m_nModel);
			if (!dataSet.m_aLabelFormats.Contains(labelFormat))
			{
				labelFormat.m_cfgDataSet = dataSet;
				dataSet.InsertLabel(labelFormat);
			}
			if (m_bMaster)
			{
				UpdateLabelFormatTable(labelFormat.m_nModel, labelFormat.m_Header.m_nFormatNo, labelFormat.m_Header.m_nFormatNo);
			}
			m_bIsModified = true;
			TreeNode root = GetRootNode(labelFormat.m_nModel);
			if (root != null) FillGroups(root, dataSet);
		}

		public void EditLabelFormat(SlpLabelFormat labelFormat)
		{
			foreach (Form child in MdiParent.MdiChildren)
			{
				if (child is EditLabel && ((EditLabel)child).m_SlpLabelFormat == labelFormat)
				{
					child.Activate();
					return;
				}
			}
			EditLabel edit = new EditLabel();
			edit.m_SlpClient = m_SlpClient;
			edit.m_bMaster = m_bMaster;
			edit.m_SlpLabelFormat = labelFormat;
			edit.m_LibraryManager = this;
			edit.m_nLabelFormatNo = labelFormat.m_Header.m_nFormatNo;
			edit.m_SlpSetupLabel = labelFormat.m_LabelSetup;
			edit.MdiParent = MdiParent;
			edit.Show();
		}

		public void AddLabelFormat()
		{
			SlpScaleModel nModel = GetNodeScaleModel(treeView1.CurrentNode);
			if (nModel == SlpScaleModel.NoModel) return;
			SlpSetupLabel setup = SlpApp.theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(nModel);
			using (AddLabelProperties dlg = new AddLabelProperties())
			{
				dlg.m_LabelSetup = setup;
				if (dlg.ShowDialog(this) != DialogResult.OK) return;
				SlpConfigDataSet dataSet = GetDataSet(nModel);
				SlpLabelFormat label = new SlpLabelFormat();
				label.m_nModel = nModel;
				label.m_LabelSetup = setup;
				label.m_cfgDataSet = dataSet;
				label.m_aTitles = dataSet.m_aTitles;
				label.m_Header.m_nFormatNo = dlg.m_nLabelFormatNo;
				OnLabelUpdated(label);
				EditLabelFormat(label);
			}
		}

		public void EditLabelProperties()
		{
			TreeNode node = treeView1.CurrentNode;
			if (node == null || !(node.Tag is SlpLabelFormat)) return;
			SlpLabelFormat label = (SlpLabelFormat)node.Tag;
			using (EditLabelProperties dlg = new EditLabelProperties())
			{
				dlg.m_SlpClient = m_SlpClient;
				dlg.m_LabelFormat = label;
				dlg.m_LabelSetup = label.m_LabelSetup;
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					OnLabelUpdated(label);
				}
			}
		}

		#endregion

		#region Logos

		private void ShowLogoDialog(SlpLogo logo, SlpScaleModel nModel)
		{
			SlpConfigDataSet dataSet = GetDataSet(nModel);
			using (AddLogo dlg = new AddLogo())
			{
				dlg.m_SlpClient = m_SlpClient;
				dlg.m_nModel = nModel;
				dlg.m_cfgDataSet = dataSet;
				dlg.m_bIsAdd = logo == null;
				if (logo != null)
				{
					dlg.m_nLogoNo = logo.m_nLogoNo;
					dlg.m_sLogoName = logo.m_sLogoName;
					dlg.m_aLogoImage = logo.m_aLogoImage;
					dlg.m_nLogoLength = logo.m_nLogoLength;
					dlg.m_nIsCompressData = logo.m_nIsCompressData;
				}
				if (dlg.ShowDialog(this) != DialogResult.OK) return;
				if (logo == null)
				{
					logo = new SlpLogo();
					logo.m_nModel = nModel;
				}
				logo.m_nLogoNo = dlg.m_nLogoNo;
				logo.m_sLogoName = dlg.m_sLogoName;
				logo.SetImageData(dlg.m_aLogoImage, dlg.m_nLogoLength, dlg.m_nIsCompressData);
				if (!dataSet.m_aLogos.Contains(logo))
				{
					dataSet.InsertLogo(logo);
				}
			}
			if (m_bMaster)
			{
				UpdateLogoTable(nModel, logo.m_nLogoNo, logo.m_nLogoNo);
			}
			m_bIsModified = true;
			RefreshTitleDisplay(nModel);
		}

		public void AddLogo()
		{
			SlpScaleModel nModel = GetNodeScaleModel(treeView1.CurrentNode);
			if (nModel != SlpScaleModel.NoModel) ShowLogoDialog(null, nModel);
		}

		public void EditLogo()
		{
			TreeNode node = treeView1.CurrentNode;
			if (node != null && node.Tag is SlpLogo) ShowLogoDialog((SlpLogo)node.Tag, GetNodeScaleModel(node));
		}

		#endregion

		#region Field titles

		private void ShowTitleDialog(SlpFieldTitle title, SlpScaleModel nModel)
		{
			SlpConfigDataSet dataSet = GetDataSet(nModel);
			using (FieldTitleList dlg = new FieldTitleList())
			{
				dlg.m_SlpClient = m_SlpClient;
				dlg.aFieldTitles = dataSet.m_aTitles;
				dlg.m_titlesType = title == null ? FieldTitle.NewFieldTitle : FieldTitle.EditFieldTitle;
				if (title != null)
				{
					dlg.m_nTitleNo = title.m_nTitleNo;
					dlg.m_strTitleText = title.m_strTitleText;
				}
				if (dlg.ShowDialog(this) != DialogResult.OK) return;
				if (title == null)
				{
					title = new SlpFieldTitle();
					title.m_nModel = nModel;
				}
				title.m_nTitleNo = dlg.m_nTitleNo;
				title.m_strTitleText = dlg.m_strTitleText;
				if (!dataSet.m_aTitles.Contains(title))
				{
					dataSet.InsertTitle(title);
				}
			}
			if (m_bMaster)
			{
				UpdateFieldTitleTable(nModel, title.m_nTitleNo, title.m_nTitleNo);
			}
			m_bIsModified = true;
			RefreshTitleDisplay(nModel);
		}

		public void AddFieldTitle()
		{
			SlpScaleModel nModel = GetNodeScaleModel(treeView1.CurrentNode);
			if (nModel != SlpScaleModel.NoModel) ShowTitleDialog(null, nModel);
		}

		public void EditFieldTitle()
		{
			TreeNode node = treeView1.CurrentNode;
			if (node != null && node.Tag is SlpFieldTitle) ShowTitleDialog((SlpFieldTitle)node.Tag, GetNodeScaleModel(node));
		}

		public void DeleteFieldTitle(TreeNode node, bool bAsk)
		{
			DeleteFieldTitles(new ArrayList(new object[] { node }), bAsk);
		}

		public void DeleteFieldTitles(ArrayList aNodes, bool bAsk)
		{
			DeleteItems(aNodes, bAsk);
		}

		#endregion

		#region Copy, cut, paste, delete

		private ConfigManager Owner_ { get { return MdiParent as ConfigManager; } }

		public void DoCopyNodes()
		{
			if (Owner_ == null) return;
			Owner_.m_aPasteTreeNodes.Clear();
			foreach (TreeNode node in treeView1.SelectedNodes)
			{
				if (node.Tag is SlpLabelFormat || node.Tag is SlpLogo || node.Tag is SlpFieldTitle || node.Tag is SlpScaleConfig)
				{
					Owner_.m_aPasteTreeNodes.Add(node.Clone());
				}
			}
			Owner_.m_bufferTreeNode = Owner_.m_aPasteTreeNodes.Count > 0 ? (TreeNode)Owner_.m_aPasteTreeNodes[0] : null;
		}

		public void DoCutNodes()
		{
			DoCopyNodes();
			DeleteItems(new ArrayList(treeView1.SelectedNodes), false);
		}

		public void DoDeleteNodes()
		{
			DeleteItems(new ArrayList(treeView1.SelectedNodes), true);
		}

		private void DeleteItems(ArrayList aNodes, bool bAsk)
		{
			if (aNodes.Count == 0) return;
			if (bAsk && MessageBox.Show(ResourceManage.GetString("MsgAskDelete"), Text, MessageBoxButtons.OKCancel) != DialogResult.OK) return;
			ArrayList aModels = new ArrayList();
			foreach (TreeNode node in aNodes)
			{
				SlpScaleModel nModel = GetNodeScaleModel(node);
				SlpConfigDataSet dataSet = m_Library.GetDataSet(nModel);
				if (dataSet == null) continue;
				SlpDataTableId nTable;
				int nNo;
				if (node.Tag is SlpLabelFormat) { nNo = ((SlpLabelFormat)node.Tag).m_Header.m_nFormatNo; dataSet.RemoveLabel(nNo); nTable = SlpDataTableId.LabelFormat; }
				else if (node.Tag is SlpLogo) { nNo = ((SlpLogo)node.Tag).m_nLogoNo; dataSet.RemoveLogo(nNo); nTable = SlpDataTableId.Logos; }
				else if (node.Tag is SlpFieldTitle) { nNo = ((SlpFieldTitle)node.Tag).m_nTitleNo; dataSet.RemoveTitle(nNo); nTable = SlpDataTableId.FieldTitles; }
				else continue;
				if (m_bMaster && m_SlpClient != null)
				{
					int nDataSetId;
					if (m_SlpClient.GetDataSetId(nModel, false, out nDataSetId) == SlpErrCode.OK)
					{
						ArrayList aOps = new ArrayList();
						aOps.Add(DataOpType.Delete);
						ArrayList aModified, aDeleted;
						ArrayList aRecords = new ArrayList();
						aRecords.Add(new ArrayList(new object[] { nNo, nDataSetId }));
						ArrayList aFieldIds = new ArrayList(new int[] { 0, nTable == SlpDataTableId.FieldTitles ? 1 : 2 });
						m_SlpClient.SubmitRecordUpdates(nTable, aFieldIds, aRecords, null, aOps, null, out aModified, out aDeleted);
					}
				}
				if (!aModels.Contains(nModel)) aModels.Add(nModel);
			}
			foreach (SlpScaleModel nModel in aModels)
			{
				RefreshTitleDisplay(nModel);
			}
			m_bIsModified = true;
		}

		/// <summary>
		/// Pastes copies of the buffered items into the model of the target node.
		/// </summary>
		public void DoPasteMultiNode(TreeNode targetNode, ArrayList aSourceNodes)
		{
			if (targetNode == null || aSourceNodes == null) return;
			SlpScaleModel nModel = GetNodeScaleModel(targetNode);
			SlpConfigDataSet dataSet = GetDataSet(nModel);
			foreach (TreeNode source in aSourceNodes)
			{
				if (source.Tag is SlpLabelFormat)
				{
					SlpLabelFormat label = ((SlpLabelFormat)source.Tag).Clone();
					label.m_nModel = nModel;
					label.m_cfgDataSet = dataSet;
					dataSet.InsertLabel(label);
					if (m_bMaster) UpdateLabelFormatTable(nModel, label.m_Header.m_nFormatNo, label.m_Header.m_nFormatNo);
				}
				else if (source.Tag is SlpLogo)
				{
					SlpLogo logo = ((SlpLogo)source.Tag).Clone();
					logo.m_nModel = nModel;
					dataSet.InsertLogo(logo);
					if (m_bMaster) UpdateLogoTable(nModel, logo.m_nLogoNo, logo.m_nLogoNo);
				}
				else if (source.Tag is SlpFieldTitle)
				{
					SlpFieldTitle title = ((SlpFieldTitle)source.Tag).Clone();
					title.m_nModel = nModel;
					dataSet.InsertTitle(title);
					if (m_bMaster) UpdateFieldTitleTable(nModel, title.m_nTitleNo, title.m_nTitleNo);
				}
			}
			m_bIsModified = true;
			RefreshTitleDisplay(nModel);
		}

		#endregion
	}

	/// <summary>
	/// Tree with several selected nodes (Ctrl+click adds or removes one); CurrentNode is the
	/// focused one.
	/// </summary>
	public class LibraryTreeView : TreeView
	{
		private readonly ArrayList m_aSelected = new ArrayList();

		public TreeNode CurrentNode
		{
			get { return SelectedNode; }
			set { SelectedNode = value; }
		}

		public ArrayList SelectedNodes
		{
			get
			{
				if (m_aSelected.Count == 0 && SelectedNode != null)
				{
					return new ArrayList(new object[] { SelectedNode });
				}
				return m_aSelected;
			}
		}

		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect(e);
			if ((ModifierKeys & Keys.Control) == 0)
			{
				foreach (TreeNode node in m_aSelected) node.BackColor = BackColor;
				m_aSelected.Clear();
			}
			if (e.Node == null) return;
			if (m_aSelected.Contains(e.Node))
			{
				m_aSelected.Remove(e.Node);
				e.Node.BackColor = BackColor;
			}
			else
			{
				m_aSelected.Add(e.Node);
				e.Node.BackColor = SystemColors.Highlight;
			}
		}
	}
}
