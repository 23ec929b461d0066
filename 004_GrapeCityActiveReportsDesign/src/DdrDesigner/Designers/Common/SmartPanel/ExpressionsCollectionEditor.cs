/*
 * Edits a collection of expressions with a single value editor bound to the selected item's
 * Expression property. Unlike the base class, it calls Initialize in its own constructor, so it is
 * ready as soon as it is constructed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel
{
    internal sealed class ExpressionsCollectionEditor : CollectionEditor<ExpressionInfo, DesignExpression>
    {
        public ExpressionsCollectionEditor(IServiceProvider serviceProvider, DesignCollection<ExpressionInfo, DesignExpression> collection)
            : base(serviceProvider, collection)
        {
            Initialize();
        }

        /// <summary>
        /// Value receives the selected designer, or null when nothing is selected, before the base
        /// class rebinds the visible editor's property to that designer.
        /// </summary>
        protected override void OnUpdateItemEditors(DesignExpression selectedItem)
        {
            if (selectedItem != null)
                _valueEditor.Enabled = true;
            _valueEditor.Value = selectedItem;
            base.OnUpdateItemEditors(selectedItem);
        }

        /// <summary>
        /// Runs during Initialize and again whenever RefreshItemEditors rebuilds the editors,
        /// replacing _valueEditor each time. The editor starts disabled and bound to
        /// DesignExpression.Null until a row is selected.
        /// </summary>
        protected override IEnumerable<Control> CreateItemEditors()
        {
            _valueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.Common.ValueLabel,
                              DesignExpression.Null, "Expression") { Enabled = false };
            yield return _valueEditor;
        }

        private TypedValueEditor _valueEditor;
    }
}
