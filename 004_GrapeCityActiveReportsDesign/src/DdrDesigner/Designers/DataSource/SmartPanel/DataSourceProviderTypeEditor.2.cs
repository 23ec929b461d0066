/*
 * A smart-panel editor that shows the data providers in a combo box, marks the one the data
 * source's connection already uses, and raises DataProviderTypeChanged when the selection changes.
 * PopulateProviderList fills the list from SmartPanelDataProviderManager and leaves out the first
 * testing provider it finds. The SelectedDataProvider and Text properties read and write the combo
 * box. GetProviderType turns the selected provider's Id into a SmartPanelProviderType.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed partial class DataSourceProviderTypeEditor : DesignerActionContainer
	{
		public DataSourceProviderTypeEditor(IServiceProvider provider, global::GrapeCity.ActiveReports.PageReportModel.DataSource dataSource) : base(provider, false)
		{
			// PopulateProviderList reads _dataSource.ConnectionProperties, so a null data source
			// is rejected here, before anything can use it.
			if (dataSource == null)
			{
				throw new ArgumentNullException(nameof(dataSource));
			}
			_dataSource = dataSource;
			InitializeComponents();
		}

		protected override void Dispose(bool disposing)
		{
			// The combo box can still be null if disposal happens before it is built, so the
			// handler is only removed when it exists.
			if (disposing && _comboProviderTypes != null)
			{
				_comboProviderTypes.SelectedIndexChanged -= OnSelectedIndexChanged;
			}

			base.Dispose(disposing);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string SelectedDataProvider
		{
			get
			{
				// _dataProviders stays null until PopulateProviderList has run, so an empty string
				// means the list was never filled.
				if (_dataProviders != null)
				{
					// Reading the property has a side effect: with nothing selected, the getter
					// selects the first item before it returns that item's Id.
					if (_comboProviderTypes.SelectedItem == null)
					{
						_comboProviderTypes.SelectedIndex = 0;
					}
					return (_comboProviderTypes.SelectedItem as ProviderComboItemInfo).Id;
				}

				return string.Empty;
			}
			set
			{
				// This match uses ==, so it is case-sensitive, unlike the case-insensitive match
				// in PopulateProviderList. An Id with no match falls back to the first item.
				var item = _comboProviderTypes.Items.Cast<ProviderComboItemInfo>().FirstOrDefault(a => { return a.Id == value; });
				_comboProviderTypes.SelectedItem = item;
				if (item == null)
				{
					_comboProviderTypes.SelectedIndex = 0;
				}
			}
		}

		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			OnDataProviderTypeChanged();
		}

		public event EventHandler DataProviderTypeChanged;

		private void OnDataProviderTypeChanged()
		{
			DataProviderTypeChanged?.Invoke(this, EventArgs.Empty);
		}

		private void PopulateProviderList()
		{
			var manager = SmartPanelDataProviderManager.Create(ServiceProvider);
			_dataProviders = manager.AvailableDataProviders;
			// The flag makes sure only the first provider that matches the testing provider is
			// hidden; any later match is added as usual.
			var isTestingProviderHidden = false;
			foreach (DataProviderInfo dataProvider in _dataProviders)
			{
				//check if we need to hide test Data Provider
				if (!isTestingProviderHidden && IsTestingProvider(dataProvider))
				{
					isTestingProviderHidden = true;
				}
				else
				{
					_comboProviderTypes.Items.Add(new ProviderComboItemInfo(dataProvider.HumanReadableName, dataProvider.InvariantName));
					// The stored provider name is compared case-insensitively, so "sqlclient"
					// matches an InvariantName of "SqlClient".
					if (string.Compare(_dataSource.ConnectionProperties.DataProvider, dataProvider.InvariantName, true) == 0)
					{
						_comboProviderTypes.Text = dataProvider.HumanReadableName;
					}
				}
			}
			// The drop-down is sized to show every item with no scrolling. For example, 5 items of
			// 15 px each give 5 × 15 + 2 = 77 px.
			_comboProviderTypes.DropDownHeight = _comboProviderTypes.Items.Count * _comboProviderTypes.ItemHeight + 2;
		}

		private bool IsTestingProvider(DataProviderInfo dataProvider)
		{
			// If no testing provider is registered, its InvariantName is empty and no provider is
			// treated as a testing one. Otherwise providers are matched on their
			// assembly-qualified name, ignoring case.
			var gcProvider = DataProviderFactories.Get(_dataProviders, TestingDataProviderName);
			if (string.IsNullOrEmpty(gcProvider.InvariantName))
			{
				return false;
			}
			if (string.Compare(dataProvider.AssemblyQualifiedName, gcProvider.AssemblyQualifiedName, true) == 0)
			{
				return true;
			}

			return false;
		}

		public SmartPanelProviderType GetProviderType()
		{
			var dataProviderManager = SmartPanelDataProviderManager.Create(ServiceProvider);
			// Relies on an item being selected. The Id is the provider's InvariantName, not its
			// display name.
			var selectedProvider = (_comboProviderTypes.SelectedItem as ProviderComboItemInfo).Id;
			return dataProviderManager.GetSmartPanelProviderType(selectedProvider);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text
		{
			get
			{
				return _comboProviderTypes.Text;
			}
			set
			{
				_comboProviderTypes.Text = value;
			}
		}

		private sealed partial class ProviderComboItemInfo
		{
			/// <summary>
			/// The combo box shows ToString, so the user sees the readable name while Id holds the
			/// invariant name that gets stored.
			/// </summary>
			public ProviderComboItemInfo(string name, string id)
			{
				_providerName = name;
				Id = id;
			}

			public override string ToString()
			{
				return _providerName;
			}
		}
	}
}
