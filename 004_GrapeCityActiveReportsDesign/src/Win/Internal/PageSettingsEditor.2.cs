/*
 * Builds a page-settings panel with three stacked rows: a header from the collection page, a group
 * holding the general settings component, and a group holding the collection editor layout. The
 * constructor stores both dependencies, builds the layout and gives focus to the general panel.
 * Only after that does it bind the collection page to its model, so the controls the page created
 * already exist when binding runs.
 */
using GrapeCity.ActiveReports.Viewer.Win;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class PageSettingsEditor<T> : BindingPanel where T : ActiveModel
    {
        public PageSettingsEditor(
            GeneralPageSettings generalPageSettings,
            EditorPage<T> collectionPage,
            ControlFactory create)
            : base(create)
        {
            _generalPageSettings = generalPageSettings;
            _collectionPage = collectionPage;
            InitializeComponent();
            _collectionPage.BindToModel();
        }

        private void FocusControl()
        {
            // _generalSettingsPanel is assigned while CreateLayout builds the general group, which
            // runs before this call in InitializeComponent.
            _generalSettingsPanel?.Focus();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Margin = Padding.Empty;
            Padding = Padding.Empty;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96, 96);
            var layoutPanel = CreateLayout();
            Controls.Add(layoutPanel);
            FocusControl();
            ResumeLayout(true);
        }
        /// <summary>
        /// The panel comes from the general component's factory and is kept in a field so
        /// FocusControl can reach it.
        /// </summary>
        private GroupBox CreateGeneralSectionGroupBox()
        {
            _generalSettingsPanel = _generalPageSettings.GeneralComponent.CreateComponent();
            GroupBox group = ControlFactory.Group(_generalPageSettings.GeneralSectionGroupHeader, _generalSettingsPanel);
            group.Dock = DockStyle.Fill;
            group.Margin = ControlFactory.DefaultMargin;
            group.Font = DefaultFontFactory.ApplicationDefaultFont;
            return group;
        }

        private GroupBox CreateCollectionItemsEditorGroupBox()
        {
            GroupBox group = ControlFactory.Group(_generalPageSettings.PageSettingsGroupHeader, _collectionPage.CreateLayout());
            group.Margin = ControlFactory.DefaultInternalMargin;
            group.Dock = DockStyle.Fill;
            group.Font = DefaultFontFactory.ApplicationDefaultFont;
            return group;
        }

        private TableLayoutPanel CreateLayoutPanel()
        {
            // Three rows, each sized to its content, in one full-width column.
            var layoutPanel = new TableLayoutPanel
            {
                ColumnCount = 1,
                RowCount = 3,
                Dock = DockStyle.Fill,
                Margin = Padding.Empty,
                Padding = Padding.Empty,
            };
            layoutPanel.ColumnStyles.Add(ControlFactory.ColumnPercent(100));
            layoutPanel.RowStyles.Add(ControlFactory.RowAuto());
            layoutPanel.RowStyles.Add(ControlFactory.RowAuto());
            layoutPanel.RowStyles.Add(ControlFactory.RowAuto());
            return layoutPanel;
        }

        private TableLayoutPanel CreateLayout()
        {
            // The collection group is built first but placed in the last row; the general group
            // goes in the middle row, below the collection page's header.
            var collectionGroupBox = CreateCollectionItemsEditorGroupBox();
            var generalGroupBox = CreateGeneralSectionGroupBox();
            var layoutPanel = CreateLayoutPanel();

            layoutPanel.Controls.Add(_collectionPage.CreateHeader(), 0, 0);
            layoutPanel.Controls.Add(generalGroupBox, 0, 1);
            layoutPanel.Controls.Add(collectionGroupBox, 0, 2);

            return layoutPanel;
        }
    }
}
