/*
 * Holds nine independent boolean layout flags for one sheet. Each property only reads or writes
 * its own field, with no checks or side effects. A worksheet creates one lazily on the first read
 * of its OutlineSettings property, so these defaults apply until a setter changes them.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records {
internal class SheetLayoutOptions {
	private bool showAutoBreaks;
	private bool isDialog;
	private bool applyAutoStyles;
	/// <summary>
	/// Three flags start true (this one, colSummaryRight and displayGuts) and the other six start
	/// false, so a fresh instance is not all-false.
	/// </summary>
	private bool rowSummaryBelow = true;
	private bool colSummaryRight = true;
	private bool fitToPage;
	private bool displayGuts = true;
	private bool altExprEval;
	private bool altFormEntry;

	public SheetLayoutOptions() {
	}
	public bool ShowAutoBreaks {
		get { return this.showAutoBreaks; }
		set { this.showAutoBreaks = value; }
	}
	public bool IsDialog {
		get { return this.isDialog; }
		set { this.isDialog = value; }
	}
	public bool ApplyAutoStyles {
		get { return this.applyAutoStyles; }
		set { this.applyAutoStyles = value; }
	}
	public bool RowSummaryBelow {
		get { return this.rowSummaryBelow; }
		set { this.rowSummaryBelow = value; }
	}
	public bool ColSummaryRight {
		get { return this.colSummaryRight; }
		set { this.colSummaryRight = value; }
	}
	public bool FitToPage {
		get { return this.fitToPage; }
		set { this.fitToPage = value; }
	}
	public bool DisplayGuts {
		get { return this.displayGuts; }
		set { this.displayGuts = value; }
	}
	public bool AltExprEval {
		get { return this.altExprEval; }
		set { this.altExprEval = value; }
	}
	public bool AltFormEntry {
		get { return this.altFormEntry; }
		set { this.altFormEntry = value; }
	}
}
}
