/*
 * Busy indicator made of a caption over a marquee progress bar, in two rows of equal percentage
 * height. The label docks to the bottom of its row and the bar to the top of its row, so the pair
 * meets at the vertical center. A null caption becomes empty.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common.Loader
{
	internal class ReportWizardLoader : DataWizardPanel
	{
		private ProgressBar _progressBar;
		private string _loaderText;

		public ReportWizardLoader(DataWizardUiFactory ui, string loaderText) : base(ui)
		{
			_loaderText = loaderText ?? string.Empty;
			InitializeComponent();
		}

		/// <summary>
		/// The bar is created first because CreateLayout places it in the layout.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96F, 96F);

			_progressBar = CreateProgressBar();

			TableLayoutPanel panel = CreateLayout();
			Controls.Add(panel);
			ResumeLayout();
		}

		private TableLayoutPanel CreateLayout()
		{
			var loaderLabel = DataWizardUiFactory.Header(_loaderText);
			loaderLabel.Dock = DockStyle.Bottom;
			loaderLabel.TextAlign = ContentAlignment.MiddleCenter;

			var layout = DataWizardUiFactory.DefaultTableLayout(1, _ => DataWizardUiFactory.RowPercent(50),
				columnStyles => columnStyles.Add(DataWizardUiFactory.ColumnPercent(100)),
				(loaderLabel, 0, 0), (_progressBar, 0, 1));

			layout.Margin = Padding.Empty;
			layout.Dock = DockStyle.Fill;
			return layout;
		}

		private ProgressBar CreateProgressBar()
		{
			var progressBar = DataWizardUiFactory.ProgressBar();
			progressBar.Style = ProgressBarStyle.Marquee;
			progressBar.Dock = DockStyle.Top;

			return progressBar;
		}
	}
}
