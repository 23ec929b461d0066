/*
 * Carries the inputs and outcome of opening a report item wizard: where and how large the item is
 * dropped, which item it is, and which data sets it may bind to. Component, Cancelled,
 * SkippedAndCreated, SelectedDataSetName, ValidDataSets and ReportItemType are settable, so
 * results can be written back onto the same instance.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard
{
	internal class OpenReportItemWizardArgs
	{
		/// <summary> True milestone should be added on drop. </summary>
		public bool SkippedAndCreated { get; set; }

		/// <summary>
		/// Mouse drop point on the parent container
		/// </summary>
		public DesignPoint Location { get; }
		public bool IsDndApiCall { get; }
		public DesignSize Size { get; }
		public string ItemName { get; }
		public Type ReportItemType { get; set; }
		public string SelectedDataSetName { get; set; }
		public IEnumerable<IDataSet> ValidDataSets { get; set; }
		public ReportItem Component { get; set; }
		public bool Cancelled { get; set; }

		/// <summary>
		/// Takes ItemName from the type's Name, so reportItemType must not be null. The shared
		/// private constructor has already run when this body executes.
		/// </summary>
		public OpenReportItemWizardArgs(DesignPoint location, DesignSize size, Type reportItemType, bool isDndApiCall = false, string selectedDataSetName = null, IEnumerable<IDataSet> validDataSets = null) : this(isDndApiCall, selectedDataSetName, validDataSets)
		{
			Location = location;
			Size = size;
			ItemName = reportItemType.Name;
			ReportItemType = reportItemType;
		}
		/// <summary>
		/// Leaves ReportItemType null, so only the item name identifies the item.
		/// </summary>
		public OpenReportItemWizardArgs(DesignPoint location, DesignSize size, string itemName, bool isDndApiCall = false, string selectedDataSetName = null, IEnumerable<IDataSet> validDataSets = null)  : this(isDndApiCall, selectedDataSetName, validDataSets)
		{
			Location = location;
			Size = size;
			ItemName = itemName;
		}

		/// <summary>
		/// Both public constructors chain here, so the drag-and-drop flag and the data set choices
		/// are set the same way for either one.
		/// </summary>
		private OpenReportItemWizardArgs(bool isDndApiCall, string selectedDataSetName, IEnumerable<IDataSet> validDataSets)
		{
			IsDndApiCall = isDndApiCall;
			SelectedDataSetName = selectedDataSetName;
			ValidDataSets = validDataSets;
		}
	}
}
