/*
 * Builds a page of three stacked rows: a header from the collection editor, a group box around the
 * general settings panel, and a group box around the collection editor's layout.
 * GeneralPageSettings supplies the two group captions and the component that creates the general
 * panel. The constructor builds the whole UI first and only then calls BindToModel on the
 * collection editor, so binding runs after that editor's header and layout exist.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class PageSettingsEditor<TModel> : BindableControl
			where TModel : ActiveModel
	{
		public PageSettingsEditor(GeneralPageSettings generalPageSettings, CollectionEditorBase2<TModel> collectionPage, DesignControlFactory ui) : base(ui)
		{
			this._generalPageSettings = generalPageSettings;
			this._collectionPage = collectionPage;
			this.InitializeComponent();
			this._collectionPage.BindToModel();
		}

		private void FocusControl()
		{
			// FocusControl runs inside InitializeComponent after CreateLayout has set the panel.
			// This check skips focusing if CreateComponent returned null.
			if (this._generalSettingsPanel != null)
			{
				this._generalSettingsPanel.Focus();
			}
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Margin = Padding.Empty;
			this.Padding = Padding.Empty;
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);

			var layout = this.CreateLayout();
			this.Controls.Add(layout);

			this.FocusControl();
			this.ResumeLayout(true);
		}

		private GroupBox CreateGeneralSectionGroupBox()
		{
			// The panel is kept in a field so that FocusControl can give it focus.
			this._generalSettingsPanel = this._generalPageSettings.GeneralComponent.CreateComponent();
			var groupBox = DesignControlFactory.Group(this._generalPageSettings.GeneralSectionGroupHeader, this._generalSettingsPanel);
			groupBox.Dock = DockStyle.Fill;
			groupBox.Margin = DesignControlFactory.DefaultMargin;
			groupBox.Font = DefaultFontFactory.ApplicationDefaultFont;
			return groupBox;
		}

		private GroupBox CreateCollectionItemsEditorGroupBox()
		{
			var groupBox = DesignControlFactory.Group(this._generalPageSettings.PageSettingsGroupHeader, this._collectionPage.CreateLayout());
			groupBox.Margin = DesignControlFactory.DefaultInternalMargin;
			groupBox.Dock = DockStyle.Fill;
			groupBox.Font = DefaultFontFactory.ApplicationDefaultFont;
			return groupBox;
		}

		/// <summary>
		/// One column at 100% width and three rows, matching the three controls that CreateLayout
		/// adds.
		/// </summary>
		private TableLayoutPanel CreateLayoutPanel() => new TableLayoutPanel()
		{
			ColumnCount = 1,
			RowCount = 3,
			Dock = DockStyle.Fill,
			Margin = Padding.Empty,
			Padding = Padding.Empty,
			ColumnStyles =
			{
				DesignControlFactory.ColumnPercent(100),
			}
		};

		private TableLayoutPanel CreateLayout()
		{
			// The collection group is created before the general one but placed below it. Row
			// order comes from the explicit cell indices, not from creation order.
			var previewGroupBox = this.CreateCollectionItemsEditorGroupBox();
			var generalSectionGroupBox = this.CreateGeneralSectionGroupBox();

			var layout = this.CreateLayoutPanel();
			layout.Controls.Add(this._collectionPage.CreateHeader(), 0, 0);
			layout.Controls.Add(generalSectionGroupBox, 0, 1);
			layout.Controls.Add(previewGroupBox, 0, 2);

			// All three rows auto-size, so each takes its content's height instead of sharing the
			// space by percentage.
			layout.RowStyles.Add(DesignControlFactory.RowAuto());
			layout.RowStyles.Add(DesignControlFactory.RowAuto());
			layout.RowStyles.Add(DesignControlFactory.RowAuto());

			return layout;
		}

		private TableLayoutPanel _generalSettingsPanel;
		private GeneralPageSettings _generalPageSettings;
		private CollectionEditorBase2<TModel> _collectionPage;
	}
}
