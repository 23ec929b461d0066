/*
 * Adds to the viewport smart-panel pages an editor for the view's binding field pairs, used by the
 * View page's Element choice, and the enum that picks meridian or parallel grid lines. The editor
 * supplies a field-name editor and a value-expression editor for its items. It shows each pair in
 * its list as text formatted from a resource template.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
    internal static partial class ViewportPages
    {
        private class BindingFieldsCollectionEditor : CollectionEditor<MapBindingFieldPair, ViewportViewDesigner.BindingFieldDesigner>
        {
            public BindingFieldsCollectionEditor(IServiceProvider serviceProvider, DesignCollection<MapBindingFieldPair, ViewportViewDesigner.BindingFieldDesigner> collection) : base(serviceProvider, collection)
            {
                Initialize();
            }

            /// <summary>
            /// Both editors are bound to a new designer wrapping an empty pair, not to any pair
            /// already in the collection.
            /// </summary>
            protected override IEnumerable<Control> CreateItemEditors()
            {
                var designer = new ViewportViewDesigner.BindingFieldDesigner(new MapBindingFieldPair());
                yield return new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.MapSmartPanel.ViewportViewFieldNameLabel, designer, designer.FieldNameProperty.Name);
                yield return new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.MapSmartPanel.ViewportViewValueLabel, designer, designer.BindingExpressionProperty.Name);
            }

            /// <summary>
            /// The list text fills the resource template with the field name as argument 0 and the
            /// binding expression as argument 1.
            /// </summary>
            protected override ListViewItem ToNestedViewItem(ViewportViewDesigner.BindingFieldDesigner component)
            {
                MapBindingFieldPair pair = component.Component;
                return new ListViewItem(string.Format(Resources.MapSmartPanel.ViewportViewBindingFieldListItemTemplate, pair.FieldName, pair.BindingExpression));
            }
        }

        /// <summary>
        /// GridLinesPage compares only against Meridians, so any other value is treated as
        /// parallels.
        /// </summary>
        public enum GridLineTypes
        {
            Meridians,
            Paralells,
        }
    }
}
