/*
 * Builds the General page of the data source smart panel. A head area holds a name editor and, in
 * DataSource mode only, a type combo; a fill area shows the editor for the current connection
 * type. A DataSourceDesigner created here holds the edited state, and its DataProvider and
 * DataSourceType changes are raised again as this page's two events. Picking a type writes it to
 * the designer and rebuilds the fill area. The name is checked on Validating, and the shared
 * reference is checked once the window handle exists; both report through the user message
 * provider.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	/// <summary>
	/// General page editor
	/// </summary>
	internal sealed class DataSourceGeneralPage : DataSourcePageBase
	{
		/// <summary>
		/// Handles changing the <see cref="DataSourceProperties.DataProvider" /> property.
		/// </summary>
		public event EventHandler OnProviderTypeChanged;

		/// <summary>
		/// Handles changing data source reference
		/// </summary>
		public event EventHandler OnDataSourceTypeChanged;

		/// <summary>
		/// Gets a value of the Data Source Type
		/// </summary>
		public DataSourceConnectionType DataSourceType => _designer.DataSourceType;

		/// <summary>
		/// Initializes static fields.
		/// </summary>
		static DataSourceGeneralPage()
		{
			EmbeddedResourceManager.InjectTo(typeof(DataSourceSmartPanel), typeof(CommonSmartPanel));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:DataSourceGeneralPage" /> class.
		/// </summary>
		/// <param name="serviceProvider">service provider</param>
		/// <param name="dataSource">data source</param>
		/// <param name="smartPanelMode">mode of the editor</param>
		public DataSourceGeneralPage(IServiceProvider serviceProvider, PageReportModel.DataSource dataSource, DataSourceSmartPanelMode smartPanelMode) : base(serviceProvider, dataSource, "General_Panel")
		{
			// The last argument tells the designer whether it edits a shared data source. Report
			// comes from the base class and can be null when the host's root is not a page report.
			_designer = new DataSourceDesigner(dataSource, serviceProvider, Report, ConnectionStringsService.Instance(serviceProvider), smartPanelMode == DataSourceSmartPanelMode.SharedDataSource);
			// Only the two property names below are forwarded; any other property change raises no
			// page event.
			_designer.PropertyChanged += delegate (object sender, PropertyChangedEventArgs e)
			{
				if (e.PropertyName == "DataProvider")
				{
					OnProviderTypeChanged?.Invoke(sender, e);
				}
				else if (e.PropertyName == "DataSourceType")
				{
					OnDataSourceTypeChanged?.Invoke(sender, e);
				}
			};
			_smartPanelMode = smartPanelMode;

			_packageService = serviceProvider.GetService(typeof(IPackageService)) as IPackageService;
			InitializeComponents();
		}

		/// <summary>
		/// Get connection strings settings from loaded project
		/// </summary>
		private IList<ConnectionStringSettings> GetConnectionStringSettings()
		{
			// Falls back to an empty list when the package service is missing or returns null, so
			// callers can read Count without a null check.
			return _packageService?.GetConnectionStringSettings() ?? new List<ConnectionStringSettings> { };
		}

		private void InitializeComponents()
		{
			_nameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.Name, _designer.NameProperty);
			_nameEditor.Validating += OnDataSourceNameEditorValidating;

			var availableConnectionStringSettings = GetConnectionStringSettings();
			_typeEditor = new ComboBoxEx(ServiceProvider)
			{
				DropDownStyle = ComboBoxStyle.DropDownList
			};

			_typeEditor.Items.Add(DataSourceSmartPanel.EmbeddedType);
			_typeEditor.Items.Add(DataSourceSmartPanel.SharedReference);
			// The first two items are always listed. The connection string item is added only when
			// the project or the designer has at least one connection string.
			if (availableConnectionStringSettings.Count > 0 || _designer.AvailableConnectionStrings.Count > 0)
			{
				_typeEditor.Items.Add(DataSourceSmartPanel.ConnectionStringType);
			}

			// Index and DataSourceConnectionType are converted by plain casts here and in
			// SelectedDataSourceType, so the item order must follow the enum's numeric order. The
			// index is set before the handler is attached, so this first selection does not write
			// back to the designer.
			_typeEditor.SelectedIndex = (int)_designer.DataSourceType;
			_typeEditor.SelectedValueChanged += OnTypeEditorChanged;

			_editorPanel = Stack();
			_editorPanel.Dock = DockStyle.Fill;

			// Outside DataSource mode the type combo is created but never placed on the page, so
			// the connection type cannot be changed from this page.
			_headControl = _smartPanelMode != DataSourceSmartPanelMode.DataSource
				? Stack(Label(CommonSmartPanel.Name), _nameEditor)
				: Grid(new Control[,]
				{
					{ Label(CommonSmartPanel.Name), Label(DataSourceSmartPanel.DataSourceTypeLabel) },
					{ _nameEditor, _typeEditor }
				}, true);

			_headControl.AutoSize = true;
			_headControl.Dock = DockStyle.Left;

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Add(_headControl);
				Controls.Add(_editorPanel);
				// BringToFront moves the editor panel to the front of the z-order, so it is docked
				// last and fills the space beside the left-docked head.
				_editorPanel.BringToFront();

				UpdateUi();
			}
		}

		private void UpdateUi()
		{
			// Each call builds all three editors anew and adds only the one that matches the
			// designer's current type. The other two stay in fields, and UserContext and
			// NeedUpdateFields always read the embedded editor.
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

			Control control;
			switch (_designer.DataSourceType)
			{
				case DataSourceConnectionType.Embedded:
					control = _embeddedConnectionEditor;
					break;
				case DataSourceConnectionType.External:
					control = _appConnectionStringEditor;
					break;
				case DataSourceConnectionType.SharedReference:
					control = _sharedReferenceConnectionEditor;
					break;
				default:
					// A type outside the three handled values throws after the panel has already
					// been cleared, so the panel is left empty.
					throw new ArgumentOutOfRangeException("DataSourceType");
			}

			Control control2 = control;
			_editorPanel.Controls.Add(control2);
			_editorPanel.ResumeLayout(true);
		}

		private DataSourceConnectionType SelectedDataSourceType => (DataSourceConnectionType)_typeEditor.SelectedIndex;

		private void OnTypeEditorChanged(object sender, EventArgs e)
		{
			// The designer is updated first because UpdateUi chooses the editor from the
			// designer's type, not from the combo.
			_designer.DataSourceType = SelectedDataSourceType;
			UpdateUi();
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing">
		/// <see langword="true" /> to release both managed and unmanaged resources;
		/// <see langword="false" /> to release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			// Only the handlers this class attached are removed here; the base class detaches its
			// own schema update handlers.
			if (disposing)
			{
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

		/// <summary>
		/// Settings changed
		/// </summary>
		public bool NeedUpdateFields()
		{
			return _embeddedConnectionEditor.NeedUpdateFields();
		}

		private void OnDataSourceNameEditorValidating(object sender, CancelEventArgs e)
		{
			// Cancelling the event keeps focus in the name editor until the name passes the checks
			// below.
			e.Cancel = !ValidateDataSourceName();
		}

		private bool ValidateDataSourceName()
		{
			// Starts as an empty None message. The finally block always posts the final message,
			// so a valid name replaces any earlier error shown on the editor.
			var message = new UserMessage(Services.UI.DesignerActionUI.Controls.MessageKind.None, string.Empty, _nameEditor);
			try
			{
				var validationResult = _designer.ValidateDataSourceName(_nameEditor.Value.ToString());
				if (validationResult == DataSourceDesigner.DataSourceNameValidationResult.InvalidClri)
				{
					message = new UserMessage(
						Services.UI.DesignerActionUI.Controls.MessageKind.Error,
						CommonResources.ErrorInvalidDataSourceName,
						_nameEditor);
					return false;
				}

				// A name that clashes with another counts as an error only outside
				// SharedDataSource mode. A result of InvalidClri is rejected in every mode.
				if (_smartPanelMode != DataSourceSmartPanelMode.SharedDataSource &&
					validationResult == DataSourceDesigner.DataSourceNameValidationResult.ConflictName)
				{
					message = new UserMessage(
						Services.UI.DesignerActionUI.Controls.MessageKind.Error,
						CommonResources.ErrorDuplicateDataSourceName,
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
			var dataSourceReference = this.DataSource.DataSourceReference;
			// A data source with no reference has nothing to load, so no message is set.
			if (string.IsNullOrEmpty(dataSourceReference))
			{
				return;
			}
			PageReportModel.DataSource dataSource = DataSetTree.LoadSharedDataSource(ServiceProvider, dataSourceReference, out var message);
			if (dataSource != null)
			{
				return;
			}

			// If loading the shared data source fails, the returned text is shown as a warning
			// tied to the name editor; it does not cancel anything.
			var target = _nameEditor;
			var userMessage = new UserMessage(Services.UI.DesignerActionUI.Controls.MessageKind.Warning, message, target);
			UserMessageProvier.SetMessage(userMessage);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// The reference is checked each time a handle is created, not in the constructor.
			CheckDataSourceReference();
		}

		/// <summary>
		/// Selected panel userContext
		/// </summary>
		public override Guid UserContext => _embeddedConnectionEditor.UserContext;

		private DataSourceDesigner _designer;
		private DataSourceSmartPanelMode _smartPanelMode;
		private IPackageService _packageService;
		private TypedValueEditor _nameEditor;
		private ComboBoxEx _typeEditor;
		private StackPanel _editorPanel;
		private Control _headControl;
		private DataSourceEmbeddedPropertiesEditor _embeddedConnectionEditor;
		private DataSourceConnectionStringPropertiesEditor _appConnectionStringEditor;
		private DataSourceSharedReferencePropertiesEditor _sharedReferenceConnectionEditor;
	}
}
