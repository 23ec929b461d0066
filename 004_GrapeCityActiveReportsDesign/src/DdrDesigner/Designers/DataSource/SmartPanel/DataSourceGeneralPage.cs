/*
 * Builds the general page of the data source smart panel: a name editor, a data source type
 * selector shown only in DataSource mode, and below them the editor for the selected connection
 * type. A DataSourceDesigner created here wraps the data source and is shared with the child
 * editors. Its PropertyChanged events are re-raised as OnProviderTypeChanged or
 * OnDataSourceTypeChanged. Changing the type selector writes the new type to the designer and
 * rebuilds the lower editors through UpdateUi. Name validation and the shared reference check both
 * report through UserMessageProvier.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.Form;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed class DataSourceGeneralPage : DataSourcePageBase
    {
        private readonly DataSourceDesigner _designer;
        private readonly DataSourceSmartPanelMode _smartPanelMode;
        /// <summary>
        /// Occurs when the <see cref="DataSourceDesigner.DataSource"/>'s <see cref="GrapeCity.ActiveReports.PageReportModel.DataSource.DataProvider"/> property changes.
        /// </summary>
        public event EventHandler OnProviderTypeChanged;
        /// <summary>
        /// Occurs when the <see cref="DataSourceDesigner.DataSource"/>'s <see cref="DesignerActionUI.DataSource.DataSourceType"/> property changes.
        /// </summary>
        public event EventHandler OnDataSourceTypeChanged;
        private ComboBoxEx _typeEditor;
        private TypedValueEditor _nameEditor;
        private PanelEx _editorPanel;
        private DataSourceConnectionStringPropertiesEditor _appConnectionStringEditor;
        private DataSourceEmbeddedPropertiesEditor _embeddedConnectionEditor;
        private DataSourceSharedReferencePropertiesEditor _sharedReferenceConnectionEditor;
        private Control _headControl;
        private readonly IPackageService _packageService;

        public DataSourceConnectionType DataSourceType => _designer.DataSourceType;

        /// <summary>
        /// Because this is a static constructor, the resource injection runs once, before the first
        /// page is created.
        /// </summary>
        static DataSourceGeneralPage()
        {
            EmbeddedResourceManager.InjectTo(typeof(Resources.SmartPanels.DataSource), typeof(Resources.SmartPanels.Common));
        }

        public DataSourceGeneralPage(System.IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, DataSourceSmartPanelMode smartPanelMode)
            : base(serviceProvider, dataSource, "General_Panel")
        {
            // The last argument is true only in SharedDataSource mode. The designer gets its own
            // ConnectionStringsService instance.
            _designer = new DataSourceDesigner(dataSource, serviceProvider, Report,
                                               ConnectionStringsService.Instance(serviceProvider), smartPanelMode == DataSourceSmartPanelMode.SharedDataSource);
            _designer.PropertyChanged += (sender, args) =>
                                         {
                                             if (args.PropertyName == nameof(DataSourceDesigner.DataProvider))
                                             {
                                                 OnProviderTypeChanged?.Invoke(sender, args);
                                             }
                                             else if (args.PropertyName == nameof(DataSourceDesigner.DataSourceType))
                                             {
                                                 OnDataSourceTypeChanged?.Invoke(sender, args);
                                             }
                                         };
            // InitializeComponents reads _smartPanelMode, _packageService and the designer, so all
            // three must be assigned before it runs.
            _smartPanelMode = smartPanelMode;
            _packageService = serviceProvider.GetService(typeof(IPackageService)) as IPackageService;
            InitializeComponents();
        }

        private IList<System.Configuration.ConnectionStringSettings> GetConnectionStringSettings()
        {
            // With no package service, or when it returns null, an empty list is used, so its
            // Count is 0.
            return (_packageService?.GetConnectionStringSettings()) ?? new List<System.Configuration.ConnectionStringSettings>();
        }

        private void InitializeComponents()
        {
            _nameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Resources.SmartPanels.Common.Name, _designer.NameProperty);
            _nameEditor.Validating += OnDataSourceNameEditorValidating;

            var csSettings = GetConnectionStringSettings();

            _typeEditor = new ComboBoxEx(ServiceProvider);
            _typeEditor.DropDownStyle = ComboBoxStyle.DropDownList;
            _typeEditor.Items.Add(Resources.SmartPanels.DataSource.EmbeddedType); // 0
            _typeEditor.Items.Add(Resources.SmartPanels.DataSource.SharedReference); // 1

            // The connection string entry is offered only when there are settings or names to pick
            // from, or when the source already uses that type. The last case keeps index 2 valid
            // for the cast below.
            if (csSettings.Count > 0 || _designer.AvailableConnectionStrings.Any() || _designer.DataSourceType == DataSourceConnectionType.External)
            {
                _typeEditor.Items.Add(Resources.SmartPanels.DataSource.ConnectionStringType); // 2
            }

            // The cast assumes the Embedded, SharedReference and External values equal the item
            // positions 0, 1 and 2. For example, an External source selects index 2, the
            // connection string entry.
            _typeEditor.SelectedIndex = (int)_designer.DataSourceType;
            _typeEditor.SelectedValueChanged += OnTypeEditorChanged;
            _editorPanel = Stack();
            _editorPanel.Dock = DockStyle.Fill;

            // Only DataSource mode shows the type selector, placed in a grid next to the name.
            // Other modes show just the name label and editor, so the type cannot be changed
            // there.
            _headControl = _smartPanelMode == DataSourceSmartPanelMode.DataSource
                            ? Grid(new Control[,]
                                   {
                                       { Label(Resources.SmartPanels.Common.Name, false), Label(Resources.SmartPanels.DataSource.DataSourceTypeLabel, false) },
                                       { _nameEditor, _typeEditor }
                                   }, true)
                            : Stack(Label(Resources.SmartPanels.Common.Name, false), _nameEditor);
            _headControl.AutoSize = true;
            _headControl.Dock = DockStyle.Top;

            using (var transaction = new SuspendLayoutTransaction(this))
            {
                Controls.Add(_headControl);
                Controls.Add(_editorPanel);

                // Bringing the panel to the front makes it dock last, so it fills the space left
                // under the top-docked head control.
                _editorPanel.BringToFront();

                UpdateUi();
            }
        }

        private void UpdateUi()
        {
            // The previous editor is cleared before all three are rebuilt, and only the one for
            // the current type is added.
            _editorPanel.Controls.Clear();
            _editorPanel.SuspendLayout();

            // All three editors are created even though only one is shown. NeedUpdateFields and
            // UserContext read the embedded editor, so it has to exist whatever type is selected.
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

            Control ctrl;
            switch (_designer.DataSourceType)
            {
                case DataSourceConnectionType.Embedded:
                    ctrl = _embeddedConnectionEditor;
                    break;
                case DataSourceConnectionType.External:
                    ctrl = _appConnectionStringEditor;
                    break;
                case DataSourceConnectionType.SharedReference:
                    ctrl = _sharedReferenceConnectionEditor;
                    break;
                // A type value outside the three handled cases throws instead of leaving the panel
                // empty.
                default:
                    throw new ArgumentOutOfRangeException(nameof(DataSourceType));
            }

            _editorPanel.Controls.Add(ctrl);

            _editorPanel.ResumeLayout(true);
        }

        private DataSourceConnectionType SelectedDataSourceType
        {
            // This is the inverse of the cast in InitializeComponents: the selected item position
            // becomes the enum value.
            get { return (DataSourceConnectionType)_typeEditor.SelectedIndex; }
        }

        private void OnTypeEditorChanged(object sender, EventArgs e)
        {
            // The designer is updated first so that UpdateUi picks the editor for the new type.
            _designer.DataSourceType = SelectedDataSourceType;
            UpdateUi();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null checks cover a page disposed before InitializeComponents created these
                // editors.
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
            // Always asks the embedded editor, whichever connection type is currently shown.
            return _embeddedConnectionEditor.NeedUpdateFields();
        }

        private void OnDataSourceNameEditorValidating(object sender, CancelEventArgs e)
        {
            // Cancelling keeps focus in the name editor until the name passes validation.
            e.Cancel = !ValidateDataSourceName();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Minor Code Smell", "S1121:Assignments should not be made from within sub-expressions", Justification = "<Pending>")]
        private bool ValidateDataSourceName()
        {
            // The message starts as an empty None message, so a valid name clears any earlier
            // error. The finally block posts whichever message was set last, on every return path.
            var message = new UserMessage(MessageKind.None, string.Empty, _nameEditor);
            try
            {
                var validate = _designer.ValidateDataSourceName(_nameEditor.Value.ToString());

                if (validate == DataSourceDesigner.DataSourceNameValidationResult.InvalidClri)
                {
                    message = new UserMessage(MessageKind.Error,
                        Design.Resources.CommonResources.ErrorInvalidDataSourceName,
                        _nameEditor);
                    return false;
                }

                // In SharedDataSource mode a conflicting name is accepted, and only an invalid
                // name is rejected.
                if (_smartPanelMode != DataSourceSmartPanelMode.SharedDataSource && validate == DataSourceDesigner.DataSourceNameValidationResult.ConflictName)
                {
                    message = new UserMessage(
                        MessageKind.Error,
                        Design.Resources.CommonResources.ErrorDuplicateDataSourceName,
                        _nameEditor);
                    return false;
                }

                return true;
            }
            finally
            {
                UserMessageProvier.SetMessage(message);
            }
        }

        private void CheckDataSourceReference()
        {
            var dataSourceReference = DataSource.DataSourceReference;
            if (string.IsNullOrEmpty(dataSourceReference))
            {
                return;
            }

            // A non-null result means the reference resolved, so nothing is shown. Otherwise the
            // loader's message is shown as a warning anchored to the name editor.
            var shared = Win.Internal.ReportExplorerTree.LoadSharedDataSource(ServiceProvider, dataSourceReference, out var message);
            if (shared != null)
            {
                return;
            }

            Control topmostEditorControl = _nameEditor;
            var errorMessage = new UserMessage(MessageKind.Warning, message, topmostEditorControl);
            UserMessageProvier.SetMessage(errorMessage);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The reference check runs once the handle exists, after the page's controls have been
            // built.
            CheckDataSourceReference();
        }

        public override Guid UserContext => _embeddedConnectionEditor.UserContext;
    }
}
