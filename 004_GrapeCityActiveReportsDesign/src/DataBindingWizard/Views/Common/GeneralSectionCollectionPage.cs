/*
 * Builds a wizard page of three auto-sized rows: the collection page's header, a group box holding
 * the general settings panel, and a group box holding the collection items editor. Captions and
 * the component that makes the general panel come from a GeneralPageSettings value, and the
 * collection page supplies its own header and editor layout. The constructor stores both inputs
 * before InitializeComponent uses them, then binds the collection page to its model once its
 * layout exists.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common.GeneralSettingsPage;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common
{
	internal class GeneralSectionCollectionPage<TViewModel> : DataWizardPanel where TViewModel : ActiveModel
	{
		private GeneralPageSettings _generalPageSettings;
		CollectionItemsPage<TViewModel> _collectionPage;
		private TableLayoutPanel _generalSettingsPanel;

		public GeneralSectionCollectionPage(GeneralPageSettings generalPageSettings, CollectionItemsPage<TViewModel> collectionPage, DataWizardUiFactory ui) : base(ui)
		{
			_generalPageSettings = generalPageSettings;
			_collectionPage = collectionPage;
			InitializeComponent();
			_collectionPage.BindToModel();
		}

		private void FocusControl()
		{
			if (_generalSettingsPanel != null)
				_generalSettingsPanel.Focus();
		}

		/// <summary>
		/// Focus is requested inside the suspended layout, after CreateLayout has assigned the
		/// general settings panel; before that, FocusControl does nothing.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			Margin = Padding.Empty;
			Padding = Padding.Empty;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

			TableLayoutPanel panel = CreateLayout();
			Controls.Add(panel);

			FocusControl();

			ResumeLayout(true);
		}

		private GroupBox CreateGeneralSectionGroupBox()
		{
			_generalSettingsPanel = _generalPageSettings.GeneralComponent.CreateComponent();
			GroupBox generalSectionGroupBox = DataWizardUiFactory.Group(_generalPageSettings.GeneralSectionGroupHeader, _generalSettingsPanel);
			generalSectionGroupBox.Dock = DockStyle.Fill;
			generalSectionGroupBox.Margin = DataWizardUiFactory.DefaultMargin;
			generalSectionGroupBox.Font = DefaultFontFactory.ApplicationDefaultFont;
			return generalSectionGroupBox;
		}

		private GroupBox CreateCollectionItemsEditorGroupBox()
		{
			GroupBox collectionItemsGroupBox = DataWizardUiFactory.Group(_generalPageSettings.PageSettingsGroupHeader, _collectionPage.CreateLayout());
			collectionItemsGroupBox.Margin = DataWizardUiFactory.DefaultInternalMargin;
			collectionItemsGroupBox.Dock = DockStyle.Fill;
			collectionItemsGroupBox.Font = DefaultFontFactory.ApplicationDefaultFont;
			return collectionItemsGroupBox;
		}

		/// <summary>
		/// The three auto-size rows match the three controls that CreateLayout places at rows 0, 1
		/// and 2 of the single full-width column.
		/// </summary>
		private TableLayoutPanel CreateLayoutPanel()
		{
			return new TableLayoutPanel()
			{
				ColumnCount = 1,
				RowCount = 3,
				Dock = DockStyle.Fill,
				Margin = Padding.Empty,
				Padding = Padding.Empty,
				ColumnStyles =
				{
					DataWizardUiFactory.ColumnPercent(100),
				},
				RowStyles =
				{
					DataWizardUiFactory.RowAuto(),
					DataWizardUiFactory.RowAuto(),
					DataWizardUiFactory.RowAuto(),
				},
			};
		}

		private TableLayoutPanel CreateLayout()
		{
			// The group boxes are built editor first, but the row order comes from the cell
			// indexes below: header, general section, then editor.
			GroupBox collectionEditorGroupBox = CreateCollectionItemsEditorGroupBox();
			GroupBox generalPageGroupBox = CreateGeneralSectionGroupBox();

			TableLayoutPanel mainPanel = CreateLayoutPanel();

			mainPanel.Controls.Add(_collectionPage.CreateHeader(), 0, 0);
			mainPanel.Controls.Add(generalPageGroupBox, 0, 1);
			mainPanel.Controls.Add(collectionEditorGroupBox, 0, 2);

			return mainPanel;
		}
	}
}
