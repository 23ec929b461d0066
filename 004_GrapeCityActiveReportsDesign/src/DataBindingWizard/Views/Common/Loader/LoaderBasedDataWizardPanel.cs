/*
 * Panel base that can show a busy indicator inside a caller's layout and take it away again.
 * Adding builds a new ReportWizardLoader with the current LoaderText, wraps it in a one-cell
 * layout and places it at cell (0,0). Removing detaches and disposes it.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common.Loader
{
	internal class LoaderBasedDataWizardPanel : DataWizardPanel
	{
		private TableLayoutPanel _loaderLayout;

		public string LoaderText { get; set; } = string.Empty;

		public LoaderBasedDataWizardPanel(DataWizardUiFactory ui) : base(ui)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			ResumeLayout();
		}

		internal TableLayoutPanel LoaderLayout => _loaderLayout;

		internal void AddLoaderToLayout(TableLayoutPanel layout)
		{
			// Each call creates a new loader and overwrites the field, so only the latest one can
			// be removed; LoaderText is read here and not later.
			_loaderLayout = CreateLoaderLayout();
			layout.Controls.Add(_loaderLayout, 0, 0);
		}

		internal void RemoveLoaderFromLayout(TableLayoutPanel layout)
		{
			layout.Controls.Remove(_loaderLayout);

			if (_loaderLayout != null)
			{
				_loaderLayout.Dispose();
				_loaderLayout = null;
			}
		}

		private TableLayoutPanel CreateLoaderLayout()
		{
			var loader = new ReportWizardLoader(Ui, LoaderText) {Dock = DockStyle.Fill};

			var layout = DataWizardUiFactory.DefaultTableLayout(1,
				_ => DataWizardUiFactory.RowPercent(100),
				columnStyles => columnStyles.Add(DataWizardUiFactory.ColumnPercent(100)),
				(loader, 0, 0));

			layout.Dock = DockStyle.Fill;

			return layout;
		}
	}
}
