// The strongly-typed string resource class of the chart's Win designer (030), written from its callers: each
// property reads the resource of its own name from GrapeCity.ActiveReports.Chart.Win.Globalization.ResourceStrings,
// as StronglyTypedResourceBuilder generates it; only the names the callers read are declared.
namespace GrapeCity.ActiveReports.Chart.Win.Globalization {

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResourceStrings {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ResourceStrings() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Chart.Win.Globalization.ResourceStrings", typeof(ResourceStrings).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string AppearanceSettings {
            get {
                return ResourceManager.GetString("AppearanceSettings", resourceCulture);
            }
        }

        internal static string asm {
            get {
                return ResourceManager.GetString("asm", resourceCulture);
            }
        }

        internal static string AxisEditor_AlwaysAtBottom {
            get {
                return ResourceManager.GetString("AxisEditor_AlwaysAtBottom", resourceCulture);
            }
        }

        internal static string AxisEditor_Arrow {
            get {
                return ResourceManager.GetString("AxisEditor_Arrow", resourceCulture);
            }
        }

        internal static string AxisEditor_AxisScale {
            get {
                return ResourceManager.GetString("AxisEditor_AxisScale", resourceCulture);
            }
        }

        internal static string AxisEditor_CategoryAxis {
            get {
                return ResourceManager.GetString("AxisEditor_CategoryAxis", resourceCulture);
            }
        }

        internal static string AxisEditor_CustLabels {
            get {
                return ResourceManager.GetString("AxisEditor_CustLabels", resourceCulture);
            }
        }

        internal static string AxisEditor_DeriveMaximum {
            get {
                return ResourceManager.GetString("AxisEditor_DeriveMaximum", resourceCulture);
            }
        }

        internal static string AxisEditor_DeriveMinimum {
            get {
                return ResourceManager.GetString("AxisEditor_DeriveMinimum", resourceCulture);
            }
        }

        internal static string AxisEditor_DrawAxisInside {
            get {
                return ResourceManager.GetString("AxisEditor_DrawAxisInside", resourceCulture);
            }
        }

        internal static string AxisEditor_Format {
            get {
                return ResourceManager.GetString("AxisEditor_Format", resourceCulture);
            }
        }

        internal static string AxisEditor_GapInPixels {
            get {
                return ResourceManager.GetString("AxisEditor_GapInPixels", resourceCulture);
            }
        }

        internal static string AxisEditor_IncludeUnitsInLabel {
            get {
                return ResourceManager.GetString("AxisEditor_IncludeUnitsInLabel", resourceCulture);
            }
        }

        internal static string AxisEditor_Length {
            get {
                return ResourceManager.GetString("AxisEditor_Length", resourceCulture);
            }
        }

        internal static string AxisEditor_Location {
            get {
                return ResourceManager.GetString("AxisEditor_Location", resourceCulture);
            }
        }

        internal static string AxisEditor_LogarithmicAxis {
            get {
                return ResourceManager.GetString("AxisEditor_LogarithmicAxis", resourceCulture);
            }
        }

        internal static string AxisEditor_MajorEditorTitle {
            get {
                return ResourceManager.GetString("AxisEditor_MajorEditorTitle", resourceCulture);
            }
        }

        internal static string AxisEditor_Max {
            get {
                return ResourceManager.GetString("AxisEditor_Max", resourceCulture);
            }
        }

        internal static string AxisEditor_Min {
            get {
                return ResourceManager.GetString("AxisEditor_Min", resourceCulture);
            }
        }

        internal static string AxisEditor_NumericAxis {
            get {
                return ResourceManager.GetString("AxisEditor_NumericAxis", resourceCulture);
            }
        }

        internal static string AxisEditor_Position {
            get {
                return ResourceManager.GetString("AxisEditor_Position", resourceCulture);
            }
        }

        internal static string AxisEditor_Show {
            get {
                return ResourceManager.GetString("AxisEditor_Show", resourceCulture);
            }
        }

