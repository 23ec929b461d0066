/*
 * Shows the selected plot's text encodings in a list box bound to the collection, with a
 * collection toolbar that adds and deletes entries through this page. Editors for the selected
 * entry's Value, Aggregate, Target and Key properties are built only once an entry is selected.
 * They are removed when the selection becomes empty and rebound to the new entry on any other
 * selection change. _valueEditorInitialized records which of these states holds, and each
 * selection change ends by raising ItemChanged. Adding is refused for high-low-open-close,
 * high-low-close and candlestick plots.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartPlotEncodingTextsListPage : ChartPageBase,
        INonSortableCollectionWithWithControllableAddEditor
    {
        private TextAggregateEncodingCollection _texts;
        private const string _detailEncodingDisplayPropertyName = "DisplayName";

        public ChartPlotEncodingTextsListPage(DvChartDesigner designer)
            : base(designer, false, "PlotDataFields_Panel")
        {
            // The collection is read only here, from the plot selected when the page is built; the
            // list box and all later adds and deletes use this instance.
            _texts = designer.SelectedPlot.Encodings.Texts;
            InitializeComponent();
            // Editors are built up front only when there is something to edit; otherwise the first
            // add or selection builds them.
            if (_texts.Count > 0)
            {
                InitializeValueEditor();
            }
        }

        private void InitializeComponent()
        {
            _textFields = new ListBoxEx(ServiceProvider, null);
            _textFields.BorderStyle = BorderStyle.None;
            _textFields.IntegralHeight = false;
            _textFields.TabIndex = 0;
            _textFields.SelectedIndexChanged += OnSelectedTextIndexChanged;
            _textFields.DataSource = _texts;

            _fieldsCollectionToolbar = new CollectionToolbar(this, ServiceProvider);
            _fieldsControlGroup = new AssociatedControlGroup(_fieldsCollectionToolbar, _textFields, ServiceProvider);
            _fieldsControlGroup.BorderStyle = BorderStyle.FixedSingle;

            _layout = Stack(true, _fieldsControlGroup);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Add(_layout);
            }

            VisibleChanged += OnVisibleChanged;
        }

        private void OnVisibleChanged(object sender, EventArgs e)
        {
            // A page whose list has become empty can still hold editors; with no selection the
            // handler removes them.
            if (_textFields.Items.Count == 0 && _valueEditorInitialized)
            {
                OnSelectedTextFieldChanged();
            }

            if (_fieldsCollectionToolbar != null)
            {
                _fieldsCollectionToolbar.UpdateButtonState();
            }
        }

        /// <summary>
        /// Binds all four editors to the current selection, so it must run only while
        /// SelectedTextEncoding is non-null. The editors are stacked and added under the list
        /// inside _layout, and AutoScroll is turned on so the taller page can scroll.
        /// </summary>
        private void InitializeValueEditor()
        {
            _fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ExpressionLabel,
                SelectedTextEncoding, _expressionPropertyName);

            _aggregate = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.AggregateLabel,
                SelectedTextEncoding, _aggregatePropertyName);

            _target = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TextTargetPropertyLabel,
                SelectedTextEncoding, _targetPropertyName);

            _templateKey = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TextTemplateKeyPropertyLabel,
                SelectedTextEncoding, _templateKeyPropertyName);

            using (new SuspendLayoutTransaction(this, true))
            {
                _valueEditorLayout = Stack(true, _fieldValue, _aggregate, _target, _templateKey);
                _layout.Controls.Add(_valueEditorLayout);
                this.AutoScroll = true;
            }

            // Set last so that the next selection change rebinds the editors instead of building
            // them again.
            _valueEditorInitialized = true;
        }

        private void OnSelectedTextIndexChanged(object sender, EventArgs e)
        {
            OnSelectedTextFieldChanged();
        }

        /// <summary>
        /// Picks create, remove or rebind from whether an entry is selected and whether the editors
        /// exist. With no selection and no editors the page is unchanged, but ItemChanged is still
        /// raised.
        /// </summary>
        private void OnSelectedTextFieldChanged()
        {
            if (SelectedTextEncoding != null && !_valueEditorInitialized)
            {
                InitializeValueEditor();
            }
            else if (SelectedTextEncoding == null && _valueEditorInitialized)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    _layout.Controls.Remove(_valueEditorLayout);
                    // Prevent exception from trying to rebind if the layout is removed.
                    _valueEditorLayout = null;
                }
                // Cleared so that a later selection builds new editors rather than rebinding the
                // discarded ones.
                _valueEditorInitialized = false;
            }
            else if (SelectedTextEncoding != null && _valueEditorInitialized)
            {
                // Each editor gets a new ComponentProperty for the same property name on the newly
                // selected encoding.
                _fieldValue.ComponentProperty = ComponentProperty.Create(SelectedTextEncoding, _expressionPropertyName);
                _aggregate.ComponentProperty = ComponentProperty.Create(SelectedTextEncoding, _aggregatePropertyName);
                _target.ComponentProperty = ComponentProperty.Create(SelectedTextEncoding, _targetPropertyName);
                _templateKey.ComponentProperty = ComponentProperty.Create(SelectedTextEncoding, _templateKeyPropertyName);
            }

            OnItemChanged();
        }
        
        private void OnItemChanged()
        {
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        public TextAggregateEncodingDesigner SelectedTextEncoding
        {
            get
            {
                int selectedIndex = _textFields.SelectedIndex;
                // Returns null when the list is empty or the index is at or past the end, so no
                // index out of range reaches the indexer.
                if (_texts == null || _texts.Count == 0 || selectedIndex >= _texts.Count)
                {
                    return null;
                }
                else if (selectedIndex == -1 && _texts.Count > 0)
                {
                    // A non-empty list with no selection (index -1) is treated as if the first
                    // entry were selected; for example, three entries and index -1 give _texts[0].
                    return _texts[0];
                }
                else
                {
                    return _texts[selectedIndex];
                }
            }
        }

        public override Guid UserContext => GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.
            DvChartPlotTextFieldsContext;

        /// <summary>
        /// Appends an encoding, selects it as the last list item, then runs the selection handling
        /// so the editors are built or rebound for it.
        /// </summary>
        public void AddItem()
        {
            _textFields.BeginUpdate();
            try
            {
                _texts.AddWithNotify();
                _textFields.SelectedIndex = _textFields.Items.Count - 1;
                OnSelectedTextFieldChanged();
            }
            finally
            {
                _textFields.EndUpdate();
            }
        }

        public void Delete()
        {
            if (!CanDelete) 
            { 
                return; 
            }
            // Read before removal so the next selection is worked out from the deleted position.
            int index = _textFields.SelectedIndex;
            _textFields.BeginUpdate();
            try
            {
                TextAggregateEncodingDesigner TextEncodingToDelete = _texts[index];
                _texts.RemoveWithNotify(TextEncodingToDelete);
                // With three entries, deleting index 2 leaves two, so the new last item, index 1,
                // is selected. Deleting index 0 keeps index 0, which now holds the former second
                // entry. Deleting the only entry sets -1, which removes the editors.
                if (_textFields.Items.Count > 0 && index >= _textFields.Items.Count)
                {
                    _textFields.SelectedIndex = _textFields.Items.Count - 1;
                }
                else
                {
                    _textFields.SelectedIndex = _textFields.Items.Count == 0 ? -1 : index;
                }
                OnSelectedTextFieldChanged();
            }
            finally { _textFields.EndUpdate(); }
        }

        public bool CanDelete
        {
            get
            {
                return _textFields.SelectedIndex >= 0;
            }
        }

        public bool CanAdd()
        {
            // Returns false for the three high-low and candlestick plot types and true for every
            // other type.
            if( ChartDesigner.SelectedPlot.Component.PlotChartType != PlotChartType.HighLowOpenClose
                && ChartDesigner.SelectedPlot.Component.PlotChartType != PlotChartType.HighLowClose
                && ChartDesigner.SelectedPlot.Component.PlotChartType != PlotChartType.Candlestick)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public ICollection GetEntries()
        {
            return _texts;
        }

        private ListBoxEx _textFields;
        CollectionToolbar _fieldsCollectionToolbar;
        private AssociatedControlGroup _fieldsControlGroup;

        private TypedValueEditor _fieldValue;
        private TypedValueEditor _aggregate;
        private TypedValueEditor _target;
        private TypedValueEditor _templateKey;
        /// <summary>
        /// True while the editor controls exist and sit in _layout; OnSelectedTextFieldChanged
        /// branches on it together with the selection.
        /// </summary>
        private bool _valueEditorInitialized;

        private const string _expressionPropertyName = "Value";
        private const string _aggregatePropertyName = "Aggregate";
        private const string _targetPropertyName = "Target";
        private const string _templateKeyPropertyName = "Key";

        Control _layout;
        /// <summary>
        /// Stack of the four editors, added to _layout when they are built and set to null when
        /// they are removed.
        /// </summary>
        Control _valueEditorLayout;

        public event EventHandler ItemChanged;

        /// <summary>
        /// Detaches the selection handler attached in InitializeComponent before the base class
        /// disposes the page.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _textFields.SelectedIndexChanged -= OnSelectedTextIndexChanged;
            base.Dispose(disposing);
        }

    }
}
