/*
 * Receives the designer form, chart control and collection editor through set-only properties,
 * then handles collection changes, selection changes, item creation and item activation.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
    using System.Collections;
    using GrapeCity.ActiveReports.Chart.Win.Designer;
    using GrapeCity.ActiveReports.Chart.Win;

    internal interface IDesignerItemHost
    {
        ChartDesignerForm Form { set; }

        SharpGraph Control { set; }

        CollectionEditor CollMgr { set; }
        void OnCollectionChange(CollectionType type);

        void OnSelectionChange(object selectedItem);

        /// <summary>
        /// The new item comes back through the out parameter rather than a return value.
        /// </summary>
        void OnItemAddEvent(out object newItem);

        bool ActivateItem(ArrayList parentCollection);
    }
}
