/*
 * Builds the MicroPDF417 option group with five editors in a two-by-three grid: compaction mode,
 * version, segment index, segment count and file ID. The constructor resolves every property name
 * once into readonly fields. CreateControls then only places the editors and never consults the
 * page-barcode flag.
 */
using System;
using System.Windows.Forms;

using R = GrapeCity.ActiveReports.Design.Resources.BarcodeSmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
	internal sealed class MicroPdf417OptionsEditor : TableLayoutContainer
	{
		/// <summary>
		/// Each name field holds either the "MicroPDF417"-prefixed flat name used for page barcodes
		/// or the bare name used under the "MicroPDF417" parent.
		/// </summary>
		private readonly string _compactionModeProperty;
		private readonly string _versionProperty;
		private readonly string _segmentIndexProperty;
		private readonly string _segmentCountProperty;
		private readonly string _fileIDProperty;
		private readonly string _parentPropertyName;

		public MicroPdf417OptionsEditor(IServiceProvider serviceProvider, object referenceList, bool isPageBarcode) : base(serviceProvider, referenceList, false, 2, 3)
		{
			// Example: with isPageBarcode true, the version editor binds "MicroPDF417Version" with
			// an empty parent. With false, it binds "Version" under "MicroPDF417".
			_compactionModeProperty = isPageBarcode ? "MicroPDF417CompactionMode" : "CompactionMode";
			_versionProperty = isPageBarcode ? "MicroPDF417Version" : "Version";
			_segmentIndexProperty = isPageBarcode ? "MicroPDF417SegmentIndex" : "SegmentIndex";
			_segmentCountProperty = isPageBarcode ? "MicroPDF417SegmentCount" : "SegmentCount";
			_fileIDProperty = isPageBarcode ? "MicroPDF417FileID" : "FileID";
			_parentPropertyName = isPageBarcode ? string.Empty : "MicroPDF417";
			InitializeComponent();
			AccessibleName = "MicroPdf417Panel";
		}

		protected override void CreateControls(object referenceList)
		{
			LabelText = R.MicroPDF417Options;

			Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.MicroPDF417OptionsCompactionMode, referenceList, _compactionModeProperty, _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.MicroPDF417OptionsVersion, referenceList, _versionProperty, _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.MicroPDF417OptionsSegmentIndex, referenceList, _segmentIndexProperty, _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			Editors[1, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.MicroPDF417OptionsSegmentCount, referenceList, _segmentCountProperty, _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
			// The fifth editor fills Editors[0, 2], and Editors[1, 2] is left empty.
			Editors[0, 2] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, R.MicroPDF417OptionsFileID, referenceList, _fileIDProperty, _parentPropertyName)
			{
				Indentions = 1,
				Dock = DockStyle.Bottom
			};
		}
	}
}
