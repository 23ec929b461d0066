/*
 * Holds one request to place a report item: its design location and size, an optional creation
 * delegate, whether it came through the drag-and-drop API, the offered data sets, the selected
 * data set name and the designer host. CreateItem fills Item through the delegate, and the wizard
 * then reads or sets the item, its name, control type and the cancel and skip flags.
 */
global using ItemCreationRequest = GrapeCity.ActiveReports.Design.DataBindingWizard.Settings.ReportItemWizardSettings;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Settings
{
	internal class ReportItemWizardSettings
	{
		public bool AdditionCancelled { get; set; }
		public DesignPoint Location { get; }
		public DesignSize Size { get; }
		public ReportItem Item { get; set; }
		public string ItemName { get; set; }

		public bool IsDndApiCall { get; }

		public bool SkippedAndCreated { get; set; }

		public Func<Type, ReportItem> CreateItemFunc;

		public Type ControlType { get; set; }

		public IEnumerable<IDataSet> DataSets { get; set; }

		public string SelectedDataSetName { get; set; }

		public IDesignerHost DesignerHost { get; }

		public ReportItemWizardSettings(DesignPoint location, DesignSize size, Func<Type, ReportItem> createItem = null, bool isDndApiCall = false, string selectedDataSetName = null, IDesignerHost designerHost = null)
		{
			Location = location;
			Size = size;
			CreateItemFunc = createItem;
			IsDndApiCall = isDndApiCall;
			SelectedDataSetName = selectedDataSetName;
			DesignerHost = designerHost;
		}

		/// <summary>
		/// Without a delegate, Item is left as it was, which is null unless it was set directly.
		/// </summary>
		public void CreateItem(Type reportItemType)
		{
			if (CreateItemFunc != null)
			{
				Item = CreateItemFunc(reportItemType);
			}
		}
	}
}
