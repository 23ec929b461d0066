/*
 * Builds the connection-string properties panel for a DataSourceDesigner: a label and drop-down of
 * named connection strings, a data provider editor and a use-transaction editor. Changes flow both
 * ways. Choosing a name or a provider writes to the designer, and the designer's PropertyChanged
 * event pushes the provider editor's enabled state and selected provider back into the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.ComponentModel;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal partial class DataSourceConnectionStringPropertiesEditor : DesignerActionContainer
	{
		public DataSourceConnectionStringPropertiesEditor(IServiceProvider serviceProvider, DataSourceDesigner designer)
			: base(serviceProvider)
		{
			_designer = designer;
			_designer.PropertyChanged += DesignerOnPropertyChanged;

			_labelConnectionStringName = new LabelEx(ServiceProvider);
			_labelConnectionStringName.Text = Resources.DataSourceSmartPanel.LabelConnectionStringName;
			var names = _designer.AvailableConnectionStrings;
			_comboBoxConnectionStringNames = new ComboBoxEx(ServiceProvider);
			_comboBoxConnectionStringNames.DropDownStyle = ComboBoxStyle.DropDownList;
			_comboBoxConnectionStringNames.Items.AddRange(names.Cast<object>().ToArray());
			_comboBoxConnectionStringNames.SelectedItem = _designer.ConnectionStringName;
			int selectedIndex = names.IndexOf(_designer.ConnectionStringName);
			if (selectedIndex > 0)
			{
				_comboBoxConnectionStringNames.SelectedIndex = selectedIndex;
			}
			// The handler is attached after the initial selection, so filling the drop-down does
			// not write back to the designer.
			_comboBoxConnectionStringNames.SelectedValueChanged += OnConnectionStringNameChanged;

			_dataSourceProviderTypeEditor = new DataSourceProviderTypeEditor(ServiceProvider, _designer.Component);
			// The provider editor is disabled when the chosen connection string already names a
			// provider; DesignerOnPropertyChanged keeps this in step when the name changes.
			_dataSourceProviderTypeEditor.Enabled = !_designer.ConnectionStringSpecifiesDataProvider;
			_dataSourceProviderTypeEditor.DataProviderTypeChanged += OnDataProviderTypeChanged;

			_typedValueUseTransaction = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Resources.DataSourceSmartPanel.UseTransaction, _designer.TransactionProperty);

			// update child controls collection
			using (new Design.Controls.SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_labelConnectionStringName);
				Controls.Add(_comboBoxConnectionStringNames);
				Controls.Add(_dataSourceProviderTypeEditor);
				Controls.Add(_typedValueUseTransaction);
			}
		}


		/// <summary>
		/// Reacts only to ConnectionStringName and DataProvider changes; all other property names
		/// are ignored.
		/// </summary>
		private void DesignerOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(DataSourceDesigner.ConnectionStringName):
					_dataSourceProviderTypeEditor!.Enabled = !_designer!.ConnectionStringSpecifiesDataProvider;
					break;
				case nameof(DataSourceDesigner.DataProvider):
					_dataSourceProviderTypeEditor!.SelectedDataProvider = _designer!.DataProvider;
					break;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (_comboBoxConnectionStringNames != null)
				_comboBoxConnectionStringNames.SelectedValueChanged -= OnConnectionStringNameChanged;

			if (_dataSourceProviderTypeEditor != null)
				_dataSourceProviderTypeEditor.DataProviderTypeChanged -= OnDataProviderTypeChanged;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Writes the chosen provider to the designer, then refreshes the use-transaction editor so
		/// it shows the designer's current value after the change.
		/// </summary>
		private void OnDataProviderTypeChanged(object? sender, EventArgs e)
		{
			_designer!.DataProvider = _dataSourceProviderTypeEditor!.SelectedDataProvider;
			_typedValueUseTransaction!.UpdateValue();
		}

		private void OnConnectionStringNameChanged(object? sender, EventArgs e)
		{
			// Takes the selected item's text. If the designer raises PropertyChanged for the name,
			// DesignerOnPropertyChanged then updates the provider editor's enabled state.
			string? name = _comboBoxConnectionStringNames!.SelectedItem!.ToString();
			_designer!.ConnectionStringName = name!;
		}
	}
}
