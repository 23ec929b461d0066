using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Holds the data used while a report item is being created.
	/// </summary>
	internal class ReportItemCreationArgs2
	{
		/// <summary>
		/// Left null when not given; CreateItem then leaves Item unchanged.
		/// </summary>
		public Func<Type, ReportItem> CreateItemFunc;

		public bool AdditionCancelled { get; set; }

		public DesignPoint Location { get; }

		public DesignSize Size { get; }

		public ReportItem Item { get; set; }

		public string ItemName { get; set; }

		public bool IsDndApiCall { get; }

		/// <summary>
		/// Settable flag for callers; this class never reads it.
		/// </summary>
		public bool SkippedAndCreated { get; set; }

		public Type ControlType { get; set; }

		public IEnumerable<IDataSet> DataSets { get; set; }

		public string SelectedDataSetName { get; set; }

		public IDesignerHost DesignerHost { get; }

		public ReportItemCreationArgs2(DesignPoint location, DesignSize size, Func<Type, ReportItem> createItem = null, bool isDndApiCall = false, string selectedDataSetName = null, IDesignerHost designerHost = null)
		{
			this.Location = location;
			this.Size = size;
			this.CreateItemFunc = createItem;
			this.IsDndApiCall = isDndApiCall;
			this.SelectedDataSetName = selectedDataSetName;
			this.DesignerHost = designerHost;
		}

		/// <summary>
		/// Creates the item of the given type by the creation function, if there is one.
		/// </summary>
		/// <param name="reportItemType"></param>
		public void CreateItem(Type reportItemType)
		{
			if (this.CreateItemFunc != null)
			{
				// Item is replaced only when a creation function is set.
				this.Item = this.CreateItemFunc(reportItemType);
			}
		}
	}
}
