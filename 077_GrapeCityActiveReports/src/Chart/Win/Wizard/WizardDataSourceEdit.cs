/*
 * A wizard control that tracks one designer component as the preview chart's data source, exposes
 * that component's data members, and can open its designer. The WizardForm setter puts one entry
 * in the source combo, disables the combo and takes the preview chart's parent host as the source.
 * A combo change either creates a data adapter through the designer host or looks up an existing
 * component by name. It then unbinds the series, assigns the new source to the preview chart and
 * notifies the wizard with OnDataSourceChanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Internal2;
using System.Linq;
using System.Data.Common;

namespace GrapeCity.ActiveReports.Chart.Win.Wizard
{
	internal class WizardDataSourceEdit : System.Windows.Forms.UserControl
	{
		#region Controls

		/// <summary>
		/// Selected after a newly created adapter is discarded.
		/// </summary>
		const string CDATASOURCE_NONE = "(none)";

		private FlatComboBox comboBoxDataSource;
		private System.ComponentModel.IContainer components = null;
		private FlatButton buttonEditDataSource;

		#endregion

		#region Fields

		private WizardForm wizardForm;
		/// <summary>
		/// The component used as the chart's data source; when null, Members and NumericMembers
		/// return null.
		/// </summary>
		private System.ComponentModel.IComponent currentDataSource = null;
        private System.Windows.Forms.ToolTip toolTip;
        /// <summary>
        /// Set while the WizardForm setter fills the combo so that selection events during filling
        /// are ignored.
        /// </summary>
        private bool isFillingDataSourceCombo = false;

        #endregion

		#region Constructors

		public WizardDataSourceEdit()
		{
			InitializeComponent();
			this.Font = DefaultFontFactory.DefaultWinFormsFont;
            buttonEditDataSource.Text = strings.WizardDataSourceEditButtonEditDataSourceText;

            toolTip.SetToolTip(this.buttonEditDataSource, strings.WizardDataSourceEditButtonEditDataSourceToolTip);
		}

		/// <summary>
		/// Disposing the components container also disposes the tooltip created in it.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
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
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.comboBoxDataSource);
			this.Controls.Add(this.buttonEditDataSource);
			this.Name = "WizardDataSourceEdit";
			this.ResumeLayout(false);

		}
		#endregion

		#region Properties

        public ArrayList Members
		{
            get
            {
                if (currentDataSource == null)
                {
                    return null;
                }
                return BindingUtil.GetDataMembers(currentDataSource, false);
            }
		}

        /// <summary>
        /// Same lookup as Members, with the second argument true.
        /// </summary>
        public ArrayList NumericMembers
		{
            get
            {
                if (currentDataSource == null)
                {
                    return null;
                }
                return BindingUtil.GetDataMembers(currentDataSource, true);
            }
		}
		#endregion

		#region Event Handlers

        /// <summary>
        /// Works on whatever currentDataSource holds. After the verb runs, OnDataSourceChanged is
        /// raised even though the source object is the same.
        /// </summary>
        private void buttonEditDataSource_Click(object sender, EventArgs e)
		{
			IDesigner designer = wizardForm.DesignerHost.GetDesigner(currentDataSource);
			
			if (designer != null)
			{
				// Verb 5 is invoked only when the designer offers at least six verbs.
				if (designer.Verbs.Count > 5)
				{
					// Invoke designer for current adapter
					// adapter verbs are: 0-Generate Dataset, 1-Generate InsertCommand,
					// 2=Run Query, 3=Configure Data Adapter, 4-Preview data, 5 - Query builder
					designer.Verbs[5].Invoke();

                    wizardForm.OnDataSourceChanged(this);
				}
			}
		}

        /// <summary>
        /// Indexes 0 to 2 create a new adapter of the type at that position in AdaptersNames. Any
        /// other index looks up the selected text as a component name in the designer container and
        /// returns early if it is already the current source. Nothing happens while the combo is
        /// being filled or without a designer host.
        /// </summary>
        void comboBoxDataSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isFillingDataSourceCombo || wizardForm.DesignerHost == null)
            {
                return;
            }

            string typeName = null;

            //getting type full name according to index
            switch (comboBoxDataSource.SelectedIndex)
            {
                case 0:
                    //OleDbAdapter                    
                    typeName = AdaptersNames[0];
                    break;
                case 1:
                    //OdbcAdapter                   
                    typeName = AdaptersNames[1];
                    break;
                case 2:
                    //SqlAdapter           
                    typeName = AdaptersNames[2];
                    break;
            }

            //if typeName is not null create new component for selected adapter.
            if (typeName != null)
            {
                // The adapter is kept only if running its first designer verb leaves a non-empty
                // select command; otherwise it is destroyed so no empty component stays in the
                // designer.
                bool createComponent = false;
                IComponent tc = DataBindingHelpers.CreateComponent(typeName, wizardForm.DesignerHost);

                //invoke designer's verbs for created adapter, while select query is empty
                if (tc != null)
                {
                    IDesigner id = wizardForm.DesignerHost.GetDesigner(tc);
                    if (id != null)
                    {
                        if (id.Verbs.Count > 0)
                        {
                            // adapter verbs are: 0-Generate Dataset, 1-Generate InsertCommand,
                            // 2=Run Query, 3=Configure Data Adapter, 4-Preview data, 5 - Query builder
                            id.Verbs[0].Invoke();
                        }
                    }
                    DbDataAdapter adapter = tc as DbDataAdapter;

                    if (adapter != null && adapter.SelectCommand != null && adapter.SelectCommand.CommandText.Length > 0)
                    {
                        createComponent = true;
                    }
                }

                //if select query isn't empty add created adapter to data source combobox items
                if (createComponent)
                {
                    this.currentDataSource = tc;

                    comboBoxDataSource.Items.Add(tc.Site.Name);
                    comboBoxDataSource.SelectedItem = tc.Site.Name;
                }
                else
                {
                    //if select query is empty (non-valid adapter) destroy created adapter.
                    this.currentDataSource = null;
                    if (tc != null)
                    {
                        wizardForm.DesignerHost.DestroyComponent(tc);
                    }

                    this.comboBoxDataSource.SelectedItem = CDATASOURCE_NONE;
                }
            }
            else if (this.currentDataSource != wizardForm.DesignerHost.Container.Components[(string)this.comboBoxDataSource.SelectedItem])
            {
                this.currentDataSource = wizardForm.DesignerHost.Container.Components[(string)this.comboBoxDataSource.SelectedItem];
            }
            else
            {
                return;
            }
            // Edit is enabled only for the three adapter types, since it invokes an adapter
            // designer verb.
            this.buttonEditDataSource.Enabled = this.currentDataSource != null
                && AdaptersNames.Contains(this.currentDataSource.GetType().FullName);

            // Unlink series
            foreach (Series s in wizardForm.PreviewControl.Series)
            {
                // Member names refer to the previous source, so each series is unbound before the
                // new source is assigned.
                s.ValueMemberX = string.Empty;
                s.ValueMembersY = string.Empty;
            }

            // Update wizard page.
            try
            {
                // If assigning the source or notifying the wizard throws, the message is inserted
                // into the not-supported-type text and shown.
                wizardForm.PreviewControl.DataSource = this.currentDataSource;
                wizardForm.OnDataSourceChanged(this);
            }
            catch (Exception ex)
            {
                MessageBox.Show(wizardForm, string.Format(strings.MessageDataSourceNotSupportedType, ex.Message), wizardForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region IChartWizardPage Members

        /// <summary>
        /// Fills the combo with a single entry and disables it, so the user cannot pick another
        /// entry. The source becomes the preview chart's parent host, and the edit button is
        /// enabled whatever type that host has.
        /// </summary>
        public WizardForm WizardForm
		{
			
			set
			{
                wizardForm = value;

                isFillingDataSourceCombo = true;
                this.comboBoxDataSource.Enabled = false;
                this.comboBoxDataSource.Items.Add("SectionReport DataSource");
                this.currentDataSource = wizardForm.PreviewControl.ParentHost as IComponent;
                this.buttonEditDataSource.Enabled = true;
                isFillingDataSourceCombo = false;
            }
		}

        #endregion

        /// <summary>
        /// The order matches the combo indexes 0, 1 and 2 used in
        /// comboBoxDataSource_SelectedIndexChanged.
        /// </summary>
        private static readonly string[] AdaptersNames = new[] { "System.Data.OleDb.OleDbDataAdapter", "System.Data.Odbc.OdbcDataAdapter", "System.Data.SqlClient.SqlDataAdapter" };
        
        private const string SqlDataAdapterName = "System.Data.SqlClient.SqlDataAdapter";
        private const string OdbcDataAdapterName = "System.Data.Odbc.OdbcDataAdapter";
        private const string OledbDataAdapterName = "System.Data.OleDb.OleDbDataAdapter";
    }
}
