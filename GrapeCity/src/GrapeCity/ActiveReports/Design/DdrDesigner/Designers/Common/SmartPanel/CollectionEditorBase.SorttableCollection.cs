/*
 * Adds reordering to the list editor. MoveUp and MoveDown shift the selected item in the
 * underlying collection by its index, and the Can* properties keep an item from moving past either
 * end.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel
{
    internal class SortableCollectionEditor<TItem, TDesigner> : CollectionEditor<TItem, TDesigner>,
        ISortableCollectionWithAddEditor
        where TDesigner : class, IItemDesigner<TItem>
    {
        public SortableCollectionEditor(System.IServiceProvider serviceProvider,
            DesignCollection<TItem, TDesigner> collection)
            : base(serviceProvider, collection)
        {
        }

        public SortableCollectionEditor(System.IServiceProvider serviceProvider,
            DesignCollection<TItem, TDesigner> collection, string toolbarText)
            : base(serviceProvider, collection, toolbarText)
        {
        }

        public void MoveUp()
        {
            if (CanMoveUp)
                Collection.MoveUp(SelectedIndex);
        }

        public void MoveDown()
        {
            if (CanMoveDown)
                Collection.MoveDown(SelectedIndex);
        }

        public bool CanMoveUp => SelectedIndex > 0;
        /// <summary>
        /// SelectedIndex is -1 when nothing is selected, so both checks fail then. With four items,
        /// index 3 cannot move down and index 0 cannot move up.
        /// </summary>
        public bool CanMoveDown => SelectedIndex >= 0 && SelectedIndex < Collection.Count - 1;
    }
}
