/*
 * Extends the list-based collection editor with reordering and with one property editor for each
 * property of the item designer. A move passes the selected designer and its index to the
 * collection's notifying move method. The resulting ItemMoved notification in the base class then
 * moves the list row and keeps it selected. The item editors are generated from a designer made by
 * Collection.CreateInstance, and the base class later rebinds them to whichever item is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel
{

    internal class SortableCollectionEditor<TItem, TDesigner> : CollectionEditor<TItem, TDesigner>,
        ISortableCollectionWithAddEditor
        where TDesigner : class, IItemDesigner<TItem>
    {
        public SortableCollectionEditor(IServiceProvider serviceProvider, DesignCollection<TItem, TDesigner> collection)
            : base(serviceProvider, collection)
        {
        }

        public SortableCollectionEditor(IServiceProvider serviceProvider, DesignCollection<TItem, TDesigner> collection, string toolbarTitleText)
            : base(serviceProvider, collection, toolbarTitleText)
        {
        }

        public void MoveUp()
        {
            if (!CanMoveUp)
                return;
            Collection.MoveUpWithNotify(Collection[SelectedIndex], SelectedIndex);
        }

        public void MoveDown()
        {
            if (!CanMoveDown)
                return;
            Collection.MoveDownWithNotify(Collection[SelectedIndex], SelectedIndex);
        }

        /// <summary>
        /// The first row cannot move up, and no selection (-1) also fails this test.
        /// </summary>
        public bool CanMoveUp
        {
            get
            {
                return SelectedIndex > 0;
            }
        }

        /// <summary>
        /// For example, with 4 items, indices 0 to 2 can move down and index 3 cannot. No selection
        /// gives -1 and therefore false.
        /// </summary>
        public bool CanMoveDown
        {
            get
            {
                return SelectedIndex >= 0 && SelectedIndex < Collection.Count - 1;
            }
        }

        /// <summary>
        /// Creates one TypedValueEditor per property that TypeDescriptor reports for the new
        /// designer, in descriptor order. Each label is SmartPanelLabelTemplate formatted with the
        /// property's display name. The query is lazy, so the editors are only created when
        /// AddItemEditors calls ToArray.
        /// </summary>
        protected override IEnumerable<Control> CreateItemEditors()
        {
            var designer = Collection.CreateInstance(typeof(TItem));
            return TypeDescriptor.GetProperties(designer).OfType<PropertyDescriptor>()
                .Select(
                    prop =>
                        new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                            string.Format(CommonResources.SmartPanelLabelTemplate, prop.DisplayName), designer, prop.Name));
        }
    }
}
