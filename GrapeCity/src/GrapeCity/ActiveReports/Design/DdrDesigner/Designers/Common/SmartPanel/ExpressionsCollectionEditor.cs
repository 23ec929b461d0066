/*
 * Edits a collection of expressions. The base list shows the entries, and one labeled value
 * editor, created disabled, shows and edits the selected expression.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using SrDataExpression = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel
{
    internal sealed class ExpressionsCollectionEditor : CollectionEditor<SrDataExpression, DesignExpression>
    {
        private TypedValueEditor _valueEditor;

        public ExpressionsCollectionEditor(IServiceProvider serviceProvider, DesignCollection<SrDataExpression, DesignExpression> collection) : base(serviceProvider, collection)
        {
            // Builds the controls at once. During this call CreateItemEditors runs before the
            // first OnUpdateItemEditors, so _valueEditor already exists when the override reads
            // it.
            Initialize();
        }

        protected override void OnUpdateItemEditors(DesignExpression item)
        {
            if (item != null)
                _valueEditor.Enabled = true;

            _valueEditor.Value = item;
            base.OnUpdateItemEditors(item);
        }

        /// <summary>
        /// Because this is an iterator, _valueEditor is assigned only when the base enumerates the
        /// sequence. Each time the editors are recreated, it is replaced with a new disabled
        /// editor.
        /// </summary>
        protected override IEnumerable<Control> CreateItemEditors()
        {
            _valueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ValueLabel,
                DesignExpression.Null, "Expression") { Enabled = false };
            yield return _valueEditor;
        }
    }
}
