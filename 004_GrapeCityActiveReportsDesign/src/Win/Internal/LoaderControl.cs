/*
 * Shows a loading indicator inside a caller's TableLayoutPanel. AddLoaderToLayout builds a
 * one-cell layout holding a LoadingIndicatorControl and places it at cell (0,0);
 * RemoveLoaderFromLayout takes it out and disposes it. LoaderText is read only when the layout is
 * built, so set it before adding.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class LoaderControl : BindableControl
	{
		private TableLayoutPanel _loaderLayout;

		public string LoaderText { get; set; } = string.Empty;

		public LoaderControl(DesignControlFactory ui) : base(ui)
		{
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			this.ResumeLayout();
		}

		internal TableLayoutPanel LoaderLayout => _loaderLayout;

		internal void AddLoaderToLayout(TableLayoutPanel layout)
		{
			_loaderLayout = this.CreateLoaderLayout();
			layout.Controls.Add(this._loaderLayout, 0, 0);
		}

		internal void RemoveLoaderFromLayout(TableLayoutPanel layout)
		{
			layout.Controls.Remove(this._loaderLayout);
			// Disposing the panel and clearing the field means a repeated remove does not dispose
			// the panel twice.
			if (_loaderLayout != null)
			{
				_loaderLayout.Dispose();
				_loaderLayout = null;
			}
		}

		private TableLayoutPanel CreateLoaderLayout()
		{
			var previewProgressBar = new LoadingIndicatorControl(Ui, LoaderText)
			{
				Dock = DockStyle.Fill
			};

			var layout = DesignControlFactory.DefaultTableLayout(
				1,
				_ => DesignControlFactory.RowPercent(100),
				columnStyles =>
				{
					columnStyles
						.Add(
							DesignControlFactory.ColumnPercent(100));
				},
				(previewProgressBar, 0, 0));

			layout.Dock = DockStyle.Fill;
			return layout;
		}
	}
}
