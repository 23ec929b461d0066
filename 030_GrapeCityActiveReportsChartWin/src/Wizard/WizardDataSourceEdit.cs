/*
 * Lets the chart wizard choose or create the data source that drives its preview chart. The
 * WizardForm setter must run before any selection event, because the handlers dereference
 * wizardForm and its DesignerHost. A combo selection either creates a new data adapter through the
 * designer host or switches to an existing container component by name. After a change, the new
 * source is pushed to the preview chart and the wizard is notified. Members and NumericMembers
 * then expose the current source's fields.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.Chart.Win.Wizard
{
	internal class WizardDataSourceEdit : UserControl
	{
		/// <summary>
		/// Order matters: combo indices 0, 1 and 2 create the adapter at the same position here,
		/// and the list also decides whether the edit button is enabled.
		/// </summary>
		static readonly string[] AdaptersNames = new string[] { "System.Data.OleDb.OleDbDataAdapter",
																"System.Data.Odbc.OdbcDataAdapter",
																"Microsoft.Data.SqlClient.SqlDataAdapter"	};
        /// <summary>
        /// Item selected after creating an adapter fails or yields no query.
        /// </summary>
        const string CDATASOURCE_NONE = "(none)";
        private FlatComboBox comboBoxDataSource;
		private System.ComponentModel.IContainer components;
		private FlatButton buttonEditDataSource;
		private WizardForm wizardForm;
		private System.ComponentModel.IComponent currentDataSource;
		private ToolTip toolTip;
		/// <summary>
		/// Set while the combo is being filled so that SelectedIndexChanged does nothing during
		/// setup.
		/// </summary>
		private bool isFillingDataSourceCombo;
		
		const string SqlDataAdapterName = "Microsoft.Data.SqlClient.SqlDataAdapter";
		const string OdbcDataAdapterName = "System.Data.Odbc.OdbcDataAdapter";
		const string OledbDataAdapterName = "System.Data.OleDb.OleDbDataAdapter";

		public WizardDataSourceEdit()
		{
			InitializeComponent();
			Font = DefaultFontFactory.DefaultWinFormsFont;
			buttonEditDataSource.Text = ResourceStrings.WizardDataSourceEdit_buttonChangeOrCreateDataSourceText;
			toolTip.SetToolTip(buttonEditDataSource, ResourceStrings.WizardDataSourceEdit_buttonChangeOrCreateDataSourceToolTip);
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardDataSourceEdit));
			this.comboBoxDataSource = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.buttonEditDataSource = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatButton();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// comboBoxDataSource
			// 
			resources.ApplyResources(this.comboBoxDataSource, "comboBoxDataSource");
			this.comboBoxDataSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDataSource.Name = "comboBoxDataSource";
			this.toolTip.SetToolTip(this.comboBoxDataSource, resources.GetString("comboBoxDataSource.ToolTip"));
			this.comboBoxDataSource.SelectedIndexChanged += new System.EventHandler(this.comboBoxDataSource_SelectedIndexChanged);
			// 
			// buttonEditDataSource
			// 
			resources.ApplyResources(this.buttonEditDataSource, "buttonEditDataSource");
			this.buttonEditDataSource.Name = "buttonEditDataSource";
			this.toolTip.SetToolTip(this.buttonEditDataSource, resources.GetString("buttonEditDataSource.ToolTip"));
			this.buttonEditDataSource.Click += new System.EventHandler(this.buttonEditDataSource_Click);
			// 
			// WizardDataSourceEdit
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.comboBoxDataSource);
			this.Controls.Add(this.buttonEditDataSource);
			this.Name = "WizardDataSourceEdit";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Null when no source is set; otherwise all data members found by BindingUtil.
		/// </summary>
		public ArrayList Members
		{
			get
			{
				if (this.currentDataSource == null)
					return null;

			    return BindingUtil.GetDataMembers(this.currentDataSource, false);
			}
		}

		/// <summary>
		/// Same as Members but passes true to BindingUtil.GetDataMembers, which the name ties to
		/// numeric members.
		/// </summary>
		public ArrayList NumericMembers
		{
			get
			{
				if (this.currentDataSource == null)
					return null;

			    return BindingUtil.GetDataMembers(this.currentDataSource, true);
			}
		}

		void buttonEditDataSource_Click(object sender, EventArgs e)
		{
			IDesigner dsd = wizardForm.DesignerHost.GetDesigner(currentDataSource);
			if (dsd != null)
			{
				// The verb at position 5 is invoked only when the designer offers more than five
				// verbs, and the wizard is notified afterwards whether or not anything changed.
				if(dsd.Verbs.Count > 5)
				{
					// Show the Query Builder Dialog.
					dsd.Verbs[5].Invoke();
					wizardForm.OnDataSourceChanged(this);
				}
			}
		}

		void comboBoxDataSource_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.isFillingDataSourceCombo || wizardForm.DesignerHost == null)
				return;

			// Index maps straight into AdaptersNames; for example, index 1 creates an
			// OdbcDataAdapter.
			if (comboBoxDataSource.SelectedIndex == 0 ||
				comboBoxDataSource.SelectedIndex == 1 ||
				comboBoxDataSource.SelectedIndex == 2)
			{
				// New Data Source is requested.
				bool OpenWizard = false;
				// Create Data Sorce from selected Item
				IComponent newComponent = BindingHelper.CreateComponent(AdaptersNames[comboBoxDataSource.SelectedIndex], wizardForm.DesignerHost);
				if (newComponent != null)
				{
					IDesigner dsd = wizardForm.DesignerHost.GetDesigner(newComponent);
					if(dsd != null)
					{
						if (dsd.Verbs.Count > 0)
						{
							// Show the Query Builder Dialog.
							dsd.Verbs[0].Invoke();
						}
					}

					// The new adapter is kept only if it is a DbDataAdapter whose select command
					// has non-empty text, meaning the first designer verb left a query in place.
					if (newComponent as System.Data.Common.DbDataAdapter is System.Data.Common.DbDataAdapter da)
						if (da.SelectCommand != null && da.SelectCommand.CommandText.Length > 0)
							OpenWizard = true;
				}

				if (OpenWizard)
				{
					currentDataSource = newComponent;
					// Selecting the new name raises SelectedIndexChanged again; that call finds
					// the same component already current and returns early, and this call then
					// continues below.
					comboBoxDataSource.Items.Add(newComponent.Site.Name);
					comboBoxDataSource.SelectedItem = newComponent.Site.Name;
				}
				else
				{
					// The discarded adapter is destroyed so it does not stay in the designer
					// container.
					currentDataSource = null;
					if (newComponent != null)
						wizardForm.DesignerHost.DestroyComponent(newComponent);
					comboBoxDataSource.SelectedItem = CDATASOURCE_NONE;
				}
			}
			else if (currentDataSource != wizardForm.DesignerHost.Container.Components[(string)comboBoxDataSource.SelectedItem])
			{
				// Other items are component site names, looked up in the designer container.
				currentDataSource = wizardForm.DesignerHost.Container.Components[(string)comboBoxDataSource.SelectedItem];
			}
			else
			{
				// Nothing to do.
				return;
			}

			buttonEditDataSource.Enabled = (currentDataSource != null && AdaptersNames.Contains(currentDataSource.GetType().FullName));

			// Member bindings are cleared on every series because names from the old source may
			// not exist in the new one.
			foreach (Series innerSeries in this.wizardForm.PreviewControl.Series)
			{
				innerSeries.ValueMemberX = string.Empty;
				innerSeries.ValueMembersY = string.Empty;
			}

			// Binding the new source can throw; the error is shown in a message box titled with
			// the wizard's text instead of propagating.
			try
			{
				wizardForm.PreviewControl.DataSource = currentDataSource;
				wizardForm.OnDataSourceChanged(this);
			}
			catch(Exception ex)
			{
				MessageBox.Show(wizardForm, string.Format(ResourceStrings.DataBind_UnexpectedError, ex.Message), wizardForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public WizardForm WizardForm
		{
			set
			{
				this.wizardForm = value;

				// Only one item is added and the combo stays disabled, so the source is fixed to
				// the preview control's parent host.
				this.isFillingDataSourceCombo = true;
				this.comboBoxDataSource.Enabled = false;
				this.comboBoxDataSource.Items.Add("SectionReport DataSource");
				currentDataSource = wizardForm.PreviewControl.ParentHost as IComponent;
				buttonEditDataSource.Enabled = true;
				this.isFillingDataSourceCombo = false;
			}
		}
	}
}
