/*
 * Smart panel page for editing the filters of a banded list. It gives the base page the
 * component's site, a DesignFiltersCollection built over CustomData.Filters of the list's custom
 * report item, and a property provider built on the designer's component.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
    internal sealed class BandedListFiltersPage : FiltersPageBase
    {
        public BandedListFiltersPage(BandedListDesigner smartTag)
            : base(smartTag.Component.Site,
                new DesignFiltersCollection(smartTag.BandedListComponent.CustomReportItem.CustomData.Filters),
                new BlFiltersPropertyProvider(smartTag.Component))
        {
        }

        public override Guid UserContext => GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.BandedListSPFiltersContext;

        /// <summary>
        /// Exposes the custom report item as the owner, its CustomData property descriptor and its
        /// live Filters list; calls to Update have no effect.
        /// </summary>
        private sealed class BlFiltersPropertyProvider : IFiltersPropertyProvider
        {
            private readonly CustomReportItem _cri;

            public BlFiltersPropertyProvider(CustomReportItem cri)
            {
                _cri = cri;
            }
            public IComponent Owner
            {
                get
                {
                    return _cri;
                }
            }

            public System.ComponentModel.PropertyDescriptor PropertyDescriptor
            {
                get
                {
                    // Looked up by name on the runtime type; the collection indexer returns null
                    // if that type has no property named CustomData.
                    return TypeDescriptor.GetProperties(_cri.GetType())["CustomData"];
                }
            }

            public System.Collections.Generic.IList<GrapeCity.ActiveReports.PageReportModel.Filter> Filters
            {
                get
                {
                    return _cri.CustomData.Filters;
                }
            }

            public void Update() { }
        }
    }
}
