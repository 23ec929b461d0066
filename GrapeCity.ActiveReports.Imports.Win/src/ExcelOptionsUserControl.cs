using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Imports.Win
{
	/// <summary>
	/// The Excel options page of the wizard (declared nowhere in the tree; written from the form's calls): the
	/// target report type (RDL or page report), the output folder, and the converter's formula-as-text and
	/// merge-sheets switches. Each change is announced through PropertyChanged.
	/// </summary>
	[Obfuscation(Feature = "renaming", Exclude = true)]
	internal class ExcelOptionsUserControl : UserControl, INotifyPropertyChanged
	{
		public enum ReportType
		{
			Rdl,
			Page
		}

		private readonly ComboBox _type = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
		private readonly TextBox _outputFolder = new TextBox { Dock = DockStyle.Fill };
		private readonly Button _browse = new Button { Text = "...", AutoSize = true };
		private readonly CheckBox _formulaAsText = new CheckBox { Text = "Formulas as text", AutoSize = true };
		private readonly CheckBox _mergeSheets = new CheckBox { Text = "Merge sheets into one report", AutoSize = true };

		public event PropertyChangedEventHandler PropertyChanged;

		public ExcelOptionsUserControl()
		{
			var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 5 };
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			layout.Controls.Add(new Label { Text = "Report type:", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
			layout.Controls.Add(_type, 1, 0);
			layout.Controls.Add(new Label { Text = "Output folder:", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
			layout.Controls.Add(_outputFolder, 1, 1);
			layout.Controls.Add(_browse, 2, 1);
			layout.Controls.Add(_formulaAsText, 1, 2);
			layout.Controls.Add(_mergeSheets, 1, 3);
			Controls.Add(layout);
			_type.Items.AddRange(new object[] { Resources.RdlReportType, Resources.PageReportType });
			_type.SelectedIndex = 0;
			_type.SelectedIndexChanged += (s, e) => OnPropertyChanged(nameof(Type));
			_outputFolder.TextChanged += (s, e) => OnPropertyChanged(nameof(OutputFolder));
			_formulaAsText.CheckedChanged += (s, e) => OnPropertyChanged(nameof(FormulaAsText));
			_mergeSheets.CheckedChanged += (s, e) => OnPropertyChanged(nameof(MergeSheets));
			_browse.Click += (s, e) =>
			{
				using (var dialog = new FolderBrowserDialog { SelectedPath = OutputFolder })
				{
					if (dialog.ShowDialog(this) == DialogResult.OK)
						OutputFolder = dialog.SelectedPath;
				}
			};
		}

		public ReportType Type
		{
			get { return _type.SelectedIndex == 1 ? ReportType.Page : ReportType.Rdl; }
			set { _type.SelectedIndex = value == ReportType.Page ? 1 : 0; }
		}

		public string OutputFolder
		{
			get { return _outputFolder.Text; }
			set { _outputFolder.Text = value ?? string.Empty; }
		}

		public bool FormulaAsText
		{
			get { return _formulaAsText.Checked; }
			set { _formulaAsText.Checked = value; }
		}

		public bool MergeSheets
		{
			get { return _mergeSheets.Checked; }
			set { _mergeSheets.Checked = value; }
		}

		private void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
