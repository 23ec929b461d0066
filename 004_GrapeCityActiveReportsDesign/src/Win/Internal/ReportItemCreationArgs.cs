/*
 * Carries one request to create a report item at a design location and size, together with the
 * dataset context and fields that record the outcome. The global using makes DropItemRequest an
 * alias for this class throughout the project. Both public constructors chain to the private one,
 * which stores the drag-and-drop flag and the datasets, and then set location, size and name.
 * Component, Cancelled and SkippedAndCreated can be set after creation.
 */
global using DropItemRequest = GrapeCity.ActiveReports.Design.Win.Internal.ReportItemCreationArgs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ReportItemCreationArgs
    {
        /// <summary>
        /// The item is named directly here, so ReportItemType stays null unless it is set later.
        /// </summary>
        public ReportItemCreationArgs(DesignPoint location, DesignSize size, string itemName, bool isDndApiCall = false, string selectedDataSetName = null, IEnumerable<IDataSet> validDataSets = null)
            : this(isDndApiCall, selectedDataSetName, validDataSets)
        {
            Location = location;
            Size = size;
            ItemName = itemName;
        }

        public ReportItemCreationArgs(DesignPoint location, DesignSize size, Type reportItemType, bool isDndApiCall = false, string selectedDataSetName = null, IEnumerable<IDataSet> validDataSets = null)
            : this(isDndApiCall, selectedDataSetName, validDataSets)
        {
            Location = location;
            Size = size;
            // reportItemType must not be null, because its Name becomes the item name.
            ItemName = reportItemType.Name;
            ReportItemType = reportItemType;
        }

        /// <summary>
        /// Shared by both public constructors; it leaves Location, Size and ItemName for the caller
        /// to fill in.
        /// </summary>
        private ReportItemCreationArgs(bool isDndApiCall, string selectedDataSetName, IEnumerable<IDataSet> validDataSets)
        {
            IsDndApiCall = isDndApiCall;
            SelectedDataSetName = selectedDataSetName;
            ValidDataSets = validDataSets;
        }

        public bool SkippedAndCreated { get; set; } = false;

        public DesignPoint Location { get; }

        public bool IsDndApiCall { get; }

        public DesignSize Size { get; }

        public string ItemName { get; }

        public Type ReportItemType { get; set; }

        public string SelectedDataSetName { get; set; }

        public IEnumerable<IDataSet> ValidDataSets { get; set; }

        public ReportItem Component { get; set; }

        /// <summary>
        /// Gets or sets the value whether creation was cancelled.
        /// </summary>
        public bool Cancelled { get; set; }
    }
}
