/*
 * Carries the input and the outcome of dropping a report item onto the design surface. Callers
 * name the item either by its Type or by a name string. The settable properties let the handling
 * code report the created Component or a cancellation back to the caller.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using System;
    using System.Collections.Generic;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

    internal class DropItemRequest
    {
        /// <summary>
        /// ItemName is taken from type.Name, so a null type throws a NullReferenceException after
        /// the chained constructor has already run.
        /// </summary>
        public DropItemRequest(DesignPoint location, DesignSize size, Type type, bool isDndApiCall = false, string selectedDataSetName = null, IEnumerable<IDataSet> validDataSets = null)
            : this(isDndApiCall, selectedDataSetName, validDataSets)
        {
            Location = location;
            Size = size;
            ItemName = type.Name;
            ReportItemType = type;
        }

        /// <summary>
        /// ReportItemType stays null here unless it is set later through its setter.
        /// </summary>
        public DropItemRequest(DesignPoint location, DesignSize size, string itemName, bool isDndApiCall = false, string selectedDataSetName = null, IEnumerable<IDataSet> validDataSets = null)
            : this(isDndApiCall, selectedDataSetName, validDataSets)
        {
            Location = location;
            Size = size;
            ItemName = itemName;
        }

        /// <summary>
        /// Runs before either public constructor body, which then fills in the location, size and
        /// item identity.
        /// </summary>
        private DropItemRequest(bool isDndApiCall, string selectedDataSetName, IEnumerable<IDataSet> validDataSets)
        {
            IsDndApiCall = isDndApiCall;
            SelectedDataSetName = selectedDataSetName;
            ValidDataSets = validDataSets;
        }

        public bool SkippedAndCreated { get; set; }

        public DesignPoint Location { get; }

        public bool IsDndApiCall { get; }

        public DesignSize Size { get; }

        public string ItemName { get; }

        public Type ReportItemType { get; set; }

        public string SelectedDataSetName { get; set; }

        public IEnumerable<IDataSet> ValidDataSets { get; set; }

        /// <summary>
        /// Null until the code handling the drop assigns the created item.
        /// </summary>
        public ReportItem Component { get; set; }

        public bool Cancelled { get; set; }
    }
}