        internal static string AxisEditor_SmartLabels {
            get {
                return ResourceManager.GetString("AxisEditor_SmartLabels", resourceCulture);
            }
        }

        internal static string AxisEditor_StaggerLabels {
            get {
                return ResourceManager.GetString("AxisEditor_StaggerLabels", resourceCulture);
            }
        }

        internal static string AxisEditor_TabCustomAxis {
            get {
                return ResourceManager.GetString("AxisEditor_TabCustomAxis", resourceCulture);
            }
        }

        internal static string AxisEditor_TabLabels {
            get {
                return ResourceManager.GetString("AxisEditor_TabLabels", resourceCulture);
            }
        }

        internal static string AxisEditor_TabLine {
            get {
                return ResourceManager.GetString("AxisEditor_TabLine", resourceCulture);
            }
        }

        internal static string AxisEditor_TabTickmarks {
            get {
                return ResourceManager.GetString("AxisEditor_TabTickmarks", resourceCulture);
            }
        }

        internal static string AxisEditor_TickOffset {
            get {
                return ResourceManager.GetString("AxisEditor_TickOffset", resourceCulture);
            }
        }

        internal static string AxisEditor_Title_General {
            get {
                return ResourceManager.GetString("AxisEditor_Title_General", resourceCulture);
            }
        }

        internal static string AxisEditor_Title_Line {
            get {
                return ResourceManager.GetString("AxisEditor_Title_Line", resourceCulture);
            }
        }

        internal static string AxisEditor_Title_Placement {
            get {
                return ResourceManager.GetString("AxisEditor_Title_Placement", resourceCulture);
            }
        }

        internal static string AxisEditor_Title_Text {
            get {
                return ResourceManager.GetString("AxisEditor_Title_Text", resourceCulture);
            }
        }

        internal static string AxisEditor_Title_Title {
            get {
                return ResourceManager.GetString("AxisEditor_Title_Title", resourceCulture);
            }
        }

        internal static string AxisEditor_Type {
            get {
                return ResourceManager.GetString("AxisEditor_Type", resourceCulture);
            }
        }

        internal static string AxisEditor_Visible {
            get {
                return ResourceManager.GetString("AxisEditor_Visible", resourceCulture);
            }
        }

        internal static string AxisInside {
            get {
                return ResourceManager.GetString("AxisInside", resourceCulture);
            }
        }

        internal static string bib {
            get {
                return ResourceManager.GetString("bib", resourceCulture);
            }
        }

        internal static string bic {
            get {
                return ResourceManager.GetString("bic", resourceCulture);
            }
        }

        internal static string bid {
            get {
                return ResourceManager.GetString("bid", resourceCulture);
            }
        }

        internal static string bie {
            get {
                return ResourceManager.GetString("bie", resourceCulture);
            }
        }

        internal static string bif {
            get {
                return ResourceManager.GetString("bif", resourceCulture);
            }
        }

        internal static string big {
            get {
                return ResourceManager.GetString("big", resourceCulture);
            }
        }

        internal static string bih {
            get {
                return ResourceManager.GetString("bih", resourceCulture);
            }
        }

        internal static string BindingPage_DisplayBindingData_CategoryName {
            get {
                return ResourceManager.GetString("BindingPage_DisplayBindingData_CategoryName", resourceCulture);
            }
        }

        internal static string BindingPage_DisplayBindingData_XValue {
            get {
                return ResourceManager.GetString("BindingPage_DisplayBindingData_XValue", resourceCulture);
            }
        }

        internal static string BindingPage_DisplayBindingData_YValues {
            get {
                return ResourceManager.GetString("BindingPage_DisplayBindingData_YValues", resourceCulture);
            }
        }

        internal static string blg {
            get {
                return ResourceManager.GetString("blg", resourceCulture);
            }
        }

        internal static string blh {
            get {
                return ResourceManager.GetString("blh", resourceCulture);
            }
        }

