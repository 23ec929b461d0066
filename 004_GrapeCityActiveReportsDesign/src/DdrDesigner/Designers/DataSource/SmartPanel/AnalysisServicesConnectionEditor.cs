/*
 * Builds the Analysis Services connection panel: a server name editor, a user name/password
 * editor, a heading, a label and a database combo box, all bound to one
 * AnalysisServicesConnectionBuilder and stacked in a scrolling container that fills its parent.
 * Data flows both ways through the builder's "Initial Catalog" entry. When the combo raises
 * DatabaseChanged, the typed name is written to the builder. When the builder raises
 * ConnectionStringChanged and the connection string is constant, the combo text is reloaded from
 * the builder. The builder must be non-null, and every child editor shares it.
 */
using System;
using System.Globalization;
using System.Resources;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    /// <summary> 
    /// AnalysisServicesConnectionEditor
    /// </summary>
    internal sealed partial class AnalysisServicesConnectionEditor : DesignerActionContainer
    {
        #region Constructors

        public AnalysisServicesConnectionEditor(
            IServiceProvider serviceProvider,
            AnalysisServicesConnectionBuilder analysisServicesConnectionBuilder)
          : base(serviceProvider)
        {
            if (analysisServicesConnectionBuilder == null)
            {
                throw new ArgumentNullException("analysisServicesConnectionBuilder");
            }
            _analysisServicesConnectionBuilder = analysisServicesConnectionBuilder;
            _analysisServicesConnectionBuilder.ConnectionStringChanged +=
                OnConnectionStringChanged;
            InitializeComponents();
            // This runs after InitializeComponents because UpdateUI writes to the combo box
            // created there; when the connection string is not constant, the combo starts without
            // a database name.
            if (_analysisServicesConnectionBuilder.ConnectionString.IsConstant)
            {
                UpdateUI();
            }
        }

        #endregion //Constructors

        #region Methods

        private void InitializeComponents()
        {
            _serverNameEditor =
              new ServerNameEditor(ServiceProvider, _analysisServicesConnectionBuilder);
            _userNamePasswordEditor =
              new GeneralUserNamePasswordEditor(ServiceProvider, _analysisServicesConnectionBuilder);
            _labelConnectToDatabase = new ControlGroupHeadingLabel(ServiceProvider);
            _labelSelectDatabase = new Design.DdrDesigner.ReportViewerWinForms.UI.Controls.LabelEx(ServiceProvider, null);

            _databaseComboBox = new DatabaseComboBox(ServiceProvider, _analysisServicesConnectionBuilder);
            _databaseComboBox.AccessibleName = "DataBaseCombobox";

            using (new SuspendLayoutTransaction(this))
            {
                AutoScroll = true;

                Controls.Clear();

                // Set captions
                _labelConnectToDatabase.Text =
                  Design.Resources.DataSourceSmartPanel.ConnectToDatabase;
                _labelSelectDatabase.Text =
                  Design.Resources.DataSourceSmartPanel.SelectDatabaseName;

                // Subscribe to events
                _databaseComboBox.DatabaseChanged += OnDatabaseChanged;

                // Add controls to the container
                Controls.Add(_serverNameEditor);
                Controls.Add(_userNamePasswordEditor);
                Controls.Add(_labelConnectToDatabase);
                Controls.Add(_labelSelectDatabase);
                Controls.Add(_databaseComboBox);
                Dock = System.Windows.Forms.DockStyle.Fill;
                // The StackLayoutManager is registered in ComponentsToDispose so it is released
                // along with this container.
                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));

            }
        }

        private void OnConnectionStringChanged(object sender, EventArgs e)
        {
            if (_analysisServicesConnectionBuilder.ConnectionString.IsConstant)
            {
                UpdateUI();
            }
        }

        private void OnDatabaseChanged(object sender, EventArgs e)
        {
            // DatabaseComboBox raises DatabaseChanged from OnValidated, so the builder's "Initial
            // Catalog" is updated only once the user leaves the field, not on each keystroke.
            UpdatePropertyValue(_databaseComboBox.Text, "Initial Catalog");
        }

        // Update single property if its value changed
        private void UpdatePropertyValue(string value, string propertyName)
        {
            string currentValue = _analysisServicesConnectionBuilder[propertyName];
            // The comparison ignores case under the invariant culture, so a value that differs
            // only in case, such as "sales" against a stored "Sales", leaves the builder
            // unchanged.
            if (string.Compare(value, currentValue, true, CultureInfo.InvariantCulture) == 0)
            {
                return;
            }
            _analysisServicesConnectionBuilder[propertyName] = value;
        }

        private void UpdateUI()
        {
            _databaseComboBox.Text = _analysisServicesConnectionBuilder["Initial Catalog"];
        }
        #endregion //Methods
    }
}
