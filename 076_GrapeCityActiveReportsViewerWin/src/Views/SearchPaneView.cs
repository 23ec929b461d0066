/*
 * Builds the search pane of the report viewer: a text box, match-case and whole-word options, Find
 * and Clear buttons, and a list of results, all wired to a SearchPanelViewModel. The constructor
 * builds the controls, replaces their captions with localized strings, binds them to the model and
 * sizes the scroll area, in that order, because each later step touches controls that the first
 * one creates. The model pushes search results into the list through collection-change events,
 * while selection, options and search text flow both ways through bindings. Colors come from
 * GetElements, and button styling from SetMode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Collections.Specialized;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;

using GrapeCity.ActiveReports.Viewer.Win.Theming;
using Size = System.Drawing.Size;

using ColorableTextBox = GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableTextBox;
using UITheme = GrapeCity.Viewer.Common.Model.UITheme;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	// A themed user control whose binding subscriptions live in _listeners and are released in
	// Dispose.
	[SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface", Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Microsoft.Naming", "CA1722:IdentifiersShouldNotHaveIncorrectPrefix", MessageId = "Panel", Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings", MessageId = "0#", Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Microsoft.Design", "CA1005:AvoidExcessiveParametersOnGenericTypes", Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_listeners", Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface", Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Microsoft.Design", "CA1014:MarkAssembliesWithClsCompliant", Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Microsoft.Design", "CA2210:AssembliesShouldHaveValidStrongNames", Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Microsoft.Design", "CA1016:MarkAssembliesWithAssemblyVersion", Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags", Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", MessageId = "record", Justification = "Reviewed. Suppression is OK here.")]
	internal sealed class SearchPaneView : UserControl, IColorableControl
    {
        // Never assigned in InitializeComponent, so Dispose uses a null-conditional call on it.
        private IContainer components;
        private ModernUIButton btnFind;
        private ColorableTextBox tbSearch;
        private CheckBox cbMatchCase;
        private CheckBox cbMatchWholeWord;
        private GroupBox gbAdditional;
        private Label lblResults;
        private ModernUIButton btnClear;
        private TableLayoutPanel tableLayoutPanel1;
        private CustomListBox listResults;
        private Label lblQuestion;
        private Panel panel1;
        private TableLayoutPanel tableLayoutPanel2;
        private Panel panel2;
        // Holds each object returned by the Bind, TwoWayBind and Listen calls in BindToModel, so
        // the whole set is disposed together with the control.
        private readonly DisposablesCollection _listeners = new DisposablesCollection();
        // Starts at Default, so a first SetMode(UITheme.Default) returns without restyling the
        // buttons.
        private UITheme _mode = UITheme.Default;

        public SearchPaneView(SearchPanelViewModel model)
        {
            // Must run first: the following calls read the controls that it creates, and they
            // would be null before it.
            InitializeComponent();
            // Overwrites the captions that InitializeComponent loaded from the resource file with
            // the viewer's localized strings.
            LocalizeComponent();
            BindToModel(model);
            SetAutoScrollSize();
        }


        public void SetMode(UITheme mode)
        {
            // Skips the work when the mode has not changed.
            if (_mode == mode)
            {
                return;
            }

            _mode = mode;
            SuspendLayout();

            btnClear.SetMode(mode);
            btnFind.SetMode(mode);

            // Passing false resumes layout without forcing an immediate layout pass.
            ResumeLayout(false);
        }

        private void LocalizeComponent()
        {
            btnClear.Text = Globalization.ViewerStrings.SearchPanelView_btnClearText;
            btnFind.Text = Globalization.ViewerStrings.SearchPanelView_btnFindText;
            cbMatchCase.Text = Globalization.ViewerStrings.SearchPanelView_cbMatchCaseText;
            cbMatchWholeWord.Text = Globalization.ViewerStrings.SearchPanelView_cbMatchWholeWordText;
            gbAdditional.Text = Globalization.ViewerStrings.SearchPanelView_gbAdditionalText;
            lblQuestion.Text = Globalization.ViewerStrings.SearchPanelView_lblQuestionText;
            lblResults.Text = Globalization.ViewerStrings.SearchPanelView_lblResultsText;
        }

        public IEnumerable<ColorableElement> GetElements()
        {
            // The first two entries color this control's own background and text; every child
            // control then adds its own entries.
            var elements = new[]
            {
                new ColorableElement
                {
                    ControlType = ControlType.Panel,
                    ElementType = ElementType.Background,
                    ApplyColor = c => BackColor = c,
                },
                new ColorableElement
                {
                    ControlType = ControlType.Panel,
                    ElementType = ElementType.Text,
                    ApplyColor = c => ForeColor = c,
                }
            };

            // Concat is deferred, so the child elements are gathered only when the caller
            // enumerates the result.
            return elements
                .Concat(btnFind.GetComponentElements())
                .Concat(tbSearch.GetComponentElements())
                .Concat(cbMatchCase.GetComponentElements())
                .Concat(cbMatchWholeWord.GetComponentElements())
                .Concat(gbAdditional.GetComponentElements())
                .Concat(btnClear.GetComponentElements())
                .Concat(tableLayoutPanel1.GetComponentElements())
                .Concat(listResults.GetComponentElements())
                .Concat(panel1.GetComponentElements())
                .Concat(tableLayoutPanel2.GetComponentElements())
                .Concat(panel2.GetComponentElements());
        }

        public IEnumerable<IColorableControl> GetChildControls()
        {
            // Children are colored through the entries from GetElements, so there are no nested
            // colorable controls to visit.
            return Enumerable.Empty<IColorableControl>();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Action<IColorableControl> ReApplyColors { get; set; }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // AutoScaleMode is Font, so a font change resizes the children and the scroll minimum
            // has to be recomputed.
            SetAutoScrollSize();
        }

        private void SetAutoScrollSize()
        {
            // Asking for the preferred size within a 1x1 proposal gives the panel's natural size.
            var innerPanelSize = tableLayoutPanel1.GetPreferredSize(new Size(1, 1));
            var secondaryPanelSize = panel2.GetPreferredSize(new Size(1, 1));
            // Width follows the button panel, and height adds both panels plus 100; for example, a
            // 200-high table and a 60x40 button panel give a minimum of 60x340.
            AutoScrollMinSize = new Size(secondaryPanelSize.Width, innerPanelSize.Height + secondaryPanelSize.Height + 100);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
                _listeners.Dispose();
            }

            base.Dispose(disposing);
        }

        private void BindToModel(SearchPanelViewModel model)
        {
            // Hands the control's own menu to the model before the ContextMenu binding below
            // starts copying the model's value back.
            model.ContextMenu = this.ContextMenuStrip;

            // Buttons run the model's commands, and the text box, both check boxes and the list
            // selection are two-way bound; the list binding is by index, so list rows must stay in
            // the same order as model.SearchResults.
            _listeners.Add(
                btnFind.Bind(model.FindAll),
                btnClear.Bind(model.Clear),
                tbSearch.TwoWayBind(model, m => m.SearchString, (m, s) => m.SearchString = s, new TextBoxAdapter(tbSearch)),
                cbMatchWholeWord.TwoWayBind(model, m => m.MatchWholeWord, (m, b) => m.MatchWholeWord = b, new CheckBoxAdapter(cbMatchWholeWord)),
                cbMatchCase.TwoWayBind(model, m => m.MatchCase, (m, b) => m.MatchCase = b, new CheckBoxAdapter(cbMatchCase)),
                listResults.TwoWayBind(model, m => m.CurrentSearchResultIndex, (m, i) => m.CurrentSearchResultIndex = i, new ListBoxAdapter(listResults)),
                model.ListenCollection(m => m.SearchResults, args => PopulateSearchResultsList(args, model)),
                model.Listen(m => m.Status, () =>
                {
                    // Shows the not-found message only for FindStatus.NotFound; any other status
                    // clears it.
                    listResults.Message = model.Status == FindStatus.NotFound
                                              ? Properties.Resources.SearchPane_NothingFound
                                              : string.Empty;
                }),
                model.Bind(m => m.ContextMenu, this, (c, menu) => c.ContextMenuStrip = menu as ContextMenuStrip),
                model.Bind(m => m.Text, this, (c, text) => c.Text = text)
            );

            tbSearch.KeyUp += (s, e) =>
            {
                // KeyData includes modifiers, so only a plain Enter starts a search; Shift+Enter
                // does not.
                if (e.KeyData == Keys.Enter)
                {
                    // Checks CanExecute so that Enter obeys the same enabled state as the Find
                    // button.
                    if (model.FindAll.CanExecute(null))
                    {
                        model.FindAll.Execute(null);
                    }
                }
            };
        }

        private void PopulateSearchResultsList(NotifyCollectionChangedEventArgs args, SearchPanelViewModel model)
        {
            switch (args.Action)
            {
                // Rebuilds the whole list from the model's current results.
                case NotifyCollectionChangedAction.Reset:
                    listResults.Items.Clear();
                    foreach (var s in model.SearchResults)
                    {
                        listResults.Items.Add(s.Text);
                    }

                    break;
                case NotifyCollectionChangedAction.Add:
                    // Appends each new result's Text at the end of the list, ignoring
                    // NewStartingIndex, so rows line up with model indexes only while the model
                    // adds at the end.
                    foreach (var s in args.NewItems.Cast<SearchResultViewModel>())
                    {
                        listResults.Items.Add(s.Text);
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    // Removing or replacing single results is not supported; such a change throws,
                    // with the action name as the message.
                    throw new InvalidOperationException($"{args.Action}");
                case NotifyCollectionChangedAction.Move:
                // Move and any other action leave the list as it is.
                default:
                    break;
            }
        }

        // Designer-style setup: creates the controls, loads their layout and text from the
        // resource file under each control's name, nests them in panels and tables, and then
        // resumes layout.
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(SearchPaneView));
            btnFind = new ModernUIButton();
            cbMatchCase = new CheckBox();
            cbMatchWholeWord = new CheckBox();
            tbSearch = new ColorableTextBox();
            gbAdditional = new GroupBox();
            lblResults = new Label();
            btnClear = new ModernUIButton();
            tableLayoutPanel1 = new TableLayoutPanel();
            lblQuestion = new Label();
            panel1 = new Panel();
            panel2 = new Panel();
            tableLayoutPanel2 = new TableLayoutPanel();
            listResults = new CustomListBox();
            gbAdditional.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            SuspendLayout();
            //
            // btnFind
            //
            resources.ApplyResources(btnFind, "btnFind");
            btnFind.Name = "btnFind";
            btnFind.UseVisualStyleBackColor = true;
            //
            // cbMatchCase
            //
            resources.ApplyResources(cbMatchCase, "cbMatchCase");
            cbMatchCase.Name = "cbMatchCase";
            //
            // cbMatchWholeWord
            //
            resources.ApplyResources(cbMatchWholeWord, "cbMatchWholeWord");
            cbMatchWholeWord.Name = "cbMatchWholeWord";
            //
            // tbSearch
            //
            resources.ApplyResources(tbSearch, "tbSearch");
            tbSearch.Name = "tbSearch";
            tbSearch.UseCustomRenderer = false;
            //
            // gbAdditional
            //
            gbAdditional.Controls.Add(cbMatchCase);
            gbAdditional.Controls.Add(cbMatchWholeWord);
            resources.ApplyResources(gbAdditional, "gbAdditional");
            gbAdditional.Name = "gbAdditional";
            gbAdditional.TabStop = false;
            //
            // lblResults
            //
            resources.ApplyResources(lblResults, "lblResults");
            lblResults.Name = "lblResults";
            //
            // btnClear
            //
            resources.ApplyResources(btnClear, "btnClear");
            btnClear.Name = "btnClear";
            btnClear.UseVisualStyleBackColor = true;
            //
            // tableLayoutPanel1
            //
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(lblQuestion, 0, 0);
            tableLayoutPanel1.Controls.Add(tbSearch, 1, 1);
            tableLayoutPanel1.Controls.Add(gbAdditional, 0, 2);
            tableLayoutPanel1.Controls.Add(lblResults, 0, 3);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            //
            // lblQuestion
            //
            resources.ApplyResources(lblQuestion, "lblQuestion");
            lblQuestion.Name = "lblQuestion";
            //
            // panel1
            //
            panel1.Controls.Add(panel2);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            //
            // panel2
            //
            resources.ApplyResources(panel2, "panel2");
            panel2.Controls.Add(btnClear);
            panel2.Controls.Add(btnFind);
            panel2.Name = "panel2";
            //
            // tableLayoutPanel2
            //
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(listResults, 0, 0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            //
            // listResults
            //
            resources.ApplyResources(listResults, "listResults");
            listResults.FormattingEnabled = true;
            listResults.Name = "listResults";
            listResults.TabStop = false;
            //
            // SearchPaneView
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panel1);
            Controls.Add(tableLayoutPanel2);
            Controls.Add(tableLayoutPanel1);
            Name = "SearchPaneView";
            gbAdditional.ResumeLayout(false);
            gbAdditional.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            panel1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
