/*
 * Section control kinds stored as a byte. None is 0 and the values follow declaration order, so
 * Table is 13 and InputFieldCheckBox is 19.
 */
namespace GrapeCity.ActiveReports.Document.Section;

public enum ControlType : byte
{
	None,
	Label,
	Textbox,
	Checkbox,
	Custom,
	Picture,
	Line,
	Shape,
	RichText,
	SubReport,
	PageBreak,
	Barcode,
	OleObject,
	Table,
	Chart,
	ReportInfo,
	CrossSectionBox,
	CrossSectionLine,
	InputFieldText,
	InputFieldCheckBox
}
