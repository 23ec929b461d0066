/*
 * Pop-up with two hover buttons that run the designer's convert-to-master and set-master-report
 * actions. The constructor gives ClickAction an empty delegate, stores the designer, builds the
 * buttons, applies localized texts, enables each button by QueryActionEnabled and scales the
 * button images to the current DPI. Each click first invokes ClickAction and then executes its
 * designer action.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Advanced.Win.Internal;
using GrapeCity.ActiveReports.Advanced.Win.Resources;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
	internal class MasterReportPopUpPanel : PopUpPanel
	{
		private Designer _designer;

		internal Action ClickAction;

		private IContainer components;

		private HoverButton setMasterBtn;

		private HoverButton convertToMasterBtn;

		public MasterReportPopUpPanel(Designer designer)
		{
			// Starts as an empty delegate, so a click works before any owner assigns a callback.
			// The clicks still null-check it because the field can be reassigned to null.
			ClickAction = delegate
			{
			};
			_designer = designer;
			InitializeComponent();
			LocalizeComponent();
			// Needs both the designer and the buttons, hence it runs after both are set. It is
			// internal, so it can be called again when the designer's state changes.
			EnableButtons();
			ScaleToCurrentDpi();
		}

		public void LocalizeComponent()
		{
			((Control)(object)convertToMasterBtn).Text = AdvancedResources.ConvertToMasterReportText;
			((Control)(object)setMasterBtn).Text = AdvancedResources.SetMasterReportText;
		}

		private void convertToMasterBtn_Click(object sender, EventArgs e)
		{
			// ClickAction runs before the designer action, so the owner is notified first.
			ClickAction?.Invoke();
			_designer?.ExecuteAction(DesignerAction.ConvertToMaster);
		}

		private void setMasterBtn_Click(object sender, EventArgs e)
		{
			ClickAction?.Invoke();
			_designer?.ExecuteAction(DesignerAction.SetMasterReport);
		}

		private void ScaleToCurrentDpi()
		{
			DpiScaling.ScaleImageToCurrentDpi(convertToMasterBtn);
			DpiScaling.ScaleImageToCurrentDpi(setMasterBtn);
		}

		internal void EnableButtons()
		{
			((Control)(object)convertToMasterBtn).Enabled = _designer.QueryActionEnabled(DesignerAction.ConvertToMaster);
			((Control)(object)setMasterBtn).Enabled = _designer.QueryActionEnabled(DesignerAction.SetMasterReport);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(MasterReportPopUpPanel));
			setMasterBtn = new HoverButton();
			convertToMasterBtn = new HoverButton();
			((Control)this).SuspendLayout();
			setMasterBtn.Active = false;
			setMasterBtn.ActiveColor = Color.FromArgb(241, 241, 241);
			setMasterBtn.ActiveFontColor = Color.Empty;
			componentResourceManager.ApplyResources(setMasterBtn, "setMasterBtn");
			((Control)setMasterBtn).BackColor = Color.FromArgb(241, 241, 241);
			((ButtonBase)setMasterBtn).FlatAppearance.BorderSize = 0;
			setMasterBtn.HoverColor = Color.FromArgb(224, 224, 224);
			setMasterBtn.HoverFontColor = Color.Empty;
			setMasterBtn.IsTextShown = true;
			((Control)setMasterBtn).Name = "setMasterBtn";
			setMasterBtn.NonActiveColor = Color.FromArgb(241, 241, 241);
			setMasterBtn.NonActiveFontColor = Color.Empty;
			((ButtonBase)setMasterBtn).UseVisualStyleBackColor = false;
			((Control)setMasterBtn).Click += setMasterBtn_Click;
			convertToMasterBtn.Active = false;
			convertToMasterBtn.ActiveColor = Color.FromArgb(241, 241, 241);
			convertToMasterBtn.ActiveFontColor = Color.Empty;
			componentResourceManager.ApplyResources(convertToMasterBtn, "convertToMasterBtn");
			((Control)convertToMasterBtn).BackColor = Color.FromArgb(241, 241, 241);
			((ButtonBase)convertToMasterBtn).FlatAppearance.BorderSize = 0;
			convertToMasterBtn.HoverColor = Color.FromArgb(224, 224, 224);
			convertToMasterBtn.HoverFontColor = Color.Empty;
			convertToMasterBtn.IsTextShown = true;
			((Control)convertToMasterBtn).Name = "convertToMasterBtn";
			convertToMasterBtn.NonActiveColor = Color.FromArgb(241, 241, 241);
			convertToMasterBtn.NonActiveFontColor = Color.Empty;
			((ButtonBase)convertToMasterBtn).UseVisualStyleBackColor = false;
			((Control)convertToMasterBtn).Click += convertToMasterBtn_Click;
			componentResourceManager.ApplyResources(this, "$this");
			((ContainerControl)this).AutoScaleMode = AutoScaleMode.Dpi;
			((Control)this).BackColor = Color.FromArgb(224, 224, 224);
			((Control)this).Controls.Add((Control)(object)setMasterBtn);
			((Control)this).Controls.Add((Control)(object)convertToMasterBtn);
			((Control)this).Name = "MasterReportPopUpPanel";
			((Control)this).ResumeLayout(false);
		}
	}
}