        internal static string bli {
            get {
                return ResourceManager.GetString("bli", resourceCulture);
            }
        }

        internal static string blj {
            get {
                return ResourceManager.GetString("blj", resourceCulture);
            }
        }

        internal static string blk {
            get {
                return ResourceManager.GetString("blk", resourceCulture);
            }
        }

        internal static string bll {
            get {
                return ResourceManager.GetString("bll", resourceCulture);
            }
        }

        internal static string blm {
            get {
                return ResourceManager.GetString("blm", resourceCulture);
            }
        }

        internal static string bln {
            get {
                return ResourceManager.GetString("bln", resourceCulture);
            }
        }

        internal static string blo {
            get {
                return ResourceManager.GetString("blo", resourceCulture);
            }
        }

        internal static string blq {
            get {
                return ResourceManager.GetString("blq", resourceCulture);
            }
        }

        internal static string blr {
            get {
                return ResourceManager.GetString("blr", resourceCulture);
            }
        }

        internal static string bls {
            get {
                return ResourceManager.GetString("bls", resourceCulture);
            }
        }

        internal static string blt {
            get {
                return ResourceManager.GetString("blt", resourceCulture);
            }
        }

        internal static string blu {
            get {
                return ResourceManager.GetString("blu", resourceCulture);
            }
        }

        internal static string blv {
            get {
                return ResourceManager.GetString("blv", resourceCulture);
            }
        }

        internal static string blw {
            get {
                return ResourceManager.GetString("blw", resourceCulture);
            }
        }

        internal static string blx {
            get {
                return ResourceManager.GetString("blx", resourceCulture);
            }
        }

        internal static string cbVisible {
            get {
                return ResourceManager.GetString("cbVisible", resourceCulture);
            }
        }

        internal static string collectionEditorCannotAddItemCaption {
            get {
                return ResourceManager.GetString("collectionEditorCannotAddItemCaption", resourceCulture);
            }
        }

        internal static string collectionEditorCannotAddItemText {
            get {
                return ResourceManager.GetString("collectionEditorCannotAddItemText", resourceCulture);
            }
        }

        internal static string controlCollectionEditorToolAddButtonTooltip {
            get {
                return ResourceManager.GetString("controlCollectionEditorToolAddButtonTooltip", resourceCulture);
            }
        }

        internal static string controlCollectionEditorToolDeleteButtonTooltip {
            get {
                return ResourceManager.GetString("controlCollectionEditorToolDeleteButtonTooltip", resourceCulture);
            }
        }

        internal static string controlCollectionEditorToolOrderDownButtonTooltip {
            get {
                return ResourceManager.GetString("controlCollectionEditorToolOrderDownButtonTooltip", resourceCulture);
            }
        }

        internal static string controlCollectionEditorToolOrderUpButtonTooltip {
            get {
                return ResourceManager.GetString("controlCollectionEditorToolOrderUpButtonTooltip", resourceCulture);
            }
        }

