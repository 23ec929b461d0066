/*
 * Hosts the filter editor for the grouping selected on the owner page. The base page first gets a
 * provider owned by the matrix report item with a new, empty filter list. Each time the owner
 * raises SelectedGroupingChanged while a grouping is active, a new provider replaces it, and its
 * Filters list comes from the selected grouping's wrapper. Both providers use the Filters property
 * descriptor of the matrix's runtime type. The context returned depends on whether the owner is
 * the column-groups list page.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Reports.Tools.Interfaces;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Persistence;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    internal sealed class MatrixGroupsFiltersPage : FiltersPageBase
    {
        #region Private Fields
        private readonly MatrixGroupsPageBase _owner;
        #endregion Private Fields

        #region Constructor

        /// <summary>
        /// The initial provider's list is empty, so the editor shows no filters until a grouping is
        /// selected.
        /// </summary>
        public MatrixGroupsFiltersPage(MatrixDesigner matrixDesigner, MatrixGroupsPageBase owner)
            : base(matrixDesigner.ReportItem.Site, new FiltersPropertyProvider
            {
                Owner = matrixDesigner.ReportItem,
                Filters = new List<Filter>(),
                PropertyDescriptor = TypeDescriptor.GetProperties(matrixDesigner.ReportItem.GetType())["Filters"]
            })
        {
            _owner = owner;
            // The subscription comes after _owner is assigned because the handler reads it.
            _owner.SelectedGroupingChanged += OnSelectedGroupingChanged;
        }
        #endregion Constructor

        #region Private Methods

        void OnSelectedGroupingChanged(object sender, EventArgs e)
        {
            // With no active grouping the handler does nothing, so the previously set provider
            // stays in place.
            if (_owner.HasActiveGrouping())
            {
                // A fresh provider is built on each change. Owner is the matrix itself while
                // Filters comes from the grouping wrapper, and the descriptor is found by the name
                // "Filters" on the matrix type.
                SetFiltersPropertyProvider(new FiltersPropertyProvider
                {
                    Owner = _owner.Matrix,
                    Filters = _owner.GetGroupingWrapper().Filters,
                    PropertyDescriptor = TypeDescriptor.GetProperties(_owner.Matrix.GetType())["Filters"]
                });
            }
        }
        #endregion Private Methods

        #region Overrides

        public override Guid UserContext
        {
            get
            {
                // Any owner other than the column-groups list page gets the row-groups context.
                if (_owner is MatrixColumnGroupsListPage)
                {
                    return Win.Internal.SmartPanelContexts.MatrixColumnGroupsSPFiltersContext;
                }
                return Win.Internal.SmartPanelContexts.MatrixRowGroupsSPFiltersContext;
            }
        }
        #endregion Overrides
    }
}
