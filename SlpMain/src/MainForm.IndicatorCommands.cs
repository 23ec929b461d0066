/*
 * Menu command handlers for the main MDI form: they open child forms, push items to Pricer ESL,
 * set up allergens, reselect the tree menu, lay out the logo and close child forms. Most Do*
 * handlers follow one pattern: build the form, give it the client, load its data table with Get,
 * then either show the error code or call ShowForm. Any exception is logged to the event log and
 * reported as InternalSoftError. OnMdiChildActivate records each activated child in
 * monitoringFormList, and MonitoringForm later closes those entries and sets the flag that
 * IsMenuChnaging reports.
 */
using System;
using System.Windows.Forms;
using Teltavik.Slp;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.SlpClientTools.Indicator;
using Teltavik.Slp.UI;
using Teltavik.Slp.UI.Behavior;
using Teltavik.Slp.UI.WinControls;
using SlpApp = Teltavik.Slp.SlpApp;

namespace SlpMain
{
	public partial class MainForm : FormEx, IParentForm
	{
		/// <summary>
		/// Closes the active form and then the previous form, and swallows any exception so that
		/// the main form's own Close() still runs.
		/// </summary>
		private void buttonClose_Click(object sender, EventArgs e)
		{
			try
			{
				if (m_ActiveForm != null)
				{
					m_ActiveForm.Close();
				}
				if (m_PreviousForm != null)
				{
					m_PreviousForm.Close();
				}
			}
			catch
			{
			}
			Close();
		}

		/// <summary>
		/// Searches only the direct Controls of the form, not nested ones, and returns the first
		/// MdiClient found, or null if there is none.
		/// </summary>
		public static MdiClient GetMdiClient(Form f)
		{
			foreach (Control control in f.Controls)
			{
				MdiClient mdiClient = control as MdiClient;
				if (mdiClient != null)
				{
					return mdiClient;
				}
			}
			return null;
		}

