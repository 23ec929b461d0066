/*
 * Shows a labelled drop-down list of data providers for a data source and raises
 * DataProviderTypeChanged whenever the selection changes. At construction it asks a
 * SmartPanelDataProviderManager for the available providers. It adds one item per provider, except
 * the first one that matches the testing provider, and preselects the entry whose invariant name
 * matches the data source's current provider. Each item displays the readable name but carries the
 * invariant name, which SelectedDataProvider and GetProviderType read back. The editor's height is
 * taken from the stacked label-and-combo group.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using DesignerActionContainer = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.DesignerActionContainer;

using AR=GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	/// <summary>
	/// This class is used by the ReportDataSource smart panel. 
	/// This class controls data provider type editing for the data set
	/// </summary>
	internal sealed class DataSourceProviderTypeEditor : DesignerActionContainer
	{
		private ComboBoxEx _comboProviderTypes;

		private AR.PageReportModel.DataSource _dataSource;

		private LabelEx _labelProviderType;

		private AssociatedControlGroup _typeControlGroup;

		/// <summary>
		/// Full list from the manager, testing provider included, so its positions need not line up
		/// with the combo items.
		/// </summary>
		private DataProviderInfo[] _dataProviders;

		public event EventHandler DataProviderTypeChanged;

		/// <summary>
		/// Name passed to DataProviderFactories.Get to find the testing provider entry that is
		/// hidden from the list.
		/// </summary>
		private const string TestingDataProviderName = "TESTING";

		/// <summary>
		/// Initializes a new instance of the DataSourceDataProviderTypeEditor class.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		public DataSourceProviderTypeEditor(IServiceProvider serviceProvider, AR.PageReportModel.DataSource dataSource)
			: base(serviceProvider, false)
		{
			this._dataSource = dataSource ?? throw new ArgumentNullException("dataSource");
			this.InitializeComponents();
		}

		/// <summary>
		/// Initializes child controls/properties.
		/// </summary>
		private void InitializeComponents()
		{
			this._comboProviderTypes = new ComboBoxEx(ServiceProvider);
			this._labelProviderType = new LabelEx(ServiceProvider);

			Control control;
			using (new SuspendLayoutTransaction(this, true))
			{
				// start with the label
				this._labelProviderType.Text = AR.Design.Resources.SmartPanels.DataSource.Type;

				// now build the combo
				this.PopulateProviderList();
				this._comboProviderTypes.Text = this._dataSource.ConnectionProperties.DataProvider;
				this._comboProviderTypes.DropDownStyle = ComboBoxStyle.DropDownList;
				// Subscribed only after the list, text and style are set, so these setup steps
				// raise no DataProviderTypeChanged.
				this._comboProviderTypes.SelectedIndexChanged += OnSelectedIndexChanged;

				// Put the elements in column and indent it
				this._typeControlGroup = new AssociatedControlGroup(this._labelProviderType, this._comboProviderTypes, base.ServiceProvider)
				{ Margin = Padding.Empty };
				control = Stack(this._typeControlGroup);

				this.Controls.Add(control);
			}

			// The height follows the stacked control built inside the layout transaction.
			this.Height = control.Height;
		}

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing)
			{
				if (this._comboProviderTypes != null)
				{
					this._comboProviderTypes.SelectedIndexChanged -= this.OnSelectedIndexChanged;
				}
			}
			base.Dispose(isDisposing);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string SelectedDataProvider
		{
			get
			{
				// Before the provider list has been loaded there are no items, so an empty string
				// is returned. With no selection, the first item is selected, which raises
				// SelectedIndexChanged and so DataProviderTypeChanged.
				if (this._dataProviders != null)
				{
				    if (this._comboProviderTypes.SelectedItem == null)
				    {
				        this._comboProviderTypes.SelectedIndex = 0;
				    }
				    return ((ProviderComboItemInfo)this._comboProviderTypes.SelectedItem).Id;
				}
			    return string.Empty;
			}
			set
			{
				// Matches invariant names exactly and with case, unlike the case-insensitive match
				// used while filling the list; an unknown or null value falls back to the first
				// item.
				var item = this._comboProviderTypes.Items.Cast<ProviderComboItemInfo>()
					.FirstOrDefault(info => info.Id == value);
				this._comboProviderTypes.SelectedItem = item;
				if (item == null)
				{
					this._comboProviderTypes.SelectedIndex = 0;
				}
			}
		}

		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			this.OnDataProviderTypeChanged();
		}

		private void OnDataProviderTypeChanged()
		{
			this.DataProviderTypeChanged?.Invoke(this, EventArgs.Empty);
		}

		private void PopulateProviderList()
		{
			// get a copy of all the data providers.
			var providerManager = SmartPanelDataProviderManager.Create(this.ServiceProvider);

			this._dataProviders = providerManager.AvailableDataProviders;

			var testingProviderSkipped = false;
			// Only the first provider matching the testing entry is skipped; after that the flag
			// lets any later match through.
			foreach (var info in this._dataProviders)
			{
				// skip provider TestingType
				if (!testingProviderSkipped && this.IsTestingProvider(info))
				{
					testingProviderSkipped = true;
					continue;
				}
				// stick this guy in the Combo
				this._comboProviderTypes.Items.Add(new ProviderComboItemInfo(info.HumanReadableName, info.InvariantName));
				// Letter case is ignored, so a stored provider name that differs only in case
				// still shows its item's readable name.
				if (string.Compare(this._dataSource.ConnectionProperties.DataProvider, info.InvariantName, true) == 0)
				{
					this._comboProviderTypes.Text = info.HumanReadableName;
				}
			}

			// Sizes the drop-down to show every item without scrolling, plus two pixels; for
			// example, 10 items of height 15 give 152.
			this._comboProviderTypes.DropDownHeight = this._comboProviderTypes.Items.Count * this._comboProviderTypes.ItemHeight + 2;
		}

		private bool IsTestingProvider(DataProviderInfo provider)
		{
			// The testing provider is looked up again for each provider checked; an empty
			// invariant name on the result means no testing provider exists, so nothing is
			// skipped.
			var testingProvider = GrapeCity.ActiveReports.ReportsCore.Data.DataProviders.DataProviderFactories.Get(
				this._dataProviders, TestingDataProviderName);
			if (String.IsNullOrEmpty(testingProvider.InvariantName))
			{
				return false;
			}

			// Entries are compared by assembly-qualified type name, ignoring case, rather than by
			// invariant name.
			if (String.Compare(provider.AssemblyQualifiedName, testingProvider.AssemblyQualifiedName, true) == 0)
			{
				return true;
			}

			return false;
		}

		public SmartPanelProviderType GetProviderType()
		{
			var providerManager = SmartPanelDataProviderManager.Create(this.ServiceProvider);
			// Reads the selected item directly and maps its invariant name through a freshly
			// created manager to a smart panel provider type.
			var invariantName = ((ProviderComboItemInfo) this._comboProviderTypes.SelectedItem).Id;
			return providerManager.GetSmartPanelProviderType(invariantName);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text
		{
			set
			{
				this._comboProviderTypes.Text = value;
			}

			get
			{
				return this._comboProviderTypes.Text;
			}
		}

		/// <summary>
		/// Combo item that pairs the readable name, shown in the list through ToString, with the
		/// invariant name kept in Id.
		/// </summary>
		private sealed class ProviderComboItemInfo
		{
			private readonly string _providerName;

			public ProviderComboItemInfo(string providerName, string id)
			{
				this._providerName = providerName;
				this.Id = id;
			}

			public string Id
			{
				get;
				private set;
			}

			public override string ToString()
			{
				return this._providerName;
			}
        }
	}
}