        internal static string Custom {
            get {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }

        internal static string Customize_Item {
            get {
                return ResourceManager.GetString("Customize_Item", resourceCulture);
            }
        }

        internal static string DefaultTabsFontSize {
            get {
                return ResourceManager.GetString("DefaultTabsFontSize", resourceCulture);
            }
        }

        internal static string DefaultWinFormsFontName {
            get {
                return ResourceManager.GetString("DefaultWinFormsFontName", resourceCulture);
            }
        }

        internal static string DefaultWinFormsFontSize {
            get {
                return ResourceManager.GetString("DefaultWinFormsFontSize", resourceCulture);
            }
        }

        internal static string DeleteSelected {
            get {
                return ResourceManager.GetString("DeleteSelected", resourceCulture);
            }
        }

        internal static string DialogStyleEditorControlCopyStyleMessage {
            get {
                return ResourceManager.GetString("DialogStyleEditorControlCopyStyleMessage", resourceCulture);
            }
        }

        internal static string DialogStyleEditorControlEditStyles {
            get {
                return ResourceManager.GetString("DialogStyleEditorControlEditStyles", resourceCulture);
            }
        }

        internal static string DialogStyleEditorControlNewStyle {
            get {
                return ResourceManager.GetString("DialogStyleEditorControlNewStyle", resourceCulture);
            }
        }

        internal static string DialogStyleEditorControlOverwriteStyleMessage {
            get {
                return ResourceManager.GetString("DialogStyleEditorControlOverwriteStyleMessage", resourceCulture);
            }
        }

        internal static string DialogStyleEditorControlRenameStyleMessage {
            get {
                return ResourceManager.GetString("DialogStyleEditorControlRenameStyleMessage", resourceCulture);
            }
        }

        internal static string DrillDown {
            get {
                return ResourceManager.GetString("DrillDown", resourceCulture);
            }
        }

        internal static string Filter {
            get {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }

        internal static string Gridlines {
            get {
                return ResourceManager.GetString("Gridlines", resourceCulture);
            }
        }

        internal static string label5Step {
            get {
                return ResourceManager.GetString("label5Step", resourceCulture);
            }
        }

        internal static string labelMajorTicks {
            get {
                return ResourceManager.GetString("labelMajorTicks", resourceCulture);
            }
        }

        internal static string labelMinorTicks {
            get {
                return ResourceManager.GetString("labelMinorTicks", resourceCulture);
            }
        }

        internal static string LabelOptions {
            get {
                return ResourceManager.GetString("LabelOptions", resourceCulture);
            }
        }

        internal static string Labels {
            get {
                return ResourceManager.GetString("Labels", resourceCulture);
            }
        }

        internal static string ListBoxExNotDefined {
            get {
                return ResourceManager.GetString("ListBoxExNotDefined", resourceCulture);
            }
        }

        internal static string ManageStyles {
            get {
                return ResourceManager.GetString("ManageStyles", resourceCulture);
            }
        }

        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }

        internal static string Palettes {
            get {
                return ResourceManager.GetString("Palettes", resourceCulture);
            }
        }

        internal static string Rename {
            get {
                return ResourceManager.GetString("Rename", resourceCulture);
            }
        }

        internal static string Tickmarks {
            get {
                return ResourceManager.GetString("Tickmarks", resourceCulture);
            }
        }

        internal static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }

        internal static string Type_Fmt {
            get {
                return ResourceManager.GetString("Type_Fmt", resourceCulture);
            }
        }

        internal static string UseDefault {
            get {
                return ResourceManager.GetString("UseDefault", resourceCulture);
            }
        }

        internal static string viewPointProjectionCtlDx {
            get {
                return ResourceManager.GetString("viewPointProjectionCtlDx", resourceCulture);
            }
        }

        internal static string viewPointProjectionCtlDy1 {
            get {
                return ResourceManager.GetString("viewPointProjectionCtlDy1", resourceCulture);
            }
        }

        internal static string viewPointProjectionCtlHorizontalRotation {
            get {
                return ResourceManager.GetString("viewPointProjectionCtlHorizontalRotation", resourceCulture);
            }
        }

        internal static string viewPointProjectionCtlOrtho {
            get {
                return ResourceManager.GetString("viewPointProjectionCtlOrtho", resourceCulture);
            }
        }

        internal static string viewPointProjectionCtlPerspRatio {
            get {
                return ResourceManager.GetString("viewPointProjectionCtlPerspRatio", resourceCulture);
            }
        }

        internal static string viewPointProjectionCtlVerticalRotation {
            get {
                return ResourceManager.GetString("viewPointProjectionCtlVerticalRotation", resourceCulture);
            }
        }

        internal static string viewPointProjectionCtlZdepth {
            get {
                return ResourceManager.GetString("viewPointProjectionCtlZdepth", resourceCulture);
            }
        }

        internal static string Visible {
            get {
                return ResourceManager.GetString("Visible", resourceCulture);
            }
        }

        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