		private void DoIndicatorItem()
		{
			try
			{
				// No table is loaded here; the form gets only the client.
				SelectTableIzItemForm form = new SelectTableIzItemForm
				{
					m_SlpClient = m_SlpClient
				};
				ShowForm(form);
			}
			catch (Exception exception)
			{
				SlpClient.m_EventLog.LogException(exception);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		private void DoIndicatorBlend()
		{
			try
			{
				SelectTableIzBlend form = new SelectTableIzBlend
				{
					m_SlpClient = m_SlpClient,
					m_table = m_SlpClient.GetTable(SlpDataTableId.IzBlend)
				};
				// Get reports failure as a nonzero SlpErrCode; in that case only the error is
				// shown, and the constructed form is dropped without ShowForm.
				SlpErrCode err = form.m_table.Get(out var table);
				if (err != 0)
				{
					ClientUtils.ShowErrorMessage(err);
				}
				else
				{
					form.m_dataTable = table;
					ShowForm(form);
				}
			}
			catch (Exception exception)
			{
				SlpClient.m_EventLog.LogException(exception);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		private void DoIndicatorManufacturer()
		{
			try
			{
				SelectTableIzManufacturer form = new SelectTableIzManufacturer
				{
					m_SlpClient = m_SlpClient,
					m_table = m_SlpClient.GetTable(SlpDataTableId.IzManufacturer)
				};
				// Same load-then-show rule as the blend handler: a nonzero code stops the form
				// from opening.
				SlpErrCode err = form.m_table.Get(out var table);
				if (err != 0)
				{
					ClientUtils.ShowErrorMessage(err);
				}
				else
				{
					form.m_dataTable = table;
					ShowForm(form);
				}
			}
			catch (Exception exception)
			{
				SlpClient.m_EventLog.LogException(exception);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		private void DoIndicatorTare()
		{
			try
			{
				SelectTableIzTare form = new SelectTableIzTare
				{
					m_SlpClient = m_SlpClient,
					m_table = m_SlpClient.GetTable(SlpDataTableId.IzTare)
				};
				SlpErrCode err = form.m_table.Get(out var table);
				if (err != 0)
				{
					ClientUtils.ShowErrorMessage(err);
				}
				else
				{
					form.m_dataTable = table;
					ShowForm(form);
				}
			}
			catch (Exception exception)
			{
				SlpClient.m_EventLog.LogException(exception);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		/// <summary>
		/// The caller chooses the table id, so this one form type serves several message tables.
		/// </summary>
		private void DoIndicatorMessages(SlpDataTableId nTableId)
		{
			try
			{
				SelectTableIzMsg form = new SelectTableIzMsg
				{
					m_SlpClient = m_SlpClient,
					m_table = m_SlpClient.GetTable(nTableId)
				};
				SlpErrCode err = form.m_table.Get(out var table);
				if (err != 0)
				{
					ClientUtils.ShowErrorMessage(err);
				}
				else
				{
					form.m_dataTable = table;
					ShowForm(form);
				}
			}
			catch (Exception exception)
			{
				SlpClient.m_EventLog.LogException(exception);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		private void DoIndicatorInstruction()
		{
			try
			{
				SelectTableIzInstruction form = new SelectTableIzInstruction
				{
					m_SlpClient = m_SlpClient,
					m_table = m_SlpClient.GetTable(SlpDataTableId.IzInstruction)
				};
				SlpErrCode err = form.m_table.Get(out var table);
				if (err != 0)
				{
					ClientUtils.ShowErrorMessage(err);
				}
				else
				{
					form.m_dataTable = table;
					ShowForm(form);
				}
			}
			catch (Exception exception)
			{
				SlpClient.m_EventLog.LogException(exception);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		private void DoIndicatorOperator()
		{
			try
			{
				SelectTableIzOperators form = new SelectTableIzOperators
				{
					m_SlpClient = m_SlpClient,
					m_table = m_SlpClient.GetTable(SlpDataTableId.IzOperator)
				};
				SlpErrCode err = form.m_table.Get(out var table);
				if (err != 0)
				{
					ClientUtils.ShowErrorMessage(err);
				}
				else
				{
					form.m_dataTable = table;
					ShowForm(form);
				}
			}
			catch (Exception exception)
			{
				SlpClient.m_EventLog.LogException(exception);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		private void DoIndicatorProductionTotal()
		{
			try
			{
				ProductionTotalsForm form = new ProductionTotalsForm
				{
					m_SlpClient = m_SlpClient
				};
				ShowForm(form);
			}
			catch (Exception exception)
			{
				SlpClient.m_EventLog.LogException(exception);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		private void DoIndicatorItemList(RptItemType nRptItemType)
		{
			try
			{
				// The report item type given by the caller becomes the form's m_Type.
				ItemForm form = new ItemForm
				{
					m_SlpClient = m_SlpClient,
					m_Type = nRptItemType
				};
				ShowForm(form);
			}
			catch (Exception exception)
			{
				SlpClient.m_EventLog.LogException(exception);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		private void DoUpdateAllPlusToPricerESL()
		{
			try
			{
				// The license is checked first; if it is not OK, nothing is sent and no message is
				// shown from this method.
				SlpErrCode slpErrCode = m_SlpClient.CheckPricerEslLicense(false);
				if (slpErrCode == SlpErrCode.OK)
				{
					slpErrCode = m_SlpClient.SendToPricerEslAllPlus(false);
					if (slpErrCode == SlpErrCode.OK)
					{
						MessageBox.Show(ResourceManage.GetString("Process Completed."), SlpApp.theApp.sSoftName);
					}
					else if (slpErrCode == SlpErrCode.ERR_UPDATE_PLUESL_ERROR)
					{
						MessageBox.Show(ResourceManage.GetString("Process Imcompleted. Refer to Server Log for detail."), SlpApp.theApp.sSoftName);
					}
					else
					{
						ClientUtils.ShowErrorMessage(slpErrCode);
					}
				}
			}
			catch (Exception exception)
			{
				SlpClient.m_EventLog.LogException(exception);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
			finally
			{
				// Runs on success, on failure and after a logged exception, so the menu selection
				// is always restored.
				ResetSelectedNode();
			}
		}

		public void DoSetupAllergen()
		{
			try
			{
				SetupAllergenSetting form = new SetupAllergenSetting
				{
					m_SlpClient = m_SlpClient,
					m_tableAllergen = m_SlpClient.GetTable(SlpDataTableId.Allergen)
				};
				// Two tables load in order, and the second is fetched only after the first
				// succeeds; the form opens only if both Get calls return zero. The variable table
				// is reused for the second result.
				SlpErrCode err = form.m_tableAllergen.Get(out var table);
				if (err != 0)
				{
					ClientUtils.ShowErrorMessage(err);
				}
				else
				{
					form.m_dataTableAllergen = table;
					form.m_tableAllergenItems = m_SlpClient.GetTable(SlpDataTableId.AllergenItems);
					err = form.m_tableAllergenItems.Get(out table);
					if (err != 0)
					{
						ClientUtils.ShowErrorMessage(err);
					}
					else
					{
						form.m_dataTableAllergenItems = table;
						ShowForm(form);
					}
				}
			}
			catch (Exception exception)
			{
				SlpClient.m_EventLog.LogException(exception);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		/// <summary>
		/// Restores the menu without searching for the configured default node.
		/// </summary>
		public void ResetSelectedNode()
		{
			ResetSelectedNode(bIsLoad: false);
		}

		public void ResetSelectedNode(bool bIsLoad)
		{
			// Assumes the tree has at least one top-level node, and that every node's Tag is a
			// NodeInfo, because both are used without checks.
			TreeNode selectedNode = treeViewMenu.SelectedNode;
			TreeNode treeNode = new TreeNode();
			treeNode = treeViewMenu.Nodes[0];
			if (treeNode != null)
			{
				if (selectedNode != null)
				{
					// The old selection gets its normal colors back: folder (None) nodes take the
					// parent color and all other nodes take the child color.
					selectedNode.BackColor = SlpColor.DefaultBackColor;
					if (((NodeInfo)selectedNode.Tag).Type == NodeInfo.NodeType.None)
					{
						selectedNode.ForeColor = SlpColor.ParentNodeForeColor;
					}
					else
					{
						selectedNode.ForeColor = SlpColor.ChileNodeForeColor;
					}
				}
				// On load, the node whose NodeInfo.Name equals m_sDefaultDispMenu is searched for
				// among folder children and top-level Item nodes; if none matches, Nodes[0] stays
				// the target.
				if (bIsLoad)
				{
					// Folder (None) nodes are searched among their children; one with no matching child
					// is skipped so the search continues at the next top-level node.
					foreach (TreeNode treeNode2 in treeViewMenu.Nodes)
					{
						if (((NodeInfo)treeNode2.Tag).Type == NodeInfo.NodeType.None)
						{
							TreeNode result = null;
							foreach (TreeNode treeNode3 in treeNode2.Nodes)
							{
								if (((NodeInfo)treeNode3.Tag).Name == SlpApp.theApp.theSetup.m_GeneralSettings.m_sDefaultDispMenu)
								{
									result = treeNode3;
									break;
								}
							}
							if (result == null)
							{
								continue;
							}
							treeNode = result;
							break;
						}
						// A top-level Item node can match directly, without a parent folder.
						if (((NodeInfo)treeNode2.Tag).Type == NodeInfo.NodeType.Item && ((NodeInfo)treeNode2.Tag).Name == SlpApp.theApp.theSetup.m_GeneralSettings.m_sDefaultDispMenu)
						{
							treeNode = treeNode2;
							break;
						}
					}
				}
				treeViewMenu.SelectedNode = treeNode;
				// When the chosen node has children, selection moves to its first child; for
				// example a folder target ends up on its first entry.
				if (treeNode.FirstNode != null)
				{
					treeViewMenu.SelectedNode = treeNode.FirstNode;
				}
				treeViewMenu.Focus();
			}
		}

		/// <summary>
		/// Sets m_IsMenuChange and leaves it set. The list is walked from the end so that RemoveAt
		/// on null entries does not shift indexes not yet visited. Non-null entries are closed but
		/// stay in the list.
		/// </summary>
		private void MonitoringForm(bool isFinalize)
		{
			m_IsMenuChange = true;
			try
			{
				int count = monitoringFormList.Count - 1;
				while (count >= 0)
				{
					if (monitoringFormList[count] == null)
					{
						monitoringFormList.RemoveAt(count);
					}
					else
					{
						monitoringFormList[count].Close();
					}
					count--;
				}
				// Afterwards every MDI child that is not yet disposed is closed, including any
				// that never passed through monitoringFormList.
				Form[] mdiChildren = base.MdiChildren;
				foreach (Form form in mdiChildren)
				{
					if (!form.IsDisposed)
					{
						form.Close();
					}
				}
			}
			catch (Exception exception)
			{
				SlpClient.m_EventLog.LogException(exception);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		protected override void OnMdiChildActivate(EventArgs e)
		{
			base.OnMdiChildActivate(e);
			// With no active child, ActiveMdiChild is null; IndexOf then finds any stored null, so
			// at most one null entry exists, and MonitoringForm removes it.
			if (monitoringFormList.IndexOf(base.ActiveMdiChild) == -1)
			{
				monitoringFormList.Add(base.ActiveMdiChild);
			}
		}

		public bool IsMenuChnaging()
		{
			return m_IsMenuChange;
		}

		private void SetLogoImage()
		{
			// The logo is read from the server path in the settings; the old bitmap is disposed
			// first so that each call keeps only one.
			string sLogoIconPath = SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogoIconPath;
			if (m_bmpLogo != null)
			{
				m_bmpLogo.Dispose();
			}
			global::System.Drawing.Image image = null;
			try
			{
				using (global::System.IO.MemoryStream streamDataInServer = ClientUtils.GetStreamDataInServer(sLogoIconPath))
				{
					if (streamDataInServer != null)
					{
						// The picture is copied into a new Bitmap inside the using blocks, so the
						// result does not depend on the stream, which is disposed right after.
						using (global::System.Drawing.Image imageFromStream = global::System.Drawing.Image.FromStream(streamDataInServer))
						{
							image = new global::System.Drawing.Bitmap(imageFromStream);
						}
					}
				}
				if (image != null)
				{
					// With a logo, the menu splitter sits at 555 and the close button at top 109;
					// without one, they sit at 660 and 7.
					pictureBox1.Visible = true;
					splitContainerMenu.SplitterDistance = 555;
					buttonClose.Top = 109;
					int width = image.Width;
					int height = image.Height;
					// Scaling keeps the aspect ratio, width first, then height. Example: a 400x300
					// image in a 200x100 box gives width 200 and height 150, then height 100 and
					// width 200*100/150 = 133.
					if (image.Width > pictureBox1.Width)
					{
						height = (int)((double)height * ((double)pictureBox1.Width / (double)width));
						width = pictureBox1.Width;
					}
					if (height > pictureBox1.Height)
					{
						width = (int)((double)width * ((double)pictureBox1.Height / (double)height));
						height = pictureBox1.Height;
					}
					// The scaled copy is kept in m_bmpLogo for display and for disposal on the
					// next call; the unscaled image is disposed in finally.
					m_bmpLogo = new global::System.Drawing.Bitmap(width, height);
					using (global::System.Drawing.Graphics graphics = global::System.Drawing.Graphics.FromImage(m_bmpLogo))
					{
						graphics.DrawImage(image, 0, 0, width, height);
					}
					pictureBox1.Image = m_bmpLogo;
				}
				else
				{
					pictureBox1.Visible = false;
					pictureBox1.Image = null;
					splitContainerMenu.SplitterDistance = 660;
					buttonClose.Top = 7;
				}
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				if (image != null)
				{
					image.Dispose();
				}
			}
		}

		private void RefreshAllowPricerESL()
		{
			try
			{
				// Runs only when general setting 60 is on. A passing license check turns the ESL
				// connection on and pushes all PLUs; a failing one turns it off. Exceptions are
				// only logged, with no dialog.
				if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(60))
				{
					if (m_SlpClient.CheckPricerEslLicense(true) == SlpErrCode.OK)
					{
						m_SlpClient.SetConnectToEslLicense(true);
						m_SlpClient.SendToPricerEslAllPlus(true);
					}
					else
					{
						m_SlpClient.SetConnectToEslLicense(false);
					}
				}
			}
			catch (Exception exception)
			{
				SlpApp.theApp.m_EventLog.LogException(exception);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes the form's components container, but only on an explicit dispose, then
			// defers to the base class.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
