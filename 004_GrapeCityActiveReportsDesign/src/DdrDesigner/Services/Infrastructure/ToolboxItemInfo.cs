/*
 * Describes one toolbox entry for the report designer: a struct that pairs an item type with its
 * display name, icon, GUID and RuntimeTypeHandle. The constructors take either a Type or a
 * ToolboxItemConfig whose type name is resolved by reflection. Each one fills the name through
 * DesignerUtilities, picks an icon and sets the GUID last. Icons come from a static table of
 * IconSet entries keyed by type and are chosen by the form's DPI scale through GetBestSize, with a
 * cached generic toolbox image for null or unlisted types. A static name-to-type table lets
 * GetBitmapFromTypeName reach the same icon table from a type name string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Design.Configuration;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
    /// <summary>
    /// Represents an item contained in the toolbox, indicating the type, name, icon, GUID, RuntimeTypeHandle, etc.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public struct ToolboxItemInfo
    {
        /// <summary>
        /// Display name produced by DesignerUtilities.GetDisplayNameForType from the item type; the
        /// config constructor also uses it as the key for a CommonResources bitmap lookup, so
        /// changing how it is derived changes which resource is found.
        /// </summary>
        private readonly string name;

        // Icon (image) corresponding to this type
        private readonly Bitmap bitmap;

        // Type
        private readonly Type type;

        // Type Guid
        private readonly Guid guid;

        // Specified type RuntimeTypeHandle
        private readonly RuntimeTypeHandle typeHandle;

        /// <summary>
        /// Lazily filled cache behind StandardToolBoxImage, shared by every instance and static
        /// call; it stays null until the first request for a fallback icon.
        /// </summary>
        private static Bitmap _standardToolBoxImage;

        /// <summary>
        /// Resolves full type name strings to the Type objects referenced here, so
        /// GetBitmapFromTypeName can look up icons without reflection. Only names listed here
        /// resolve, and any other name falls through to the generic image, so a new toolbox item
        /// that needs name lookup must be added both here and in _toolBoxIcons.
        /// </summary>
        private static readonly Dictionary<string, Type> _typeMap = new()
        {
            ["GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart"] = typeof(Core.ReportItems.Chart.Definition.Chart),
            ["GrapeCity.ActiveReports.PageReportModel.Chart"] = typeof(PageReportModel.Chart),
            ["GrapeCity.ActiveReports.PageReportModel.CheckBox"] = typeof(PageReportModel.CheckBox),
            ["GrapeCity.ActiveReports.PageReportModel.Image"] = typeof(PageReportModel.Image),
            ["GrapeCity.ActiveReports.PageReportModel.Line"] = typeof(PageReportModel.Line),
            ["GrapeCity.ActiveReports.PageReportModel.List"] = typeof(PageReportModel.List),
            ["GrapeCity.ActiveReports.PageReportModel.Map"] = typeof(PageReportModel.Map),
            ["GrapeCity.ActiveReports.PageReportModel.Matrix"] = typeof(PageReportModel.Matrix),
            ["GrapeCity.ActiveReports.PageReportModel.OverflowPlaceHolder"] = typeof(PageReportModel.OverflowPlaceHolder),
            ["GrapeCity.ActiveReports.PageReportModel.Container"] = typeof(PageReportModel.Container),
            ["GrapeCity.ActiveReports.PageReportModel.Shape"] = typeof(PageReportModel.Shape),
            ["GrapeCity.ActiveReports.PageReportModel.Subreport"] = typeof(PageReportModel.Subreport),
            ["GrapeCity.ActiveReports.PageReportModel.Table"] = typeof(PageReportModel.Table),
            ["GrapeCity.ActiveReports.PageReportModel.TableOfContents"] = typeof(PageReportModel.TableOfContents),
            ["GrapeCity.ActiveReports.PageReportModel.Tablix"] = typeof(PageReportModel.Tablix),
            ["GrapeCity.ActiveReports.PageReportModel.TextBox"] = typeof(PageReportModel.TextBox),

            ["GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText.FormattedTextDesigner"] = typeof(Designers.FormattedText.FormattedTextDesigner),
            ["GrapeCity.ActiveReports.Dashboard.Design.SparklineChartDesigner"] = typeof(Dashboard.Design.SparklineChartDesigner),
            ["GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner"] = typeof(Designers.BandedList.BandedListDesigner),
            ["GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.BarcodeDesigner"] = typeof(Designers.Barcode.BarcodeDesigner),
            ["GrapeCity.ActiveReports.Dashboard.Design.BulletChartDesigner"] = typeof(Dashboard.Design.BulletChartDesigner),
            ["GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField.TextInputDesigner"] = typeof(Designers.InputField.TextInputDesigner),
            ["GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner"] = typeof(Designers.ContentPlaceHolderDesigner),

            ["GrapeCity.ActiveReports.SectionReportModel.Barcode"] = typeof(SectionReportModel.Barcode),
            ["GrapeCity.ActiveReports.SectionReportModel.ChartControl"] = typeof(SectionReportModel.ChartControl),
            ["GrapeCity.ActiveReports.SectionReportModel.CheckBox"] = typeof(SectionReportModel.CheckBox),
            ["GrapeCity.ActiveReports.SectionReportModel.CrossSectionBox"] = typeof(SectionReportModel.CrossSectionBox),
            ["GrapeCity.ActiveReports.SectionReportModel.CrossSectionLine"] = typeof(SectionReportModel.CrossSectionLine),
            ["GrapeCity.ActiveReports.SectionReportModel.InputFieldCheckBox"] = typeof(SectionReportModel.InputFieldCheckBox),
            ["GrapeCity.ActiveReports.SectionReportModel.InputFieldText"] = typeof(SectionReportModel.InputFieldText),
            ["GrapeCity.ActiveReports.SectionReportModel.Line"] = typeof(SectionReportModel.Line),
            ["GrapeCity.ActiveReports.SectionReportModel.OleObject"] = typeof(SectionReportModel.OleObject),
            ["GrapeCity.ActiveReports.SectionReportModel.PageBreak"] = typeof(SectionReportModel.PageBreak),
            ["GrapeCity.ActiveReports.SectionReportModel.Label"] = typeof(SectionReportModel.Label),
            ["GrapeCity.ActiveReports.SectionReportModel.Picture"] = typeof(SectionReportModel.Picture),
            ["GrapeCity.ActiveReports.SectionReportModel.ReportInfo"] = typeof(SectionReportModel.ReportInfo),
            ["GrapeCity.ActiveReports.SectionReportModel.RichTextBox"] = typeof(SectionReportModel.RichTextBox),
            ["GrapeCity.ActiveReports.SectionReportModel.Shape"] = typeof(SectionReportModel.Shape),
            ["GrapeCity.ActiveReports.SectionReportModel.SubReport"] = typeof(SectionReportModel.SubReport),
            ["GrapeCity.ActiveReports.SectionReportModel.TextBox"] = typeof(SectionReportModel.TextBox),
        };

        /// <summary>
        /// Icon sets keyed by exact Type, so lookup uses dictionary key equality and a subclass of
        /// a listed type does not inherit its icons. Some entries, such as the page report Chart
        /// and Matrix, give no 48px image; GetBitmapFromType then steps down to the next smaller
        /// size that is present.
        /// </summary>
        private static readonly Dictionary<Type, IconSet> _toolBoxIcons = new()
        {
            [typeof(Core.ReportItems.Chart.Definition.Chart)] = new IconSet(ToolboxResources.ReportItems_Chart_Definition_Chart_16px,
                ToolboxResources.ReportItems_Chart_Definition_Chart_24px, ToolboxResources.ReportItems_Chart_Definition_Chart_32px, ToolboxResources.ReportItems_Chart_Definition_Chart_48px),
            [typeof(PageReportModel.DV.Chart)] = new IconSet(ToolboxResources.ReportItems_Chart_Definition_Chart_16px,
                ToolboxResources.ReportItems_Chart_Definition_Chart_24px, ToolboxResources.ReportItems_Chart_Definition_Chart_32px, ToolboxResources.ReportItems_Chart_Definition_Chart_48px),
            [typeof(PageReportModel.Chart)] = new IconSet(ToolboxResources.PageReportModel_Chart_16px,
                ToolboxResources.PageReportModel_Chart_24px, ToolboxResources.PageReportModel_Chart_32px),
            [typeof(PageReportModel.CheckBox)] = new IconSet(ToolboxResources.PageReportModel_CheckBox_16px,
                ToolboxResources.PageReportModel_CheckBox_24px, ToolboxResources.PageReportModel_CheckBox_32px,
                ToolboxResources.PageReportModel_CheckBox_48px),
            [typeof(PageReportModel.Image)] = new IconSet(ToolboxResources.PageReportModel_Image_16px,
                ToolboxResources.PageReportModel_Image_24px, ToolboxResources.PageReportModel_Image_32px,
                ToolboxResources.PageReportModel_Image_48px),
            [typeof(PageReportModel.Line)] = new IconSet(ToolboxResources.PageReportModel_Line_16px,
                ToolboxResources.PageReportModel_Line_24px, ToolboxResources.PageReportModel_Line_32px,
                ToolboxResources.PageReportModel_Line_48px),
            [typeof(PageReportModel.List)] = new IconSet(ToolboxResources.PageReportModel_List_16px,
                ToolboxResources.PageReportModel_List_24px, ToolboxResources.PageReportModel_List_32px,
                ToolboxResources.PageReportModel_List_48px),
            [typeof(PageReportModel.Map)] = new IconSet(ToolboxResources.PageReportModel_Map_16px,
                ToolboxResources.PageReportModel_Map_24px, ToolboxResources.PageReportModel_Map_32px,
                ToolboxResources.PageReportModel_Map_48px),
            [typeof(PageReportModel.Matrix)] = new IconSet(ToolboxResources.PageReportModel_Matrix_16px,
                ToolboxResources.PageReportModel_Matrix_24px, ToolboxResources.PageReportModel_Matrix_32px),
            [typeof(PageReportModel.OverflowPlaceHolder)] = new IconSet(ToolboxResources.PageReportModel_OverflowPlaceHolder_16px,
                ToolboxResources.PageReportModel_OverflowPlaceHolder_24px, ToolboxResources.PageReportModel_OverflowPlaceHolder_32px,
                ToolboxResources.PageReportModel_OverflowPlaceHolder_48px),
            [typeof(PageReportModel.Container)] = new IconSet(ToolboxResources.PageReportModel_Container_16px,
                ToolboxResources.PageReportModel_Container_24px, ToolboxResources.PageReportModel_Container_32px,
                ToolboxResources.PageReportModel_Container_48px),
            [typeof(PageReportModel.Shape)] = new IconSet(ToolboxResources.PageReportModel_Shape_16px,
                ToolboxResources.PageReportModel_Shape_24px, ToolboxResources.PageReportModel_Shape_32px,
                ToolboxResources.PageReportModel_Shape_48px),
            [typeof(PageReportModel.Subreport)] = new IconSet(ToolboxResources.PageReportModel_Subreport_16px,
                ToolboxResources.PageReportModel_Subreport_24px, ToolboxResources.PageReportModel_Subreport_32px,
                ToolboxResources.PageReportModel_Subreport_48px),
            [typeof(PageReportModel.Table)] = new IconSet(ToolboxResources.PageReportModel_Table_16px,
                ToolboxResources.PageReportModel_Table_24px, ToolboxResources.PageReportModel_Table_32px,
                ToolboxResources.PageReportModel_Table_48px),
            [typeof(PageReportModel.TableOfContents)] = new IconSet(ToolboxResources.PageReportModel_TableOfContents_16px,
                ToolboxResources.PageReportModel_TableOfContents_24px, ToolboxResources.PageReportModel_TableOfContents_32px,
                ToolboxResources.PageReportModel_TableOfContents_48px),
            [typeof(PageReportModel.Tablix)] = new IconSet(ToolboxResources.PageReportModel_Tablix_16px,
                ToolboxResources.PageReportModel_Tablix_24px, ToolboxResources.PageReportModel_Tablix_32px,
                ToolboxResources.PageReportModel_Tablix_48px),
            [typeof(PageReportModel.TextBox)] = new IconSet(ToolboxResources.PageReportModel_TextBox_16px,
                ToolboxResources.PageReportModel_TextBox_24px, ToolboxResources.PageReportModel_TextBox_32px,
                ToolboxResources.PageReportModel_TextBox_48px),
            [typeof(Designers.FormattedText.FormattedTextDesigner)] = new IconSet(ToolboxResources.DdrDesigner_Designers_FormattedText_FormattedTextDesigner_16px,
                ToolboxResources.DdrDesigner_Designers_FormattedText_FormattedTextDesigner_24px, ToolboxResources.DdrDesigner_Designers_FormattedText_FormattedTextDesigner_32px, ToolboxResources.DdrDesigner_Designers_FormattedText_FormattedTextDesigner_48px),
            [typeof(Designers.ContentPlaceHolderDesigner)] = new IconSet(ToolboxResources.DdrDesigner_Designers_ContentPlaceHolderDesigner_16px,
                ToolboxResources.DdrDesigner_Designers_ContentPlaceHolderDesigner_24px, ToolboxResources.DdrDesigner_Designers_ContentPlaceHolderDesigner_32px, ToolboxResources.DdrDesigner_Designers_ContentPlaceHolderDesigner_48px),
            [typeof(Designers.BandedList.BandedListDesigner)] = new IconSet(ToolboxResources.DdrDesigner_Designers_BandedList_BandedListDesigner_16px,
                ToolboxResources.DdrDesigner_Designers_BandedList_BandedListDesigner_24px, ToolboxResources.DdrDesigner_Designers_BandedList_BandedListDesigner_32px, ToolboxResources.DdrDesigner_Designers_BandedList_BandedListDesigner_48px),
            [typeof(Designers.Barcode.BarcodeDesigner)] = new IconSet(ToolboxResources.DdrDesigner_Designers_Barcode_BarcodeDesigner_16px,
                ToolboxResources.DdrDesigner_Designers_Barcode_BarcodeDesigner_24px, ToolboxResources.DdrDesigner_Designers_Barcode_BarcodeDesigner_32px),
            [typeof(Designers.InputField.TextInputDesigner)] = new IconSet(ToolboxResources.DdrDesigner_Designers_InputField_TextInputDesigner_16px,
                ToolboxResources.DdrDesigner_Designers_InputField_TextInputDesigner_24px, ToolboxResources.DdrDesigner_Designers_InputField_TextInputDesigner_32px, ToolboxResources.DdrDesigner_Designers_InputField_TextInputDesigner_48px),
            [typeof(Dashboard.Design.BulletChartDesigner)] = new IconSet(ToolboxResources.Dashboard_Design_BulletChartDesigner_16px,
                ToolboxResources.Dashboard_Design_BulletChartDesigner_24px, ToolboxResources.Dashboard_Design_BulletChartDesigner_32px),
            [typeof(Dashboard.Design.SparklineChartDesigner)] = new IconSet(ToolboxResources.Dashboard_Design_SparklineChartDesigner_16px,
                ToolboxResources.Dashboard_Design_SparklineChartDesigner_24px, ToolboxResources.Dashboard_Design_SparklineChartDesigner_32px, ToolboxResources.Dashboard_Design_SparklineChartDesigner_48px),

            [typeof(SectionReportModel.Barcode)] = new IconSet(ToolboxResources.IconItemBarcode_16px,
                ToolboxResources.IconItemBarcode_24px, ToolboxResources.IconItemBarcode_32px, ToolboxResources.IconItemBarcode_32px),
            [typeof(SectionReportModel.ChartControl)] = new IconSet(ToolboxResources.IconItemChart_16px,
                ToolboxResources.IconItemChart_24px, ToolboxResources.IconItemChart_32px, ToolboxResources.IconItemChart_48px),
            [typeof(SectionReportModel.CheckBox)] = new IconSet(ToolboxResources.IconItemCheckBox_16px,
                ToolboxResources.IconItemCheckBox_24px, ToolboxResources.IconItemCheckBox_32px, ToolboxResources.IconItemCheckBox_48px),
            [typeof(SectionReportModel.CrossSectionBox)] = new IconSet(ToolboxResources.IconItemCrossSectionBox_16px,
                ToolboxResources.IconItemCrossSectionBox_24px, ToolboxResources.IconItemCrossSectionBox_32px, ToolboxResources.IconItemCrossSectionBox_48px),
            [typeof(SectionReportModel.CrossSectionLine)] = new IconSet(ToolboxResources.IconItemCrossSectionLine_16px,
                ToolboxResources.IconItemCrossSectionLine_24px, ToolboxResources.IconItemCrossSectionLine_32px, ToolboxResources.IconItemCrossSectionLine_48px),
            [typeof(SectionReportModel.InputFieldCheckBox)] = new IconSet(ToolboxResources.IconItemInputFieldCheckBox_16px,
                ToolboxResources.IconItemInputFieldCheckBox_24px, ToolboxResources.IconItemInputFieldCheckBox_32px, ToolboxResources.IconItemInputFieldCheckBox_48px),
            [typeof(SectionReportModel.InputFieldText)] = new IconSet(ToolboxResources.IconItemInputFieldTextBox_16px,
                ToolboxResources.IconItemInputFieldTextBox_24px, ToolboxResources.IconItemInputFieldTextBox_32px, ToolboxResources.IconItemInputFieldTextBox_48px),
            [typeof(SectionReportModel.Label)] = new IconSet(ToolboxResources.IconItemLabel_16px,
                ToolboxResources.IconItemLabel_24px, ToolboxResources.IconItemLabel_32px, ToolboxResources.IconItemLabel_48px),
            [typeof(SectionReportModel.Line)] = new IconSet(ToolboxResources.IconItemLine_16px,
                ToolboxResources.IconItemLine_24px, ToolboxResources.IconItemLine_32px, ToolboxResources.IconItemLine_48px),
            [typeof(SectionReportModel.OleObject)] = new IconSet(ToolboxResources.IconItemOleObject_16px,
                ToolboxResources.IconItemOleObject_24px, ToolboxResources.IconItemOleObject_32px),
            [typeof(SectionReportModel.PageBreak)] = new IconSet(ToolboxResources.IconItemPageBreak_16px,
                ToolboxResources.IconItemPageBreak_24px, ToolboxResources.IconItemPageBreak_32px, ToolboxResources.IconItemPageBreak_48px),
            [typeof(SectionReportModel.Picture)] = new IconSet(ToolboxResources.IconItemImage_16px,
                ToolboxResources.IconItemImage_24px, ToolboxResources.IconItemImage_32px, ToolboxResources.IconItemImage_48px),
            [typeof(SectionReportModel.ReportInfo)] = new IconSet(ToolboxResources.IconItemReportInfo_16px,
                ToolboxResources.IconItemReportInfo_24px, ToolboxResources.IconItemReportInfo_32px, ToolboxResources.IconItemReportInfo_48px),
            [typeof(SectionReportModel.RichTextBox)] = new IconSet(ToolboxResources.IconItemRichText_16px,
                ToolboxResources.IconItemRichText_24px, ToolboxResources.IconItemRichText_32px, ToolboxResources.IconItemRichText_48px),
            [typeof(SectionReportModel.Shape)] = new IconSet(ToolboxResources.IconItemShape_16px,
                ToolboxResources.IconItemShape_24px, ToolboxResources.IconItemShape_32px, ToolboxResources.IconItemShape_48px),
            [typeof(SectionReportModel.SubReport)] = new IconSet(ToolboxResources.IconItemSubReport_16px,
                ToolboxResources.IconItemSubReport_24px, ToolboxResources.IconItemSubReport_32px, ToolboxResources.IconItemSubReport_48px),
            [typeof(SectionReportModel.TextBox)] = new IconSet(ToolboxResources.IconItemTextBox_16px,
                ToolboxResources.IconItemTextBox_24px, ToolboxResources.IconItemTextBox_32px, ToolboxResources.IconItemTextBox_48px),
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolboxItemInfo"/> class with the specified type.
        /// </summary>
        /// <param name="itemType">Type of the added toolbox item.</param>
        public ToolboxItemInfo(Type itemType)
        {
            // Null is rejected up front because every later step dereferences the type, starting
            // with TypeHandle.
            if (itemType == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            // The bitmap and guid set here are placeholders; both are replaced below by
            // GetBitmapFromType and GetGuidForType.
            type = itemType;
            bitmap = null;
            guid = Guid.NewGuid();
            // The name is computed before the bitmap and the GUID, but this constructor does not
            // use it for the icon lookup, unlike the config constructor.
            name = DesignerUtilities.GetDisplayNameForType(type);
            typeHandle = type.TypeHandle;
            // Icon choice depends on the current DPI scale at construction time, so an item built
            // before a DPI change keeps the size picked then.
            bitmap = GetBitmapFromType(type);
            guid = GetGuidForType(type);
        }

        /// <summary>
        /// Same as the public constructor, except a caller-supplied bitmap wins; passing null falls
        /// back to the type's icon from _toolBoxIcons or the generic image.
        /// </summary>
        internal ToolboxItemInfo(Type itemType, Bitmap bitmap)
        {
            if (itemType == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            type = itemType;
            // The null-coalescing call means GetBitmapFromType runs only when no bitmap was passed
            // in.
            this.bitmap = bitmap ?? GetBitmapFromType(type);
            guid = Guid.NewGuid();
            name = DesignerUtilities.GetDisplayNameForType(type);
            typeHandle = type.TypeHandle;
            // The GUID is taken last, replacing the random value assigned above; it is stable only
            // when the type carries a GuidAttribute.
            guid = GetGuidForType(type);
        }

        /// <summary>
        /// Builds an item from configuration, where the type may not resolve. The icon is chosen by
        /// a chain of fallbacks: the explicit bitmap, then an embedded resource from the type's
        /// assembly, then a CommonResources entry named by the display name, and finally
        /// GetBitmapFromType.
        /// </summary>
        internal ToolboxItemInfo(ToolboxItemConfig toolboxItemConfig, Bitmap bitmap = null)
        {
            if (toolboxItemConfig == null)
            {
                throw new ArgumentNullException(nameof(toolboxItemConfig));
            }

            // Type.GetType returns null rather than throwing when the name cannot be resolved, so
            // type can be null from here on; a name outside the calling assembly and the core
            // library needs to be assembly-qualified to resolve.
            type = Type.GetType(toolboxItemConfig.ReportItemDesignerType);
            name = DesignerUtilities.GetDisplayNameForType(type);
            guid = Guid.NewGuid();
            // An unresolved type leaves a default RuntimeTypeHandle instead of throwing, so
            // callers that read TypeHandle must handle a default value.
            typeHandle = type?.TypeHandle ?? default;

            if (bitmap != null)
            {
                this.bitmap = bitmap;
            }
            else
            {
                try
                {
                    // An empty or missing BitmapResource skips the embedded-resource step
                    // entirely.
                    if (!string.IsNullOrEmpty(toolboxItemConfig.BitmapResource))
                    {
                        // When type is null this member access throws, and the catch below turns
                        // that into a null bitmap so later fallbacks still run.
                        using var stream = type.Assembly.GetManifestResourceStream(toolboxItemConfig.BitmapResource);
                        // GetManifestResourceStream returns null for an unknown resource name, and
                        // the null propagates here instead of raising an exception.
                        using var loaded = stream != null ? new Bitmap(stream) : null;
                        // A GDI+ bitmap built from a stream needs that stream to stay open, so the
                        // image is copied into a new Bitmap before both the stream and the first
                        // bitmap are disposed at scope end.
                        this.bitmap = loaded != null ? new Bitmap(loaded) : null;
                    }
                    else
                    {
                        this.bitmap = null;
                    }
                }
                catch
                {
                    // Any failure while loading, such as a malformed image or an unresolved type,
                    // leaves the bitmap null so the next fallbacks are tried.
                    this.bitmap = null;
                }
            }

            // get new bitmaps
            if (this.bitmap == null)
            {
                try
                {
                    // ResourceManager.GetObject returns null when no entry matches the name, and
                    // the as cast yields null for a non-bitmap entry; either case leaves the chain
                    // to GetBitmapFromType.
                    this.bitmap = CommonResources.ResourceManager.GetObject(name) as Bitmap;
                }
                catch (Exception)
                {
                    // emit no exceptions for ToolboxItemCollection
                }
            }

            if (this.bitmap == null)
            {
                // With a null type this returns the generic toolbox image, so the bitmap is never
                // left null unless that image itself is null.
                this.bitmap = GetBitmapFromType(type);
            }

            // With a null type GetGuidForType returns a fresh random GUID, so unresolved config
            // items get a different GUID each time one is built.
            guid = GetGuidForType(type);
        }

        /// <summary>
        /// Gets the name to be displayed in the toolbox GUI
        /// </summary>
        public string DisplayName => name;

        /// <summary>
        /// Internal so only designer code can read the icon; it may be the shared cached generic
        /// image, so callers should not dispose it.
        /// </summary>
        internal Bitmap Bitmap => bitmap;

        /// <summary>
        /// Gets the types handled by the toolbox item.
        /// </summary>
        public Type Type => type;

        /// <summary>
        /// Gets the GUID of the item.
        /// </summary>
        public Guid Guid => guid;

        /// <summary>
        /// Gets the RuntimeTypeHandle structure representing the type of toolbox item being handled.
        /// </summary>
        public RuntimeTypeHandle TypeHandle => typeHandle;

        /// <summary>
        /// Builds the generic toolbox image from ToolboxBitmapAttribute on typeof(object) once and
        /// reuses it; the as cast yields null if the returned image is not a Bitmap.
        /// </summary>
        private static Bitmap StandardToolBoxImage
        {
            get
            {
                return _standardToolBoxImage ?? (_standardToolBoxImage = new ToolboxBitmapAttribute(typeof(object)).
                    GetImage(typeof(object)) as Bitmap);
            }
        }

        /// <summary>
        /// An unknown name leaves type null after TryGetValue, which GetBitmapFromType answers with
        /// the generic image; a null name makes TryGetValue throw ArgumentNullException.
        /// </summary>
        internal static Bitmap GetBitmapFromTypeName(string typeName)
        {
            _typeMap.TryGetValue(typeName, out var type);
            return GetBitmapFromType(type);
        }

        /// <summary>
        /// The ignoreVSHosted parameter is not read here, so its value does not change the result.
        /// </summary>
        internal static Bitmap GetBitmapFromType(Type type, bool ignoreVSHosted = false)
        {
            if (type == null)
            {
                return StandardToolBoxImage;
            }

            // Converts the form DPI to a scale against the 96 DPI baseline; for example 144 DPI
            // gives 1.5 and 192 DPI gives 2.
            var scale = (float)DpiScaling.DpiForm / 96f;
            // The size is computed before the table lookup, so it is worked out even for unlisted
            // types.
            var size = GetBestSize(scale);
            // Types that are not listed exactly in _toolBoxIcons get the generic image, whatever
            // the scale.
            if (!_toolBoxIcons.TryGetValue(type, out var iconSet))
            {
                return StandardToolBoxImage;
            }

            // Chooses the requested size and steps down through smaller sizes when one is missing.
            // For example, at 240 DPI the scale is 2.5, GetBestSize gives 48, and Matrix has no
            // 48px image, so its 32px icon is returned. The 16px case needs no fallback because
            // IconSet always receives a 16px argument.
            return size switch
            {
                >= 48 => iconSet.Size48 ?? iconSet.Size32 ?? iconSet.Size24 ?? iconSet.Size16,
                >= 32 => iconSet.Size32 ?? iconSet.Size24 ?? iconSet.Size16,
                >= 24 => iconSet.Size24 ?? iconSet.Size16,
                _ => iconSet.Size16
            };
        }

        /// <summary>
        /// Returns the GuidAttribute value when the type has one, so the GUID is stable across
        /// runs; otherwise, and for a null type, it returns a new random GUID on each call.
        /// </summary>
        private static Guid GetGuidForType(Type type)
        {
            var newGuid = Guid.NewGuid();

            if (type == null)
            {
                return newGuid;
            }

            // Attributes are read through TypeDescriptor rather than plain reflection, and the as
            // cast yields null when the type has no GuidAttribute.
            var attribute = TypeDescriptor.GetAttributes(type)[typeof(GuidAttribute)] as GuidAttribute;
            if (attribute != null)
            {
                // The Guid string constructor throws FormatException if the attribute text is not
                // a valid GUID, and nothing here catches it.
                newGuid = new Guid(attribute.Value);
            }

            return newGuid;
        }

        /// <summary>
        /// Maps a DPI scale to an icon edge length in pixels: up to 1 gives 16, up to 1.5 gives 24,
        /// up to 2 gives 32, and up to 2.5 gives 48. For example, 120 DPI is a scale of 1.25, which
        /// gives 24. Any scale above 2.5 gives 32.
        /// </summary>
        private static int GetBestSize(float scale)
        {
            if (scale <= 1)
            {
                return 16;
            }

            if (scale <= 1.5)
            {
                return 24;
            }

            if (scale <= 2)
            {
                return 32;
            }

            if (scale <= 2.5)
            {
                return 48;
            }

            return 32;
        }

        /// <summary>
        /// Only the 16px image is required; the larger sizes default to null, and GetBitmapFromType
        /// steps down past any null entries.
        /// </summary>
        private sealed record IconSet(Bitmap Size16, Bitmap Size24 = null, Bitmap Size32 = null, Bitmap Size48 = null);
    }
}
