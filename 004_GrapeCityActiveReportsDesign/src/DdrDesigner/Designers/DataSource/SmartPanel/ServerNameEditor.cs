/*
 * Keeps one text box in step with the "Data Source" key of an advanced connection builder, in both
 * directions. The constructor subscribes to ConnectionStringChanged, builds the label and text
 * box, and fills the box only when the connection string is constant. Later builder changes
 * refresh the box under that same condition. Validating the box writes its text back to the
 * builder. Dispose removes the subscription again.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    /// <summary>
    /// This class contains elements to edit the server name of a database connection.
    /// </summary>
    internal sealed partial class ServerNameEditor : DesignerActionContainer
    {
        public ServerNameEditor(IServiceProvider serviceProvider, IAdvancedConnectionBuilder connectionBuilder)
            : base(serviceProvider)
        {
            // The builder is checked before anything subscribes to it or reads from it, so a null
            // argument fails before any control is created.
            if (connectionBuilder == null)
            {
                throw new ArgumentNullException("connectionBuilder");
            }
            _connectionBuilder = connectionBuilder;
            // The subscription is removed in Dispose; without that, the builder would keep calling
            // back into a disposed editor.
            _connectionBuilder.ConnectionStringChanged += OnConnectionStringChanged;
            InitializeComponents();
            // When the connection string is not constant, the box is not filled from the builder,
            // both here and in OnConnectionStringChanged.
            if (_connectionBuilder.ConnectionString.IsConstant)
            {
                UpdateUI();
            }
        }

        private void InitializeComponents()
        {
            this._labelServerName = new LabelEx(ServiceProvider, null);
            this._textBoxServerName = new TextBoxEx(ServiceProvider, null);
            using (new SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                this._labelServerName.AutoSize = true;
                this._labelServerName.Text = DataSourceSmartPanel.ServerName;
                this._textBoxServerName.Validated += OnServerNameValidated;
                // The label and text box are paired in one control group, which is the only
                // control added to this container.
                this._controlGroup = new AssociatedControlGroup(this._labelServerName, this._textBoxServerName,
                    ServiceProvider);
                this.Controls.Add(this._controlGroup);
                // The layout manager is put in ComponentsToDispose rather than kept in a field.
                this.ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_connectionBuilder != null)
                {
                    _connectionBuilder.ConnectionStringChanged -= OnConnectionStringChanged;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Updates the connection builder's data source property with the current value
        /// in the Server Name textbox.
        /// </summary>
        private void OnServerNameValidated(object sender, EventArgs e)
        {
            // Validated fires only after focus leaves the box and validation succeeds. The new
            // value can raise ConnectionStringChanged, and that handler writes the same key back
            // into the box through UpdateUI.
            _connectionBuilder["Data Source"] = _textBoxServerName.Text;
        }

        private void OnConnectionStringChanged(object sender, EventArgs e)
        {
            if (_connectionBuilder.ConnectionString.IsConstant)
            {
                UpdateUI();
            }
        }

        private void UpdateUI()
        {
            _textBoxServerName.Text = _connectionBuilder["Data Source"];
        }
    }
}
