/*
 * Builds a page-break section: a label above three check boxes bound to the given
 * PageBreakAtStart, PageBreakAtEnd and KeepTogether property names, plus an optional NewPage
 * editor in a fixed-width right column.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed partial class PageBreaksEditor : DesignerActionContainer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PageBreaksEditor"/> class.
        /// </summary>
        /// <param name="serviceProvider">The service provider to access design surface services.</param>
        /// <param name="component">Associated component.</param>
        /// <param name="pageBreakBeforeProp">PageBreakAtStart property name.</param>
        /// <param name="pageBreakAfterProp">PageBreakAtEnd property name.</param>
        /// <param name="keepTogetherProp">KeepTogether property name.</param>
        /// <param name="withNewPage">Should be NewPage editor added or skipped.</param>
        public PageBreaksEditor(IServiceProvider serviceProvider, IComponent component, string pageBreakBeforeProp, string pageBreakAfterProp, string keepTogetherProp, bool withNewPage = true)
            : base(serviceProvider, false)
        {
            // Scaled to the current horizontal DPI first; InitializeComponent uses it as the
            // absolute width of the NewPage column.
            _newPageEditorWidth = DpiScaler.ScaleToCurrentDpiX(NewPageEditorDefaultWidth);
            // A null component throws before any child control is created.
            if (component == null)
            {
                throw new ArgumentNullException(nameof(component));
            }

            InitializeComponent(component, pageBreakBeforeProp, pageBreakAfterProp, keepTogetherProp, withNewPage);
        }

        /// <summary>
        /// Layout is suspended while building. With withNewPage, the check box stack fills a 100%
        /// column beside the NewPage editor; otherwise it sits directly under the label.
        /// </summary>
        private void InitializeComponent(IComponent component, string pageBreakBeforeProp, string pageBreakAfterProp, string keepTogetherProp, bool withNewPage)
        {
            using (new SuspendLayoutTransaction(this))
            {
                _editorLabel = new LabelEx(ServiceProvider) { TabStop = false, Text = CommonSmartPanel.PageBreaks };

                _pageBreakBeforeEditor = CheckBox(component, "PageBreakAtStart", pageBreakBeforeProp);
                _pageBreakAfterEditor = CheckBox(component, "PageBreakAtEnd", pageBreakAfterProp);
                _keepTogetherEditor = CheckBox(component, "KeepTogether", keepTogetherProp);

                if (withNewPage)
                {
                    _newPageEditor = Editor(component, "NewPage", CommonSmartPanel.NewPageLabel);
                    _newPageEditor.Dock = DockStyle.Top;
                    _newPageEditor.AutoSize = true;

                    var newPage = new TableLayoutPanel()
                    {
                        AutoSize = true,
                        Dock = DockStyle.Top,
                        Margin = Padding.Empty,
                        ColumnCount = 2,
                        RowCount = 1,
                    };
                    newPage.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
                    newPage.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, _newPageEditorWidth));
                    newPage.Controls.Add(_newPageEditor, 1, 0);
                    newPage.Controls.Add(
                        Stack(
                            1,
                            true,
                            _pageBreakBeforeEditor,
                            _pageBreakAfterEditor,
                            _keepTogetherEditor), 0, 0);

                    Controls.Add(Stack(_editorLabel, newPage));
                }
                else
                {
                    Controls.Add(
                        Stack(
                            _editorLabel,
                            Stack(
                                1,
                                true,
                                _pageBreakBeforeEditor,
                                _pageBreakAfterEditor,
                                _keepTogetherEditor)));
                }
            }
        }
    }
}
