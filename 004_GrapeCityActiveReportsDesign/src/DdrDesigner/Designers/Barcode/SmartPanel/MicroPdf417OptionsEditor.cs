/*
 * Builds the smart-panel section for MicroPDF417 options: five TypedValueEditor controls in a 2 by
 * 3 grid, each bound to one property of the target. Unlike the sibling editors, which add a prefix
 * while creating controls, this one resolves every full property name in the constructor and
 * stores it in a field. CreateControls then only reads the stored names. Labels come from the
 * BarcodeSmartPanel resources.
 */
using System;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel
{
    internal sealed partial class MicroPdf417OptionsEditor : TableLayoutContainer
    {
        public MicroPdf417OptionsEditor(IServiceProvider serviceProvider, object target, bool isPageBarcode)
            : base(serviceProvider, target, false, 2, 3)
        {
            // For a page barcode each option is a flat property named with a "MicroPDF417" prefix,
            // such as "MicroPDF417CompactionMode". Otherwise it is the bare name, read through the
            // parent set below.
            _compactionModeProperty = isPageBarcode ? "MicroPDF417CompactionMode" : "CompactionMode";
            _versionProperty = isPageBarcode ? "MicroPDF417Version" : "Version";
            _segmentIndexProperty = isPageBarcode ? "MicroPDF417SegmentIndex" : "SegmentIndex";
            _segmentCountProperty = isPageBarcode ? "MicroPDF417SegmentCount" : "SegmentCount";
            _fileIDProperty = isPageBarcode ? "MicroPDF417FileID" : "FileID";
            // An empty parent pairs with the prefixed names above, and "MicroPDF417" pairs with
            // the bare names, so each editor resolves exactly one property either way.
            _parentPropertyName = isPageBarcode ? string.Empty : "MicroPDF417";
            InitializeComponent();
            AccessibleName = "MicroPdf417Panel";
        }

        protected override void CreateControls(object target)
        {
            this.LabelText = BarcodeSmartPanel.MicroPDF417Options;
            // Each editor takes its property name from the fields set in the constructor, so the
            // choice between page and nested binding is already made here.
            this.Editors[0, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.MicroPDF417OptionsCompactionMode, target, _compactionModeProperty, _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
            this.Editors[1, 0] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.MicroPDF417OptionsVersion, target, _versionProperty, _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
            this.Editors[0, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.MicroPDF417OptionsSegmentIndex, target, _segmentIndexProperty, _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
            this.Editors[1, 1] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.MicroPDF417OptionsSegmentCount, target, _segmentCountProperty, _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
            this.Editors[0, 2] = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, BarcodeSmartPanel.MicroPDF417OptionsFileID, target, _fileIDProperty, _parentPropertyName)
            {
                Indentions = 1,
                Dock = DockStyle.Left,
            };
        }
    }
}
