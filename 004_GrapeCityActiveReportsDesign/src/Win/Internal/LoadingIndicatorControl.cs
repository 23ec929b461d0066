/*
 * Displays a text label above a marquee progress bar, stacked in a two-row table that fills the
 * control. The text is fixed at construction, and null becomes empty.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class LoadingIndicatorControl : BindableControl
	{
		public LoadingIndicatorControl(DesignControlFactory ui, string loaderText) : base(ui)
		{
			this._loaderText = loaderText ?? string.Empty;
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);

			this._progressBar = this.CreateProgressBar();
			var layout = this.CreateLayout();
			this.Controls.Add(layout);

			this.ResumeLayout();
		}

		private TableLayoutPanel CreateLayout()
		{
			var load = DesignControlFactory.Header(_loaderText);
			load.Dock = DockStyle.Bottom;
			load.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

			// Both rows take 50%. The label docks to the bottom of the top row and the bar to the
			// top of the bottom row, so the two meet at the vertical middle.
			var layout = DesignControlFactory.DefaultTableLayout(
				1,
				_ => DesignControlFactory.RowPercent(50),
				columnStyles =>
				{
					columnStyles
						.Add(
							DesignControlFactory.ColumnPercent(100));
				},
				(load, 0, 0),
				(this._progressBar, 0, 1));

			layout.Margin = Padding.Empty;
			layout.Dock = DockStyle.Fill;
			return layout;
		}

		private ProgressBar CreateProgressBar()
		{
			var progressBar = DesignControlFactory.ProgressBar();
			// Marquee style animates continuously, with no progress value to set.
			progressBar.Style = ProgressBarStyle.Marquee;
			progressBar.Dock = DockStyle.Top;

			return progressBar;
		}

		private ProgressBar _progressBar;
		private string _loaderText;
	}
}
