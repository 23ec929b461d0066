/*
 * Provides a wizard control for choosing, creating and editing the data source of the wizard's
 * preview chart, backed by the form designer's host. Setting WizardForm must come first, since the
 * event handlers dereference that field. A combo selection either creates an ODBC, OLE DB or SQL
 * data adapter through the host, or looks up an existing component by name. The result is bound to
 * the preview chart, and the wizard is notified through OnDataSourceChanged. Members and
 * NumericMembers then report the fields of the chosen source.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Dpi;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;

namespace GrapeCity.ActiveReports.Chart.Win.Wizard
{
	/// <summary>
	/// Summary description for DataSourceEdit.
	/// </summary>
	internal class WizardDataSourceEdit : UserControl
	{
		/// <summary>
		/// Placeholder combo item, also reselected when creating an adapter fails.
		/// </summary>
		private const string CDATASOURCE_NONE = "(none)";

		private FlatComboBox comboBoxDataSource;
		private System.ComponentModel.IContainer components;
		private FlatButton buttonEditDataSource;
		
		private WizardForm wizardForm;
		/// <summary>
		/// Component bound to the preview chart; null means no source, so both member lists return
		/// null.
		/// </summary>
		private System.ComponentModel.IComponent currentDataSource;
		private System.Windows.Forms.ToolTip toolTip;
		/// <summary>
		/// Set while the setter fills the combo so SelectedIndexChanged ignores those changes.
		/// </summary>
		private bool isFillingDataSourceCombo;

		public WizardDataSourceEdit()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// These run after InitializeComponent because the controls only exist then, and they
			// replace the resource-applied font, text and tooltip.
			this.Font = DefaultFontFactory.DefaultWinFormsFont;
			buttonEditDataSource.Text = strings.BtnManageDsButtonText;
			toolTip.SetToolTip(buttonEditDataSource, strings.BtnManageDsTooltip);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(WizardDataSourceEdit));
            comboBoxDataSource = new FlatComboBox();
            buttonEditDataSource = new FlatButton();
            toolTip = new System.Windows.Forms.ToolTip(components);
            this.SuspendLayout();
            // 
            // comboBoxDataSource
            // 
            resources.ApplyResources(comboBoxDataSource, "comboBoxDataSource");
            comboBoxDataSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBoxDataSource.Name = "comboBoxDataSource";
            toolTip.SetToolTip(comboBoxDataSource, resources.GetString("comboBoxDataSource.ToolTip"));
            comboBoxDataSource.SelectedIndexChanged += new System.EventHandler(comboBoxDataSource_SelectedIndexChanged);
            // 
            // buttonEditDataSource
            // 
            resources.ApplyResources(buttonEditDataSource, "buttonEditDataSource");
            buttonEditDataSource.Name = "buttonEditDataSource";
            toolTip.SetToolTip(buttonEditDataSource, resources.GetString("buttonEditDataSource.ToolTip"));
            buttonEditDataSource.Click += new System.EventHandler(buttonEditDataSource_Click);
            // 
            // WizardDataSourceEdit
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(comboBoxDataSource);
            this.Controls.Add(buttonEditDataSource);
            this.Name = "DataSourceEdit";
            this.ResumeLayout(false);
        }
		#endregion
        public System.Collections.ArrayList Members
        {
            get
            {
                if(currentDataSource == null)
                    return null;
                // Passing false asks BindingUtil for all members; NumericMembers passes true.
                return BindingUtil.GetDataMembers(currentDataSource,false);
            }
        }

		public System.Collections.ArrayList NumericMembers
		{
			get
			{
				if(currentDataSource == null)
					return null;
				return BindingUtil.GetDataMembers(currentDataSource, true);
			}
		}

		/// <summary>
		/// Invokes the edit verb of the current data source's designer.
		/// </summary>
		private void buttonEditDataSource_Click(object sender, System.EventArgs e)
		{
			// Only notifies the wizard when the designer exposes more than five verbs; otherwise
			// the click does nothing.
			IDesigner designer = wizardForm.DesignerHost.GetDesigner(currentDataSource);
			if(designer != null)
				if(designer.Verbs.Count > 5)
				{
					designer.Verbs[5].Invoke();
					wizardForm.OnDataSourceChanged(this);
				}
		}

		private void comboBoxDataSource_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!isFillingDataSourceCombo)
			{
				if(wizardForm.DesignerHost == null)
					return;

                // show the data connection dialog to create a new data source
                if (comboBoxDataSource.SelectedIndex == 0 || comboBoxDataSource.SelectedIndex == 1 || comboBoxDataSource.SelectedIndex == 2)
				{
					bool ok = false;

					// Index 2 creates a SqlDataAdapter, index 1 an OdbcDataAdapter, and index 0 an
					// OleDbDataAdapter.
					IComponent ds = SeriesBindingHelper.CreateNamedComponent((
							(comboBoxDataSource.SelectedIndex == 2) ? typeof(SqlDataAdapter).FullName :
								(comboBoxDataSource.SelectedIndex == 1) ? typeof(OdbcDataAdapter).FullName : 
									typeof(OleDbDataAdapter).FullName) 
						, wizardForm.DesignerHost);
					if (ds != null)
					{
						IDesigner designer = wizardForm.DesignerHost.GetDesigner(ds);
						if(designer != null)
							if(designer.Verbs.Count > 0)
								designer.Verbs[0].Invoke();

						DbDataAdapter dda = ds as DbDataAdapter;
						if (dda != null && dda.SelectCommand != null)
							if (dda.SelectCommand.CommandText.Length > 0)
								ok = true;
					}

                    // if the return value was OK, add it as current data source
					if (ok)
					{
						// Selecting the new site name fires this handler again, outside the
						// filling guard.
						currentDataSource = ds;
						comboBoxDataSource.Items.Add(ds.Site.Name);
						comboBoxDataSource.SelectedItem = ds.Site.Name;
					}
						// if not ok, clear the data source and destroy the adapter
					else
					{
						currentDataSource = null;
						// The rejected adapter is destroyed so it doesn't stay in the designer
						// container.
						if (ds != null)
							wizardForm.DesignerHost.DestroyComponent(ds) ;
						comboBoxDataSource.SelectedItem = CDATASOURCE_NONE;
					}
				}
					// This list item will not change the active data source
				else if (currentDataSource == wizardForm.DesignerHost.Container.Components[(string)comboBoxDataSource.SelectedItem])
					return;
					// change the active data source
				else
				{
					currentDataSource = wizardForm.DesignerHost.Container.Components[(string)comboBoxDataSource.SelectedItem];
				}

				// Only the three adapter types have an edit action, so any other component
				// disables the button.
				buttonEditDataSource.Enabled = (currentDataSource is System.Data.OleDb.OleDbDataAdapter) || (currentDataSource is System.Data.Odbc.OdbcDataAdapter) || (currentDataSource is System.Data.SqlClient.SqlDataAdapter);

				// Reset chart's DataMembers to avoid an exception in their setter:
				foreach (Series s in wizardForm.PreviewControl.Series)
				{
					// The old member names may not exist in the new source, so they are cleared
					// before rebinding.
					s.ValueMemberX = string.Empty;
					s.ValueMembersY = string.Empty;
				}

				try
				{
					wizardForm.PreviewControl.DataSource = currentDataSource;
					wizardForm.OnDataSourceChanged(this);
				}
				catch (System.Exception ex)
				{
					// Binding or notification failures are reported in a message box rather than
					// thrown; currentDataSource keeps the new value.
					MessageBox.Show(wizardForm, string.Format(strings.BoundToDataFailedMessage, ex.Message), wizardForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}

		public WizardForm WizardForm
		{
			set
			{
				this.wizardForm = value;
				// The combo holds only the placeholder and is disabled, so the user can't change
				// the source from here.
				isFillingDataSourceCombo = true;
				{
					comboBoxDataSource.Items.Add(CDATASOURCE_NONE);
					comboBoxDataSource.Enabled = false;
				}
				// Starts from the chart's ParentHost when it is a component; otherwise this is
				// null.
				this.currentDataSource = wizardForm.PreviewControl.ParentHost as System.ComponentModel.IComponent;
				buttonEditDataSource.Enabled = true;

				isFillingDataSourceCombo = false;
			}
		}
	}
}
