/*
 * Builds a "page breaks" panel with a caption and checkbox editors for a component's
 * PageBreakAtStart, PageBreakAtEnd and KeepTogether properties. When showNewPage is true, a
 * NewPage editor is added in a fixed-width right column beside the stacked checkboxes. All
 * controls are created once in the constructor, inside a suspended-layout scope.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed partial class PageBreaksEditor : DesignerActionContainer
    {
        /// <summary>
        /// Unscaled pixel width of the NewPage column, scaled by DpiScaler once a handle exists
        /// outside design mode.
        /// </summary>
        private const int NewPageEditorDefaultWidth = 160;

        private LabelEx? _editorLabel;
        private TypedValueEditor? _pageBreakBeforeEditor;
        private TypedValueEditor? _pageBreakAfterEditor;
        private TypedValueEditor? _newPageEditor;
        private TypedValueEditor? _keepTogetherEditor;
        private IntPtr _lastHandle = IntPtr.Zero;

        private int _newPageEditorWidth = NewPageEditorDefaultWidth;

        public PageBreaksEditor(
            IServiceProvider provider,
            IComponent component,
            string pageBreakBeforeLabel,
            string pageBreakAfterLabel,
            string keepTogetherLabel,
            bool showNewPage = true)
            : base(provider, false)
        {
            if (component == null) { throw new ArgumentNullException(nameof(component)); }
            InitializeComponent(component, pageBreakBeforeLabel, pageBreakAfterLabel, keepTogetherLabel, showNewPage);
        }

        /// <summary>
        /// The width is recomputed only when a new window handle appears; repeated calls with the
        /// same handle return early.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            if (Handle == _lastHandle)
            {
                return;
            }

            _lastHandle = Handle;

            if (!DesignMode)
            {
                _newPageEditorWidth = DpiScaler.Scale(this, NewPageEditorDefaultWidth);
            }
        }

        /// <summary>
        /// The NewPage column reads _newPageEditorWidth at the moment this runs, and _newPageEditor
        /// stays null when showNewPage is false.
        /// </summary>
        private void InitializeComponent(
            IComponent component,
            string pageBreakBeforeLabel,
            string pageBreakAfterLabel,
            string keepTogetherLabel,
            bool showNewPage)
        {
            using (new SuspendLayoutTransaction(this))
            {
                _editorLabel = new LabelEx(ServiceProvider, null)
                {
                    TabStop = false,
                    Text = Common.PageBreaks,
                };

                _pageBreakBeforeEditor = CheckBox(component, "PageBreakAtStart", pageBreakBeforeLabel);
                _pageBreakAfterEditor = CheckBox(component, "PageBreakAtEnd", pageBreakAfterLabel);
                _keepTogetherEditor = CheckBox(component, "KeepTogether", keepTogetherLabel);

                if (showNewPage)
                {
                    _newPageEditor = Editor(component, "NewPage", Common.NewPageLabel);
                    _newPageEditor.Dock = DockStyle.Top;
                    _newPageEditor.AutoSize = true;

                    var container = new TableLayoutPanel
                    {
                        AutoSize = true,
                        Dock = DockStyle.Top,
                        Margin = Padding.Empty,
                        ColumnCount = 2,
                        RowCount = 1,
                    };

                    container.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
                    container.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, _newPageEditorWidth));
                    container.Controls.Add(_newPageEditor, 1, 0);
                    container.Controls.Add(Stack(1, caption: true, _pageBreakBeforeEditor, _pageBreakAfterEditor, _keepTogetherEditor), 0, 0);

                    Controls.Add(Stack(_editorLabel, container));
                }
                else
                {
                    Controls.Add(Stack(_editorLabel, Stack(1, caption: true, _pageBreakBeforeEditor, _pageBreakAfterEditor, _keepTogetherEditor)));
                }
            }
        }
    }
}
