/*
 * Edits the text encodings of the designer's selected plot. A bordered group pairs a collection
 * toolbar with a list box bound to the plot's text collection, and below it a stack of four
 * property editors (value, aggregate, target, key) is bound to the selected text. The editor stack
 * is built lazily, removed when no text is selected and rebound when the selection moves, and
 * _valueEditorInitialized records which of these states is current. AddItem and Delete change the
 * collection, correct the list selection and then run that same selection handler, which finally
 * raises ItemChanged.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartPlotEncodingTextsListPage : ChartPageBase, INonSortableCollectionWithWithControllableAddEditor
    {
        /// <summary>
        /// Taken from the selected plot once, at construction, and not refreshed anywhere in this
        /// class.
        /// </summary>
        private TextAggregateEncodingCollection _texts;
        private const string _detailEncodingDisplayPropertyName = "DisplayName";
        private ListBoxEx _textFields;
        private CollectionToolbar _fieldsCollectionToolbar;
        private AssociatedControlGroup _fieldsControlGroup;
        private TypedValueEditor _fieldValue;
        private TypedValueEditor _aggregate;
        private TypedValueEditor _target;
        private TypedValueEditor _templateKey;
        /// <summary>
        /// True while _valueEditorLayout is attached to _layout and the four editors are bound;
        /// OnSelectedTextFieldChanged reads it to choose between building, removing and rebinding.
        /// </summary>
        private bool _valueEditorInitialized;
        private const string _expressionPropertyName = "Value";
        private const string _aggregatePropertyName = "Aggregate";
        private const string _targetPropertyName = "Target";
        private const string _templateKeyPropertyName = "Key";
        private Control _layout;
        private Control _valueEditorLayout;

        public ChartPlotEncodingTextsListPage(DvChartDesigner designer)
            : base(designer, false, "PlotDataFields_Panel")
        {
            this._texts = designer.SelectedPlot.Encodings.Texts;
            this.InitializeComponent();
            // Editors are built only when there is a text to bind; with an empty collection they
            // are created on the first selection or add.
            if (this._texts.Count > 0)
                this.InitializeValueEditor();
        }

        private void InitializeComponent()
        {
            this._textFields = new ListBoxEx(this.ServiceProvider);
            this._textFields.BorderStyle = BorderStyle.None;
            this._textFields.IntegralHeight = false;
            this._textFields.TabIndex = 0;
            this._textFields.SelectedIndexChanged += new EventHandler(this.OnSelectedTextIndexChanged);
            this._textFields.DataSource = (object)this._texts;
            this._fieldsCollectionToolbar = new CollectionToolbar((INonSortableCollectionEditor)this, this.ServiceProvider);
            this._fieldsControlGroup = new AssociatedControlGroup((Control)this._fieldsCollectionToolbar, (Control)this._textFields, this.ServiceProvider);
            this._fieldsControlGroup.BorderStyle = BorderStyle.FixedSingle;
            this._layout = this.Stack(true, new Control[1]
            {
        (Control) this._fieldsControlGroup
            });
            using (new SuspendLayoutTransaction((Control)this))
                this.Controls.Add(this._layout);
            this.VisibleChanged += new EventHandler(this.OnVisibleChanged);
        }

        private void OnVisibleChanged(object sender, EventArgs e)
        {
            // If all texts were removed while the editors were still shown, the selection handler
            // finds no selected text and removes the editor stack.
            if (this._textFields.Items.Count == 0 && this._valueEditorInitialized)
                this.OnSelectedTextFieldChanged();
            if (this._fieldsCollectionToolbar == null)
                return;
            this._fieldsCollectionToolbar.UpdateButtonState();
        }

        private void InitializeValueEditor()
        {
            // Each editor binds to a named property of the current selection; these names must
            // match the ones used when rebinding in OnSelectedTextFieldChanged.
            this._fieldValue = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ExpressionLabel, (object)this.SelectedTextEncoding, "Value");
            this._aggregate = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.AggregateLabel, (object)this.SelectedTextEncoding, "Aggregate");
            this._target = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TextTargetPropertyLabel, (object)this.SelectedTextEncoding, "Target");
            this._templateKey = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TextTemplateKeyPropertyLabel, (object)this.SelectedTextEncoding, "Key");
            using (new SuspendLayoutTransaction((Control)this, true))
            {
                this._valueEditorLayout = this.Stack(true, new Control[4]
                {
          (Control) this._fieldValue,
          (Control) this._aggregate,
          (Control) this._target,
          (Control) this._templateKey
                });
                // The editor stack is appended below the list group, and AutoScroll lets the page
                // scroll when the editors do not fit.
                this._layout.Controls.Add(this._valueEditorLayout);
                this.AutoScroll = true;
            }
            this._valueEditorInitialized = true;
        }

        private void OnSelectedTextIndexChanged(object sender, EventArgs e)
        {
            this.OnSelectedTextFieldChanged();
        }

        private void OnSelectedTextFieldChanged()
        {
            // First selection builds the editors, losing the selection tears them down, and a new
            // selection rebinds the existing editors without rebuilding them; in every case
            // ItemChanged is raised afterwards.
            if (this.SelectedTextEncoding != null && !this._valueEditorInitialized)
                this.InitializeValueEditor();
            else if (this.SelectedTextEncoding == null && this._valueEditorInitialized)
            {
                using (new SuspendLayoutTransaction((Control)this, true))
                {
                    this._layout.Controls.Remove(this._valueEditorLayout);
                    // Cleared so that the next InitializeValueEditor builds a new stack; the old
                    // editors are not reused.
                    this._valueEditorLayout = (Control)null;
                }
                this._valueEditorInitialized = false;
            }
            else if (this.SelectedTextEncoding != null && this._valueEditorInitialized)
            {
                this._fieldValue.ComponentProperty = ComponentProperty.Create((object)this.SelectedTextEncoding, "Value");
                this._aggregate.ComponentProperty = ComponentProperty.Create((object)this.SelectedTextEncoding, "Aggregate");
                this._target.ComponentProperty = ComponentProperty.Create((object)this.SelectedTextEncoding, "Target");
                this._templateKey.ComponentProperty = ComponentProperty.Create((object)this.SelectedTextEncoding, "Key");
            }
            this.OnItemChanged();
        }

        private void OnItemChanged()
        {
            if (this.ItemChanged == null)
                return;
            this.ItemChanged((object)this, EventArgs.Empty);
        }

        public TextAggregateEncodingDesigner SelectedTextEncoding
        {
            get
            {
                int selectedIndex = this._textFields.SelectedIndex;
                // This check rejects indexes at or above Count, so none of them reach the indexer
                // below.
                if (this._texts == null || this._texts.Count == 0 || selectedIndex >= this._texts.Count)
                    return (TextAggregateEncodingDesigner)null;
                // With texts present but no list selection (-1), the first text is treated as
                // selected, so the editors keep showing it instead of disappearing.
                if (selectedIndex == -1 && this._texts.Count > 0)
                    return this._texts[0];
                return this._texts[selectedIndex];
            }
        }

        public override Guid UserContext
        {
            get
            {
                return GrapeCity.ActiveReports.Design.Win.Internal.be.DvChartPlotTextFieldsContext;
            }
        }

        public void AddItem()
        {
            // Repainting is suspended while the collection and selection change, and the finally
            // block makes EndUpdate run even if a step throws.
            this._textFields.BeginUpdate();
            try
            {
                this._texts.AddWithNotify();
                // Selects the last list entry, e.g. index 3 after the list grows from three to
                // four entries.
                this._textFields.SelectedIndex = this._textFields.Items.Count - 1;
                // Called directly so that the editors are built or rebound for the new selection
                // and ItemChanged is raised.
                this.OnSelectedTextFieldChanged();
            }
            finally
            {
                this._textFields.EndUpdate();
            }
        }

        public void Delete()
        {
            if (!this.CanDelete)
                return;
            int selectedIndex = this._textFields.SelectedIndex;
            this._textFields.BeginUpdate();
            try
            {
                TextAggregateEncodingDesigner encoding = this._texts[selectedIndex];
                this._texts.RemoveWithNotify(encoding);
                // Keeps the position where possible: deleting index 2 of three leaves two items,
                // so 2 is out of range and index 1 is chosen; deleting index 0 of three keeps 0,
                // which is now the former second item; deleting the only item sets -1.
                if (this._textFields.Items.Count > 0 && selectedIndex >= this._textFields.Items.Count)
                    this._textFields.SelectedIndex = this._textFields.Items.Count - 1;
                else
                    this._textFields.SelectedIndex = this._textFields.Items.Count == 0 ? -1 : selectedIndex;
                this.OnSelectedTextFieldChanged();
            }
            finally
            {
                this._textFields.EndUpdate();
            }
        }

        public bool CanDelete
        {
            get
            {
                // Needs a real list selection; the fallback to the first text in
                // SelectedTextEncoding does not count.
                return this._textFields.SelectedIndex >= 0;
            }
        }

        public bool CanAdd()
        {
            // Adding is refused for the Estimate, Stock and Poincloud plot types and allowed for
            // every other type.
            if (this.ChartDesigner.SelectedPlot.Component.PlotChartType != GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.Estimate && this.ChartDesigner.SelectedPlot.Component.PlotChartType != GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.Stock)
                return this.ChartDesigner.SelectedPlot.Component.PlotChartType != GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.Poincloud;
            else
                return false;
        }

        public System.Collections.ICollection GetEntries()
        {
            // Returns the live collection itself, not a copy.
            return (System.Collections.ICollection)this._texts;
        }

        public event EventHandler ItemChanged;

        protected override void Dispose(bool disposing)
        {
            // Detaches the selection handler added in InitializeComponent before the base class
            // disposes the controls.
            this._textFields.SelectedIndexChanged -= new EventHandler(this.OnSelectedTextIndexChanged);
            base.Dispose(disposing);
        }
    }
}
