/*
 * Carries the inputs and outcome of creating one report item at a design location. Position, size
 * and data set context go in, and the created item and cancellation flags come back through
 * settable properties.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ItemCreationRequest
    {
        public Func<Type, ReportItem> CreateItemFunc;

        public bool AdditionCancelled { get; set; }

        public DesignPoint Location { get; }

        public DesignSize Size { get; }

        public ReportItem Item { get; set; }

        public string ItemName { get; set; }

        public bool IsDndApiCall { get; }

        public bool SkippedAndCreated { get; set; }

        public Type ControlType { get; set; }

        public IEnumerable<IDataSet> DataSets { get; set; }

        public string SelectedDataSetName { get; set; }

        /// <summary>
        /// Location, Size and IsDndApiCall are fixed here; every other member can still be changed
        /// by whoever handles the request.
        /// </summary>
        public ItemCreationRequest(DesignPoint location, DesignSize size, Func<Type, ReportItem> createItemFunc = null, bool isDndApiCall = false, string selectedDataSet = null)
        {
            this.Location = location;
            this.Size = size;
            this.CreateItemFunc = createItemFunc;
            this.IsDndApiCall = isDndApiCall;
            this.SelectedDataSetName = selectedDataSet;
        }

        /// <summary>
        /// Leaves Item untouched when no factory was supplied; otherwise Item is overwritten with
        /// whatever the factory returns for the given type.
        /// </summary>
        public void CreateItem(Type itemType)
        {
            if (this.CreateItemFunc != null)
            {
                this.Item = this.CreateItemFunc(itemType);
            }
        }
    }
}
