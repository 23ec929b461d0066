/*
 * Provides the general page of the data source smart panel. It shows a name editor and, in
 * DataSource mode, a type selector; below them, a panel shows the editor that matches the
 * designer's data source type. A DataSourceDesigner, built with a new ConnectionStringsService,
 * holds the edited state, and its DataProvider and DataSourceType property changes are re-raised
 * as this page's own events. Changing the type selector writes the type to the designer and
 * rebuilds the editors. The name is validated on the editor's Validating event, and a shared
 * reference that fails to load raises a warning once the handle exists.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Data.Common;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using System.Windows.Forms;
using GrapeCity.ActiveReports.ReportsCore;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Padding = System.Windows.Forms.Padding;
using Task = System.Threading.Tasks.Task;
using GrapeCity.ActiveReports.Design.ArDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed class DataSourceGeneralPage : DataSourcePageBase
    {
        private readonly DataSourceDesigner? _designer;
        private readonly DataSourceSmartPanelMode _smartPanelMode;

        private ComboBoxEx? _typeEditor;
        private TypedValueEditor? _nameEditor;
        private PanelEx _editorPanel;
        private DataSourceConnectionStringPropertiesEditor? _appConnectionStringEditor;
        private DataSourceEmbeddedPropertiesEditor? _embeddedConnectionEditor;
        private DataSourceSharedReferencePropertiesEditor? _sharedReferenceConnectionEditor;
        private Control? _headControl;
        /// <summary>
        /// Null when no package service is registered; GetConnectionStringSettings handles that
        /// case.
        /// </summary>
        private readonly IPackageService _packageService;

        public event EventHandler? OnProviderTypeChanged;
        public event EventHandler? OnDataSourceTypeChanged;

        public DataSourceConnectionType DataSourceType => _designer.DataSourceType;

        /// <summary>
        /// Runs once, before the type is first used, so the resources of both smart panel resource
        /// classes are injected before any label reads them.
        /// </summary>
        static DataSourceGeneralPage()
        {
            EmbeddedResourceManager.InjectTo(new[] { typeof(GrapeCity.ActiveReports.Design.Resources.DataSourceSmartPanel), typeof(GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel) });
        }

        public DataSourceGeneralPage(IServiceProvider provider, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, DataSourceSmartPanelMode smartPanelMode)
            : base(provider, dataSource, "General_Panel")
        {
            // The last argument is true only in SharedDataSource mode.
            _designer = new DataSourceDesigner(dataSource, provider, Report, ConnectionStringsService.Instance(provider), smartPanelMode == DataSourceSmartPanelMode.SharedDataSource);
            _designer.PropertyChanged += (_, e) =>
            {
                // The early return means one notification raises at most one of the two events.
                // The designer's sender is passed through unchanged.
                if (e.PropertyName == nameof(_designer.DataProvider))
                {
                    OnProviderTypeChanged?.Invoke(_, e);
                    return;
                }

                if (e.PropertyName == nameof(_designer.DataSourceType))
                {
                    OnDataSourceTypeChanged?.Invoke(_, e);
                }
            };
            _smartPanelMode = smartPanelMode;
            _packageService = provider.GetService(typeof(IPackageService)) as IPackageService;

            // Runs last because it reads _designer, _smartPanelMode and _packageService.
            InitializeComponents();
        }

        private IList<System.Configuration.ConnectionStringSettings> GetConnectionStringSettings()
        {
            // An empty list stands in when the service is missing or returns null, so callers can
            // read Count directly.
            return _packageService?.GetConnectionStringSettings() ?? new List<System.Configuration.ConnectionStringSettings>();
        }

        private void InitializeComponents()
        {
            _nameEditor = new TypedValueEditor(
                ServiceProvider,
                LayoutStyle.NoLabel,
                GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.Name,
                _designer.NameProperty);

            //Subscribe on validating event because after page difficult to retrieve validation state.
            _nameEditor.Validating += OnDataSourceNameEditorValidating;

            var connectionStringSettings = GetConnectionStringSettings();
            _typeEditor = new ComboBoxEx(ServiceProvider, null);
            // DropDownList allows picking only. The item positions are cast to and from
            // DataSourceConnectionType, so the code relies on them matching the enum values:
            // Embedded, SharedReference, then the connection string type.
            _typeEditor.DropDownStyle = ComboBoxStyle.DropDownList;
            _typeEditor.Items.Add(GrapeCity.ActiveReports.Design.Resources.DataSourceSmartPanel.EmbeddedType);
            _typeEditor.Items.Add(GrapeCity.ActiveReports.Design.Resources.DataSourceSmartPanel.SharedReference);

            // Hide connection string from "Available Data Sources" list if no connections string in config and no data sources in report
            if (connectionStringSettings.Count > 0 || _designer.AvailableConnectionStrings.Count > 0)
            {
                _typeEditor.Items.Add(GrapeCity.ActiveReports.Design.Resources.DataSourceSmartPanel.ConnectionStringType);
            }
            // The selection is set before subscribing, so this initial value does not trigger
            // OnTypeEditorChanged and a second UpdateUi.
            _typeEditor.SelectedIndex = (int)_designer.DataSourceType;
            _typeEditor.SelectedValueChanged += OnTypeEditorChanged;

            _editorPanel = Stack();
            _editorPanel.Dock = DockStyle.Fill;
            // DataSource mode uses a two-column grid with labels above the name and type editors.
            // Other modes stack only the name label and editor, so the type selector is created
            // but never shown.
            _headControl = _smartPanelMode == DataSourceSmartPanelMode.DataSource ? Grid(new Control[,]
            {
                {Label(GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.Name), Label(Design.Resources.DataSourceSmartPanel.DataSourceTypeLabel)},
                {_nameEditor, _typeEditor}
            }, true) :
            Stack(Label(GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.Name), _nameEditor);
            _headControl.AutoSize = true;
            _headControl.Dock = DockStyle.Top;
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Add(_headControl);
                Controls.Add(_editorPanel);
                // BringToFront moves the fill-docked panel to the front of the docking order. It
                // is therefore laid out after the top-docked head and takes the space that remains
                // below it.
                _editorPanel.BringToFront();
                UpdateUi();
            }
        }

        /// <summary>
        /// Each call clears the panel and creates all three editors anew, then adds only the one
        /// for the designer's type. The fields keep all three, so UserContext and NeedUpdateFields
        /// use the embedded editor even when another editor is shown.
        /// </summary>
        private void UpdateUi()
        {
            _editorPanel.Controls.Clear();
            _editorPanel.SuspendLayout();
            _embeddedConnectionEditor = new DataSourceEmbeddedPropertiesEditor(ServiceProvider, _designer)
            {
                Dock = DockStyle.Fill,
                Padding = Padding.Empty,
                Margin = Padding.Empty
            };
            _appConnectionStringEditor = new DataSourceConnectionStringPropertiesEditor(ServiceProvider, _designer)
            {
                Dock = DockStyle.Fill,
                Padding = Padding.Empty,
                Margin = Padding.Empty
            };
            _sharedReferenceConnectionEditor = new DataSourceSharedReferencePropertiesEditor(ServiceProvider, DataSource)
            {
                Dock = DockStyle.Fill,
                Padding = Padding.Empty,
                Margin = Padding.Empty
            };


            Control controlToAdd;
            switch (_designer.DataSourceType)
            {
                case DataSourceConnectionType.Embedded:
                    controlToAdd = _embeddedConnectionEditor;
                    break;
                case DataSourceConnectionType.External:
                    controlToAdd = _appConnectionStringEditor;
                    break;
                case DataSourceConnectionType.SharedReference:
                    controlToAdd = _sharedReferenceConnectionEditor;
                    break;
                default:
                    // Any type value outside the three handled cases throws.
                    throw new ArgumentOutOfRangeException(nameof(DataSourceType));
            }
            _editorPanel.Controls.Add(controlToAdd);
            // Passing true runs the pending layout at once, so the newly added editor fills the
            // panel.
            _editorPanel.ResumeLayout(true);
        }

        /// <summary>
        /// Converts the selector index straight to the enum; for example, index 1 becomes the value
        /// 1, SharedReference.
        /// </summary>
        private DataSourceConnectionType SelectedDataSourceType => (DataSourceConnectionType)_typeEditor.SelectedIndex;

        private void OnTypeEditorChanged(object sender, EventArgs e)
        {
            // The designer is updated before UpdateUi because the switch there reads the
            // designer's type, not the selector.
            _designer.DataSourceType = SelectedDataSourceType;
            UpdateUi();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are removed only on an explicit dispose; the editors may be null if
                // construction did not reach them.
                if (_nameEditor != null)
                {
                    _nameEditor.Validating -= OnDataSourceNameEditorValidating;
                }

                if (_typeEditor != null)
                {
                    _typeEditor.SelectedValueChanged -= OnTypeEditorChanged;
                }
            }

            base.Dispose(disposing);
        }

        public bool NeedUpdateFields()
        {
            // Always asks the embedded editor, even when another data source type is shown.
            return _embeddedConnectionEditor.NeedUpdateFields();
        }

        private void OnDataSourceNameEditorValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling Validating keeps focus in the name editor until the name passes.
            e.Cancel = !ValidateDataSourceName();
        }

        private bool ValidateDataSourceName()
        {
            // Starts as an empty None message, so a valid name clears any earlier error.
            GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.UserMessage message = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.UserMessage(GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.MessageKind.None, string.Empty, _nameEditor);
            try
            {
                // An InvalidClri result fails in every mode. A ConflictName result fails in every
                // mode except SharedDataSource.
                var validationResult = _designer.ValidateDataSourceName(_nameEditor.Value.ToString());
                if (validationResult == DataSourceDesigner.DataSourceNameValidationResult.InvalidClri)
                {
                    message = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.UserMessage(GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.MessageKind.Error, GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorInvalidDataSourceName, _nameEditor);
                    return false;
                }

                // Shared data source replaces an existing data source
                if (_smartPanelMode != DataSourceSmartPanelMode.SharedDataSource && validationResult == DataSourceDesigner.DataSourceNameValidationResult.ConflictName)
                {
                    message = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.UserMessage(GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.MessageKind.Error, GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorDuplicateDataSourceName, _nameEditor);
                    return false;
                }

                return true;
            }
            finally
            {
                // Runs on every return path, so exactly one message, error or empty, is published
                // per validation.
                UserMessageProvier.SetMessage(message);
            }
        }

        /// <summary>
        /// Does nothing when the data source has no shared reference. A null load result means the
        /// load failed, and the loader's error text is shown as a warning on the name editor.
        /// </summary>
        private void CheckDataSourceReference()
        {
            string? sharedSourceReference = DataSource.DataSourceReference;
            if (string.IsNullOrEmpty(sharedSourceReference))
            {
                return;
            }

            var loadResult = ReportExplorer2.LoadSharedDataSource(ServiceProvider, sharedSourceReference, out var errorMessage);

            if (loadResult != null)
            {
                return;
            }

            Control control = _nameEditor;
            GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.UserMessage userMessage = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.UserMessage(GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.MessageKind.Warning, errorMessage, control);
            UserMessageProvier.SetMessage(userMessage);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Called after the base so the handle exists, and again each time a new handle is
            // created.
            CheckDataSourceReference();
        }

        public override Guid UserContext
        {
            get
            {
                // Comes from the embedded editor whatever type is selected.
                return _embeddedConnectionEditor.UserContext;
            }
        }
    }
}
