/*
 * Wraps a list of sort rules in sort designers and lets a collection editor label each entry by
 * the designer's numbered name.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.ActiveReports.PageReportModel;

    using System;
    using System.Collections.Generic;
    using System.Drawing.Design;

    internal sealed class SortingCollection : DesignCollection<SortBy, SortByDesigner>
    {
        #region Constructors

        public SortingCollection(IList<SortBy> collection)
        {
            this.Initialize(collection);
        }

        #endregion
    }

    internal sealed class SortExpressionsCollectionEditor : CollectionEditorBase
    {
        public SortExpressionsCollectionEditor(Type type)
          : base(type)
        {
        }

        protected override string GetDisplayText(object value)
        {
            // Entries must be sort designers; the direct cast throws for anything else.
            return ((SortByDesigner)value).Name;
        }
    }
}
