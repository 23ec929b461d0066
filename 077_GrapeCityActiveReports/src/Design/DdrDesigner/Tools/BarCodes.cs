/*
 * Holds barcode and report-item settings in forms that design-time editing can use. Immutable
 * structs each bundle one symbology's options, fixed at construction and exposed through get-only
 * properties whose Description attribute holds a resource name rather than its text. DesignAction
 * edits a report action through the base class's shadow properties. VisibilityWrapper forwards
 * Hidden and ToggleItem to a Visibility and reports changes through the owning item's
 * component-change service. SortByWrapper exposes one SortBy as an editable binding-list row,
 * taking a snapshot at BeginEdit so CancelEdit can roll the row back or remove it.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Proxies;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    using Strings = GrapeCity.ActiveReports.Design.Resources.CommonResources;
    /// <summary>
    /// PDF417 settings: column and row counts, error correction level and symbol type, each copied
    /// unchanged from the constructor. LayoutKind.Auto lets the runtime reorder and pack the
    /// fields, so no code may depend on this struct's memory layout.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct DesignPdf417Options
    {
        readonly int _columns;
        readonly int _rows;
        readonly ErrorCorrectionLevel _errorCorrectionLevel;
        readonly Pdf417Type _type;

        /// <summary>
        /// Arguments map by position: c to Columns, r to Rows, ecl to ErrorCorrectionLevel, t to
        /// Type. No range checks are made, so any int, including zero or a negative value, is
        /// stored as given.
        /// </summary>
        public DesignPdf417Options(int c, int r, ErrorCorrectionLevel ecl, Pdf417Type t)
        {
            _columns = c;
            _rows = r;
            _errorCorrectionLevel = ecl;
            _type = t;
        }

        [Description(nameof(Strings.Desc_PDF417Options_Column))]
        public int Columns => _columns;

        [Description(nameof(Strings.Desc_PDF417Options_Row))]
        public int Rows => _rows;

        [Description(nameof(Strings.Desc_PDF417Options_ErrorLevel))]
        public ErrorCorrectionLevel ErrorCorrectionLevel => _errorCorrectionLevel;

        [Description(nameof(Strings.Desc_PDF417Options_Type))]
        public Pdf417Type Type => _type;
    }

    /// <summary>
    /// MicroPDF417 settings: compaction mode and symbol version as enums, plus three plain ints for
    /// segment index, segment count and file ID, all stored without validation.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct DesignMicroPdf417Options
    {
        readonly SymbolCompactionMode _compactionMode;
        readonly SymbolVersion _verion;
        readonly int _segmentIndex;
        readonly int _segmentCount;
        readonly int _fileID;

        /// <summary>
        /// si becomes SegmentIndex and sc SegmentCount; nothing here checks that si is below sc or
        /// that either is positive.
        /// </summary>
        public DesignMicroPdf417Options(SymbolCompactionMode cm, SymbolVersion v, int si, int sc, int fid)
        {
            _compactionMode = cm;
            _verion = v;
            _segmentIndex = si;
            _segmentCount = sc;
            _fileID = fid;
        }

        [Description(nameof(Strings.Desc_MicroPDF417_CompactionMode))]
        public SymbolCompactionMode CompactionMode => _compactionMode;

        [Description(nameof(Strings.Desc_MicroPDF417_SymbolVersion))]
        public SymbolVersion Version => _verion;

        [Description(nameof(Strings.Desc_MicroPDF417_SegmentIndex))]
        public int SegmentIndex => _segmentIndex;

        [Description(nameof(Strings.Desc_MicroPDF417_SegmentCount))]
        public int SegmentCount => _segmentCount;

        [Description(nameof(Strings.Desc_MicroPDF417_FileID))]
        public int FileID => _fileID;
    }

    /// <summary>
    /// GS1 composite settings: the composite type plus the composite data held as an ExpressionInfo
    /// rather than a plain string.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct DesignGS1CompositeOptions
    {
        readonly CompositeType _type;
        readonly ExpressionInfo _value;

        public DesignGS1CompositeOptions(CompositeType type, ExpressionInfo value)
        {
            _type = type;
            _value = value;
        }

        [Description(nameof(Strings.Desc_GS1Composite_Type))]
        public CompositeType Type => _type;

        [Description(nameof(Strings.Desc_GS1Composite_Value))]
        public ExpressionInfo Value => _value;
    }

    /// <summary>
    /// QR code settings. The error level uses the designer's Barcode ErrorLevel type, written out
    /// in full in the field, constructor and property; Encoding is kept as a raw int, not an enum.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct DesignQRCodeOptions
    {
        readonly bool connection;
        readonly int connectionNumber;
        readonly int version;
        readonly GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.ErrorLevel errorLevel;
        readonly Mask mask;
        readonly Model model;
        readonly int encoding;

        /// <summary>
        /// Parameters are stored in order: conn to Connection, connNum to ConnectionNumber, ver to
        /// Version. Nothing ties ConnectionNumber to Connection, so a number is kept even when conn
        /// is false.
        /// </summary>
        public DesignQRCodeOptions(
            bool conn,
            int connNum,
            int ver,
            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.ErrorLevel errorLevel,
            Mask mask,
            Model model,
            int encoding)
        {
            this.connection = conn;
            this.connectionNumber = connNum;
            this.version = ver;
            this.errorLevel = errorLevel;
            this.mask = mask;
            this.model = model;
            this.encoding = encoding;
        }

        [Description(nameof(Strings.Desc_QRCodeOptions_Connection))]
        public bool Connection => connection;

        [Description(nameof(Strings.Desc_QRCodeOptions_ConnectionNumber))]
        public int ConnectionNumber => connectionNumber;

        [Description(nameof(Strings.Desc_QRCodeOptions_Version))]
        public int Version => version;

        [Description(nameof(Strings.Desc_QRCodeOptions_ErrorLevel))]
        public GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.ErrorLevel ErrorLevel => errorLevel;

        [Description(nameof(Strings.Desc_QRCodeOptions_Mask))]
        public Mask Mask => mask;

        [Description(nameof(Strings.Desc_QRCodeOptions_Model))]
        public Model Model => model;

        [Description(nameof(Strings.Desc_QRCodeOptions_Encoding))]
        public int Encoding => this.encoding;
    }

    /// <summary>
    /// Micro QR settings: version, error level and mask use their own Micro QR enum types, separate
    /// from the full QR ones, plus an int encoding.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct DesignMicroQRCodeOptions
    {
        readonly MicroQRVersion version;
        readonly MicroQRErrorLevel errorLevel;
        readonly MicroQRMask mask;
        readonly int encoding;

        public DesignMicroQRCodeOptions(
            MicroQRVersion version,
            MicroQRErrorLevel errorLevel,
            MicroQRMask mask,
            int encoding)
        {
            this.version = version;
            this.errorLevel = errorLevel;
            this.mask = mask;
            this.encoding = encoding;
        }

        [Description(nameof(Strings.Desc_microQRCodeOptions_Version))]
        public MicroQRVersion Version => version;

        [Description(nameof(Strings.Desc_microQRCodeOptions_ErrorLevel))]
        public MicroQRErrorLevel ErrorLevel => errorLevel;

        [Description(nameof(Strings.Desc_microQRCodeOptions_Mask))]
        public MicroQRMask Mask => mask;

        [Description(nameof(Strings.Desc_microQRCodeOptions_Encoding))]
        public int Encoding => this.encoding;
    }

    /// <summary>
    /// EAN-128 FNC1 settings: resolution, module size and bar adjustment as plain ints. Their
    /// Description keys reuse the Code128 option resources.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct DesignEan128Fnc1Options
    {
        readonly int _dpi;
        readonly int _moduleSize;
        readonly int _barAdjust;

        public DesignEan128Fnc1Options(int dpi, int moduleSize, int barAdjust)
        {
          _dpi = dpi;
          _moduleSize = moduleSize;
          _barAdjust = barAdjust;
        }

        [Description(nameof(Strings.Desc_Code128Options_Dpi))]
        public int Dpi => _dpi;

        [Description(nameof(Strings.Desc_Code128Options_ModuleSize))]
        public int ModuleSize => _moduleSize;

        [Description(nameof(Strings.Desc_Code128Options_BarAdjust))]
        public int BarAdjust => _barAdjust;
    }

    /// <summary>
    /// Code 49 settings: a grouping flag and a group number, stored independently of each other.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct DesignCode49Options
    {
        readonly bool grouping;
        readonly int groupNumber;

        public DesignCode49Options(bool grouping, int groupNumber)
        {
            this.grouping = grouping;
            this.groupNumber = groupNumber;
        }

        [Description(nameof(Strings.Desc_Code49Options_Grouping))]
        public bool Grouping => grouping;

        public int GroupNumber => groupNumber;
    }

    /// <summary>
    /// DataMatrix settings for both ECC modes: the ECC200 symbol size and encoding mode and the
    /// ECC000–140 symbol size are all held at once, whichever EccMode is chosen.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct DesignDataMatrixOptions
    {
        readonly GrapeCity.ActiveReports.BarCodes.DataMatrixEccMode _eccMode;
        readonly GrapeCity.ActiveReports.BarCodes.DataMatrixEcc200SymbolSize _ecc200SymbolSize;
        readonly GrapeCity.ActiveReports.BarCodes.DataMatrixEcc200EncodingMode _ecc200EncodingMode;
        readonly GrapeCity.ActiveReports.BarCodes.DataMatrixEcc000_140SymbolSize _ecc000140SymbolSize;
        readonly bool _structuredAppend;
        readonly int _structureNumber;
        readonly byte _fileIdentifier;
        readonly int _encoding;

        /// <summary>
        /// The parameter order differs from the property order. The ECC000–140 size comes first and
        /// eccMode fourth, and fileIdentifier, structureNumber and structuredAppend come before
        /// encoding, so callers passing arguments by position must follow this list. fileIdentifier
        /// is a byte, which limits it to 0–255.
        /// </summary>
        public DesignDataMatrixOptions(
            GrapeCity.ActiveReports.BarCodes.DataMatrixEcc000_140SymbolSize ecc000140SymbolSize,
            GrapeCity.ActiveReports.BarCodes.DataMatrixEcc200EncodingMode ecc200EncodingMode,
            GrapeCity.ActiveReports.BarCodes.DataMatrixEcc200SymbolSize ecc200SymbolSize,
            GrapeCity.ActiveReports.BarCodes.DataMatrixEccMode eccMode,
            byte fileIdentifier,
            int structureNumber,
            bool structuredAppend,
            int encoding)
        {
            _eccMode = eccMode;
            _ecc200SymbolSize = ecc200SymbolSize;
            _ecc200EncodingMode = ecc200EncodingMode;
            _ecc000140SymbolSize = ecc000140SymbolSize;
            _structuredAppend = structuredAppend;
            _structureNumber = structureNumber;
            _fileIdentifier = fileIdentifier;
            _encoding = encoding;
        }

        [Description(nameof(Strings.Desc_DataMatrix_EccMode))]
        public GrapeCity.ActiveReports.BarCodes.DataMatrixEccMode EccMode => _eccMode;

        [Description(nameof(Strings.Desc_DataMatrix_Ecc200SymbolSize))]
        public GrapeCity.ActiveReports.BarCodes.DataMatrixEcc200SymbolSize Ecc200SymbolSize => _ecc200SymbolSize;

        [Description(nameof(Strings.Desc_DataMatrix_Ecc200EncodingMode))]
        public GrapeCity.ActiveReports.BarCodes.DataMatrixEcc200EncodingMode Ecc200EncodingMode => _ecc200EncodingMode;

        [Description(nameof(Strings.Desc_DataMatrix_Ecc000_140SymbolSize))]
        public GrapeCity.ActiveReports.BarCodes.DataMatrixEcc000_140SymbolSize Ecc000_140SymbolSize => _ecc000140SymbolSize;

        [Description(nameof(Strings.Desc_DataMatrix_StructuredAppend))]
        public bool StructuredAppend => _structuredAppend;

        [Description(nameof(Strings.Desc_DataMatrix_StructureNumber))]
        public int StructureNumber => _structureNumber;

        [Description(nameof(Strings.Desc_DataMatrix_FileIdentifier))]
        public byte FileIdentifier => _fileIdentifier;

        [Description(nameof(Strings.Desc_DataMatrix_Encoding))]
        public int Encoding => _encoding;
    }

    /// <summary>
    /// MaxiCode settings: only the mode.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct DesignMaxiCodeOptions
    {
        readonly GrapeCity.ActiveReports.BarCodes.MaxiCodeMode _mode;

        public DesignMaxiCodeOptions(GrapeCity.ActiveReports.BarCodes.MaxiCodeMode maxiCodeMode)
        {
            _mode = maxiCodeMode;
        }

        [Description(nameof(Strings.Desc_MaxiCode_Mode))]
        public GrapeCity.ActiveReports.BarCodes.MaxiCodeMode Mode => _mode;
    }

    /// <summary>
    /// Aztec settings: error correction, layer count and encoding as ints, stored without range
    /// checks.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct DesignAztecOptions
    {
        readonly int _errorCorrection;
        readonly int _layers;
        readonly int _encoding;

        public DesignAztecOptions(int errorCorrection, int layers, int encoding)
        {
            _errorCorrection = errorCorrection;
            _layers = layers;
            _encoding = encoding;
        }

        [Description(nameof(Strings.Desc_AztecOptions_ErrorCorrection))]
        public int ErrorCorrection => _errorCorrection;

        [Description(nameof(Strings.Desc_AztecOptions_Layers))]
        public int Layers => _layers;

        [Description(nameof(Strings.Desc_AztecOptions_Encoding))]
        public int Encoding => _encoding;
    }

    /// <summary>
    /// Designer wrapper around one PageReportModel.Action. It exposes an editable property for each
    /// action kind, plus an ActionType that switches between them and clears the data of every kind
    /// not chosen. Public setters go through the base SetValue, while private Impl properties read
    /// and write the model directly.
    /// </summary>
    internal sealed class DesignAction : Win.Internal.CompositePropertyBase, IComponent
    {
        /// <summary>
        /// Kept even while the model's Slice is null, so that switching ActionType to Slice
        /// reattaches this same object, which the Slice wrapper already wraps.
        /// </summary>
        private PageReportModel.SliceAction _sliceAction;
        private PageReportModel.ApplyParametersAction _applyParametersAction;
        private ISite site;

        /// <summary>
        /// Drillthrough parameters are wrapped at once, so action.Drillthrough must not be null
        /// here.
        /// </summary>
        public DesignAction(ISite site, object owner, PageReportModel.Action action) : base(action, "Action", owner)
        {
            this.site = site;
            parameters = new DesignParameterCollection(action.Drillthrough.Parameters, nameof(Parameters), this);

            // If the model has no Slice or ApplyParameters yet, a detached empty one is created.
            // The model keeps null until ActionType selects that kind.
            _sliceAction = action.Slice ?? new PageReportModel.SliceAction();
            Slice = new DesignSliceAction(_sliceAction);
            _applyParametersAction = action.ApplyParameters ?? new PageReportModel.ApplyParametersAction();
            ApplyParameters = new DesignApplyParametersAction(_applyParametersAction);

            // Each call registers a shadow property in the base class. The Impl registrations pair
            // the private model accessors with the public names that the public setters pass to
            // SetValue.
            AddReflectedShadowProperty(nameof(Parameters));
            AddReflectedShadowProperty(nameof(Slice));
            AddReflectedShadowProperty(nameof(ApplyParameters));
            AddReflectedShadowProperty(nameof(HyperlinkImpl), nameof(Hyperlink));
            AddReflectedShadowProperty(nameof(BookmarkLinkImpl), nameof(BookmarkLink));
            AddReflectedShadowProperty(nameof(ReportNameImpl), nameof(ReportName));
        }

        /// <summary>
        /// Returns the wrapped model action itself, not a copy.
        /// </summary>
        public static explicit operator PageReportModel.Action(DesignAction designAction)
        {
            return designAction.WrappedInstance;
        }

        /// <summary>
        /// The getter derives the type from the model's contents each time, because nothing stores
        /// the selected type. After switching to Slice, the getter reports Slice only once a slicer
        /// exists.
        /// </summary>
        public DesignActionType ActionType
        {
            get { return GetActionType(WrappedInstance); }
            // Each branch either attaches the kept sub-action or empties and detaches it, then
            // clears the link fields of the other kinds. Example: choosing Hyperlink detaches
            // Slice and ApplyParameters, empties BookmarkLink and ReportName and clears the
            // drillthrough Parameters, but leaves Hyperlink as it was.
            set
            {
                if (value == DesignActionType.Slice)
                {
                    if (WrappedInstance.Slice == null)
                    {
                        // The model write sits inside a ComponentUpdate scope for the Slice shadow
                        // property; SetValue then records the attached object on that property.
                        using (new ComponentUpdate.ComponentUpdate(this, ShadowProperties[nameof(Slice)]))
                            WrappedInstance.Slice = _sliceAction;
                        SetValue(nameof(Slice), _sliceAction, true);
                    }
                }
                else
                {
                    // Slicers are emptied through the wrapper before the Slice is detached, so a
                    // later switch back does not find old slicers.
                    Slice.Slicers.Clear();
                    using (new ComponentUpdate.ComponentUpdate(this, ShadowProperties[nameof(Slice)]))
                        WrappedInstance.Slice = null;
                    SetValue(nameof(Slice), null, true);
                }

                if (value == DesignActionType.ApplyParameters)
                {
                    if (WrappedInstance.ApplyParameters == null)
                    {
                        using (new ComponentUpdate.ComponentUpdate(this, ShadowProperties[nameof(ApplyParameters)]))
                            WrappedInstance.ApplyParameters = _applyParametersAction;
                        SetValue(nameof(ApplyParameters), _applyParametersAction, true);
                    }
                }
                else
                {
                    ApplyParameters.Parameters.Clear();
                    using (new ComponentUpdate.ComponentUpdate(this, ShadowProperties[nameof(ApplyParameters)]))
                        WrappedInstance.ApplyParameters = null;
                    SetValue(nameof(ApplyParameters), null, true);
                }

                // Links are reset through the public setters, so each reset passes through
                // SetValue just like an edit made by the user.
                if (value != DesignActionType.Bookmark)
                {
                    BookmarkLink = ExpressionInfo.EmptyString;
                }

                if (value != DesignActionType.Drillthrough)
                {
                    ReportName = ExpressionInfo.EmptyString;
                    Parameters.Clear();
                }

                if (value != DesignActionType.Hyperlink)
                {
                    Hyperlink = ExpressionInfo.EmptyString;
                }
            }
        }

        /// <summary>
        /// Checks the kinds in fixed priority: drillthrough report name, bookmark, hyperlink, then
        /// a Slice with at least one slicer, then ApplyParameters with at least one parameter, else
        /// None. Example: an action with both a report name and a hyperlink reports Drillthrough.
        /// An attached Slice with zero slicers does not count.
        /// </summary>
        internal static DesignActionType GetActionType(PageReportModel.Action action)
        {
            if (!Win.Internal.DesignerUtilities.IsEmptyExpression(action.Drillthrough.ReportName))
                return DesignActionType.Drillthrough;

            if (!Win.Internal.DesignerUtilities.IsEmptyExpression(action.BookmarkLink))
                return DesignActionType.Bookmark;

            if (!Win.Internal.DesignerUtilities.IsEmptyExpression(action.Hyperlink))
                return DesignActionType.Hyperlink;

            if (action.Slice != null && action.Slice.Slicers.Count > 0)
                return DesignActionType.Slice;

            if (action.ApplyParameters != null && action.ApplyParameters.Parameters.Count > 0)
                return DesignActionType.ApplyParameters;

            return DesignActionType.None;
        }

        /// <summary>
        /// Takes the site from the owner component, so owner must not be null.
        /// </summary>
        public DesignAction(IComponent owner, PageReportModel.Action action) : this(owner.Site, owner, action)
        {
        }

        /// <summary>
        /// Hides the base property so the wrapped object is returned already cast to Action.
        /// </summary>
        private new PageReportModel.Action WrappedInstance
        {
            get
            {
                return (PageReportModel.Action)base.WrappedInstance;
            }
        }

        public DesignSliceAction Slice { get; }

        public DesignApplyParametersAction ApplyParameters { get; }

        /// <summary>
        /// Reads and writes the drillthrough report name on the model directly; the public
        /// ReportName setter goes through SetValue instead.
        /// </summary>
        private ExpressionInfo ReportNameImpl
        {
            get
            {
                return WrappedInstance.Drillthrough.ReportName;
            }
            set
            {
                WrappedInstance.Drillthrough.ReportName = value;
            }
        }

        public ExpressionInfo ReportName
        {
            get { return ReportNameImpl; }
            set { SetValue(nameof(ReportName), value, true); }
        }

        /// <summary>
        /// Built in the constructor over the model's drillthrough parameter list; ActionType clears
        /// it whenever the action leaves Drillthrough.
        /// </summary>
        DesignParameterCollection parameters;

        public DesignParameterCollection Parameters
        {
            get { return parameters; }
        }

        private ExpressionInfo HyperlinkImpl
        {
            get
            {
                return WrappedInstance.Hyperlink;
            }
            set
            {
                WrappedInstance.Hyperlink = value;
            }
        }

        public ExpressionInfo Hyperlink
        {
            get { return HyperlinkImpl; }
            set { SetValue(nameof(Hyperlink), value, true); }
        }

        private ExpressionInfo BookmarkLinkImpl
        {
            get
            {
                return WrappedInstance.BookmarkLink;
            }
            set
            {
                WrappedInstance.BookmarkLink = value;
            }
        }

        public ExpressionInfo BookmarkLink
        {
            get { return BookmarkLinkImpl; }
            set { SetValue(nameof(BookmarkLink), value, true); }
        }

        public event EventHandler Disposed;
        /// <summary>
        /// Returns the site given at construction; assignments are ignored.
        /// </summary>
        public ISite Site { get => site; set { } }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Presents one Visibility of a report item as an editable component. It raises a
    /// component-changed notification on the owning item only when a value actually changes.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    internal sealed class VisibilityWrapper : Component, IComparable, IVisibilityWrapper
    {
        private PageReportModel.Visibility _realVisibility;
        private PageReportModel.ReportItem _owner;

        /// <summary>
        /// With no owner, edits change the fresh Visibility but raise no notification.
        /// </summary>
        public VisibilityWrapper()
        {
            _realVisibility = new PageReportModel.Visibility();
        }

        public VisibilityWrapper(PageReportModel.Visibility visibility, PageReportModel.ReportItem owner)
        {
            Initialize(visibility, owner);
        }

        /// <summary>
        /// Rebinds the wrapper to another Visibility and owner; the explicit conversion then
        /// returns the new Visibility.
        /// </summary>
        public void Initialize(PageReportModel.Visibility visibility, PageReportModel.ReportItem owner)
        {
            _realVisibility = visibility;
            _realVisibility.Hidden = _realVisibility.Hidden;

            _owner = owner;
        }

        /// <summary>
        /// A notification needs a non-null owner, a site on that owner and an
        /// IComponentChangeService from the site; if any of these is missing, the change stays
        /// silent. The member and the old and new values are passed as null, so listeners learn
        /// only that the owner changed.
        /// </summary>
        private void RaiseComponentChanged()
        {
            if (null != _owner)
            {
                if (null != _owner.Site)
                {
                    IComponentChangeService ccs =
                        _owner.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;

                    if (ccs != null)
                        ccs.OnComponentChanged(_owner, null, null, null);
                }
            }
        }

        [TypeConverter(typeof(BooleanExpressionInfoConverter))]
        [Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ExpressionInfo Hidden
        {
            get
            {
                return _realVisibility.Hidden;
            }
            // Assigning the current value again neither writes nor notifies.
            set
            {
                if (_realVisibility.Hidden != value)
                {
                    _realVisibility.Hidden = value;

                    RaiseComponentChanged();
                }
            }
        }

        [TypeConverter(typeof(ToggleItemConverter))]
        public string ToggleItem
        {
            get
            {
                return _realVisibility.ToggleItem;
            }
            set
            {
                if (_realVisibility.ToggleItem != value)
                {
                    _realVisibility.ToggleItem = value;
                    RaiseComponentChanged();
                }
            }
        }

        public static explicit operator PageReportModel.Visibility(VisibilityWrapper visibility)
        {
            return visibility._realVisibility;
        }

        /// <summary>
        /// Serves only as an equality test. It returns 0 when Hidden and ToggleItem both match and
        /// -1 otherwise, including for null or another type; it never returns a positive value.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is VisibilityWrapper)
            {
                var cmp = obj as VisibilityWrapper;

                if (cmp.Hidden == _realVisibility.Hidden
                    && cmp.ToggleItem == _realVisibility.ToggleItem)
                    return 0;
            }

            return -1;
        }

        public override bool Equals(object obj)
        {
            return CompareTo(obj) == 0;
        }

        /// <summary>
        /// Equal wrappers share the same ToggleItem, so hashing on its length gives equal objects
        /// equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return _realVisibility.ToggleItem.Length;
        }
    }

    /// <summary>
    /// Design mode wrapper for the <see cref="PageReportModel.SortBy"/> object.
    /// </summary>
    internal sealed class SortByWrapper : IEditableObject
    {
        /// <summary>
        /// Never null, because the constructor creates an empty SortBy when none is given.
        /// </summary>
        private readonly PageReportModel.SortBy _realSortBy;
        private readonly SortByCollectionBindingList _owner;
        /// <summary>
        /// True from construction without a SortBy until EndEdit. While it is true, CancelEdit
        /// removes the row from the owner list instead of restoring values.
        /// </summary>
        private bool isNew;

        /// <summary>
        /// The property name for the <see cref="Direction"/> property.
        /// </summary>
        public const string DirectionProperty = nameof(Direction);

        /// <summary>
        /// The property name for the <see cref="SortExpression"/> property.
        /// </summary>
        public const string SortExpressionProperty = nameof(SortExpression);

        /// <summary>
        /// Initializes a new instance of the <see cref="SortByWrapper"/> class.
        /// </summary>
        /// <param name="owner">The owner list to which this instance belongs.</param>
        /// <param name="realSortBy">The <see cref="PageReportModel.SortBy"/>
        /// object to which the current wrapper instance is associated. Can be <see langword="null"/>.
        /// In this case, an empty instance of the <see cref="PageReportModel.SortBy"/> class
        /// is created, and this wrapper instance will be marked as a new instance.</param>
        /// <exception cref="ArgumentNullException"><paramref name="owner"/> is <see langword="null"/>.</exception>
        public SortByWrapper(SortByCollectionBindingList owner, PageReportModel.SortBy realSortBy)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(nameof(owner));
            }

            this._owner = owner;
            if (realSortBy != null)
            {
                this.isNew = false;
                this._realSortBy = realSortBy;
            }
            else
            {
                this.isNew = true;
                this._realSortBy = new PageReportModel.SortBy();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current instance
        /// was created as a new instance.
        /// </summary>
        public bool IsNew => isNew;

        /// <summary>
        /// Gets the column header text for the <see cref="Direction"/> property.
        /// </summary>
        public static string DirectionColumnHeaderText
        {
            get
            {
                return Design.Resources.CommonSmartPanel.DirectionColumnHeaderText;
            }
        }

        /// <summary>
        /// Gets the column header text for the <see cref="SortExpression"/>
        /// property.
        /// </summary>
        public static string SortExpressionColumnHeaderText
        {
            get
            {
                return Design.Resources.CommonSmartPanel.ExpressionColumnHeaderText;
            }
        }

        /// <summary>
        /// Gets or sets the sort direction.
        /// </summary>
        public string Direction
        {
            get
            {
                // Returns the enum member name, the same form the setter parses back.
                return _realSortBy.Direction.ToString();
            }
            set
            {
                // Enum.Parse here is case-sensitive and throws for a null string or a name that is
                // not a SortByDirection member. Every successful assignment notifies the owner
                // list.
                _realSortBy.Direction = (PageReportModel.SortByDirection)Enum.Parse(typeof(PageReportModel.SortByDirection), value);
                RaiseItemChanged();
            }
        }

        /// <summary>
        /// Gets or sets the constant value or expression that provides
        /// the value of the same-named property.
        /// </summary>
        public string SortExpression
        {
            get
            {
                // Converts the stored expression to text and shortens it for display; the setter
                // passes edited text through ExpandShortenedText before storing it.
                StringExpressionInfoConverter converter = new StringExpressionInfoConverter();
                string text = converter.ConvertToString(_realSortBy.SortExpression);
                return Win.Internal.DesignerUtilities.ShortenDisplayText(text);
            }
            set
            {
                _realSortBy.SortExpression =
                    (ExpressionInfo)Win.Internal.DesignerUtilities.ExpandShortenedText(value);

                RaiseItemChanged();
            }
        }

        /// <summary>
        /// Passes this row to the owner list's NotifyListItemChanged after each property write.
        /// </summary>
        private void RaiseItemChanged()
        {
            if (_owner != null)
                _owner.NotifyListItemChanged(this);
        }

        public static explicit operator PageReportModel.SortBy(SortByWrapper sortBy)
        {
            return sortBy._realSortBy;
        }

        /// <summary>
        /// End editing for the <see cref="SortByWrapper"/> object.
        /// </summary>
        public void EndEdit()
        {
            // Clearing isNew commits a new row, so a later CancelEdit restores the snapshot
            // instead of removing the row.
            this.isNew = false;
            this.editing = false;
        }

        /// <summary>
        /// Cancel editing for the <see cref="SortByWrapper"/> object.
        /// </summary>
        public void CancelEdit()
        {
            this.editing = false;
            // A row created without a SortBy is removed from the owner list; an existing row gets
            // back the direction and expression saved by BeginEdit. Restoring writes the model
            // directly, so no item-changed notification follows.
            if (this.isNew)
            {
                this._owner.Remove(this);
            }
            else
            {
                this._realSortBy.Direction = this._oldDirection;
                this._realSortBy.SortExpression = ExpressionInfo.FromString(this._oldSortExpression);
            }
        }

        /// <summary>
        /// Snapshot taken by BeginEdit. The expression is saved as the full converter text, not the
        /// shortened display form, and is rebuilt with ExpressionInfo.FromString on cancel.
        /// </summary>
        private bool editing;
        private PageReportModel.SortByDirection _oldDirection;
        private string _oldSortExpression;
        /// <summary>
        /// Begin editing for the <see cref="SortByWrapper"/> object.
        /// </summary>
        public void BeginEdit()
        {
            // A second BeginEdit during the same edit is ignored, so the snapshot keeps the values
            // from before the first change.
            if (this.editing)
            {
                return;
            }
            this.editing = true;
            StringExpressionInfoConverter converter = new StringExpressionInfoConverter();
            this._oldSortExpression = converter.ConvertToString(this._realSortBy.SortExpression);
            this._oldDirection = this._realSortBy.Direction;
        }
    }
}
