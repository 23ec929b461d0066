/*
 * Arranges a collection editing page in three stacked auto-height rows: the collection page's
 * header, a group holding a general settings panel, and a group holding the collection page's own
 * layout. GeneralPageSettings carries the two group captions and the factory that builds the
 * general panel. The collection page must build its layout before BindToModel is called on it, and
 * the constructor ensures this by running InitializeComponent first.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class CollectionPageEditor<T> : PanelBase
        where T : ActiveModel
    {
        private GeneralPageSettings _generalPageSettings;
        private CollectionEditor2<T> _collectionPage;
        private TableLayoutPanel _generalSettingsPanel;

        public CollectionPageEditor(GeneralPageSettings generalPageSettings, CollectionEditor2<T> collectionPage, ControlFactory control)
            : base(control)
        {
            _generalPageSettings = generalPageSettings;
            _collectionPage = collectionPage;
            InitializeComponent();
            // Called only after InitializeComponent, so the controls built by CreateLayout exist
            // when the collection page binds.
            _collectionPage.BindToModel();
        }

        private void FocusControl()
        {
            // _generalSettingsPanel is set while the layout is built, and InitializeComponent
            // calls this method only after CreateLayout.
            if (_generalSettingsPanel != null)
                _generalSettingsPanel.Focus();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Margin = Padding.Empty;
            this.Padding = Padding.Empty;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);

            var layout = CreateLayout();
            Controls.Add(layout);
            FocusControl();
            ResumeLayout(true);
        }

        private GroupBox CreateGeneralSectionGroupBox()
        {
            _generalSettingsPanel = _generalPageSettings.GeneralComponent.CreateComponent();

            var groupBox = ControlFactory.Group(_generalPageSettings.GeneralSectionGroupHeader, _generalSettingsPanel);
            groupBox.Dock = DockStyle.Fill;
            groupBox.Margin = ControlFactory.DefaultMargin;
            groupBox.Font = DefaultFontFactory.ApplicationDefaultFont;
            return groupBox;
        }

        private GroupBox CreateCollectionItemsEditorGroupBox()
        {
            // The caption here is PageSettingsGroupHeader, while the general group uses
            // GeneralSectionGroupHeader.
            var groupBox = ControlFactory.Group(_generalPageSettings.PageSettingsGroupHeader, _collectionPage.CreateLayout());
            groupBox.Margin = ControlFactory.DefaultInternalMargin;
            groupBox.Dock = DockStyle.Fill;
            groupBox.Font = DefaultFontFactory.ApplicationDefaultFont;
            return groupBox;
        }

        private TableLayoutPanel CreateLayoutPanel()
        {
            return new TableLayoutPanel
            {
                ColumnCount = 1,
                RowCount = 3,
                Dock = DockStyle.Fill,
                Margin = Padding.Empty,
                Padding = Padding.Empty,
                ColumnStyles = { ControlFactory.ColumnPercent(100) },
                RowStyles = { ControlFactory.RowAuto(), ControlFactory.RowAuto(), ControlFactory.RowAuto() },
            };
        }

        /// <summary>
        /// The items group is built before the general group, but the rows place the general group
        /// above it: the header goes in row 0, general settings in row 1 and the items in row 2.
        /// </summary>
        private TableLayoutPanel CreateLayout()
        {
            var itemsGroupBox = CreateCollectionItemsEditorGroupBox();
            var generalGroupBox = CreateGeneralSectionGroupBox();

            var layoutPanel = CreateLayoutPanel();
            layoutPanel.Controls.Add(_collectionPage.CreateHeader(), 0, 0);
            layoutPanel.Controls.Add(generalGroupBox, 0, 1);
            layoutPanel.Controls.Add(itemsGroupBox, 0, 2);
            return layoutPanel;
        }
    }

    /// <summary>
    /// A read-only bundle of captions and a panel factory, passed by value into
    /// CollectionPageEditor.
    /// </summary>
    internal struct GeneralPageSettings
    {
        public GeneralPageSettings(string generalSectionGroupHeader, string pageSettingsGroupHeader, ITableLayoutFactory generalComponent)
        {
            GeneralSectionGroupHeader = generalSectionGroupHeader;
            PageSettingsGroupHeader = pageSettingsGroupHeader;
            GeneralComponent = generalComponent;
        }

        internal string GeneralSectionGroupHeader { get; }

        internal string PageSettingsGroupHeader { get; }

        internal ITableLayoutFactory GeneralComponent { get; }
    }
}
