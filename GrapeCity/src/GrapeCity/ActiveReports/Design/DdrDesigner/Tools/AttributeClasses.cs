/*
 * Metadata attributes and small value structs that shape the report designer's property grid and
 * command UI. ShadowPropertyAttribute turns resource keys into display text once, when it is
 * constructed. The command attributes pair a GUID group with an integer id, and the custom-command
 * variant pins every command to one fixed group and adds a parent id. The remaining attributes
 * only store flags, types or delegates for other code to consult. DesignQuietZone and
 * DesignSupplementOptions are read-only structs whose properties carry Description keys for the
 * grid.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using Res = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// At most one per property, and overrides do not inherit it. Both texts are resolved through
    /// the resource manager when the attribute is constructed. A key with no resource entry is
    /// shown as written, so an unknown key still yields readable text rather than null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class ShadowPropertyAttribute : Attribute
    {
        public ShadowPropertyAttribute(string displayName, string description)
        {
            DisplayName = Res.ResourceManager.GetString(displayName) ?? displayName;
            Description = Res.ResourceManager.GetString(description) ?? description;
        }

        /// <summary>
        /// Same lookup as the two-argument form, plus the flag exposed internally as
        /// UseTransaction. The other constructor leaves that flag false.
        /// </summary>
        public ShadowPropertyAttribute(string displayName, string description, bool useTransaction)
        {
            DisplayName = Res.ResourceManager.GetString(displayName) ?? displayName;
            Description = Res.ResourceManager.GetString(description) ?? description;
            UseTransaction = useTransaction;
        }

        public string DisplayName { get; }

        public string Description { get; }

        internal bool UseTransaction { get; }
    }

    /// <summary>
    /// AllowMultiple lets one field carry several StyleAttribute instances, one per Styles value.
    /// Unlike the other attributes here, its value can be changed after construction through the
    /// Style setter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
    public sealed class StyleAttribute : Attribute
    {
        private Styles style;

        public StyleAttribute(Styles style)
        {
            this.style = style;
        }

        public Styles Style
        {
            get
            {
                return style;
            }
            set
            {
                style = value;
            }
        }
    }

    /// <summary>
    /// Not sealed, so UICustomCommandAttribute can reuse its storage. Several may sit on one
    /// method, each describing a separate command.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = true)]
    public class UICommandAttribute : Attribute
    {
        readonly bool isVisible;
        readonly bool isLatched;
        readonly string upateStatusCallbackName;
        readonly string name;
        readonly string displayName;
        readonly Guid commandGuid;
        readonly int commandId;

        /// <summary>
        /// Shortest form. It has no callback name, and through the next constructor it gets an
        /// empty name and display name, is visible and is not latched.
        /// </summary>
        public UICommandAttribute(string commandGuidString, int commandId)
            : this(commandGuidString, commandId, string.Empty)
        {
        }

        public UICommandAttribute(string commandGuidString, int commandId, string upateStatusCallbackName)
            : this(commandGuidString, commandId, string.Empty, string.Empty, true, false, upateStatusCallbackName)
        {
        }

        public UICommandAttribute(string commandGuidString, int commandId, string name, string displayName, bool isVisible, bool isLatched, string upateStatusCallbackName)
        {
            // The GUID text is parsed here, so a malformed string throws FormatException when the
            // attribute is instantiated, not when the source compiles.
            commandGuid = new Guid(commandGuidString);
            this.commandId = commandId;
            this.name = name;
            this.displayName = displayName;
            this.upateStatusCallbackName = upateStatusCallbackName;
            this.isVisible = isVisible;
            this.isLatched = isLatched;
        }

        public bool Visible { get { return isVisible; } }

        public bool Latched { get { return isLatched; } }

        public string UpateStatusCallbackName { get { return upateStatusCallbackName; } }

        public string Name { get { return name; } }

        public string DisplayName { get { return displayName; } }

        public Guid CommandGuid { get { return commandGuid; } }

        public int CommandId { get { return commandId; } }
    }

    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = true)]
    public sealed class UICustomCommandAttribute : UICommandAttribute
    {
        /// <summary>
        /// Zero when one of the constructors without a parent id is used.
        /// </summary>
        readonly int _parentCommandId;

        public UICustomCommandAttribute(int commandId, string displayName)
            : this(0, commandId, displayName, true, string.Empty)
        {
        }

        public UICustomCommandAttribute(int commandId, string displayName, bool isVisible, string upateStatusCallbackName)
            : this(0, commandId, displayName, isVisible, upateStatusCallbackName)
        {
        }

        public UICustomCommandAttribute(int parentCommandId, int commandId, string displayName)
            : this(parentCommandId, commandId, displayName, true, string.Empty)
        {
        }

        /// <summary>
        /// Every custom command shares the fixed GUID passed to the base, so commands are told
        /// apart by commandId alone. The name is null and latching is always off.
        /// </summary>
        public UICustomCommandAttribute(int parentCommandId, int commandId, string displayName, bool isVisible, string upateStatusCallbackName)
            : base("4185e988-b212-48ce-af52-bb4b0d023dd0", commandId, null, displayName, isVisible, false, upateStatusCallbackName)
        {
            _parentCommandId = parentCommandId;
        }

        public int ParentCommandId { get { return _parentCommandId; } }
    }

    /// <summary>
    /// One per method. It names an image by a resource-owning type and a resource name, plus the
    /// color to be treated as transparent.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    public sealed class UICustomCommandImageAttribute : Attribute
    {
        readonly Type _resourceLocator;
        readonly string _imageName;
        readonly Color _transparentColor;

        /// <summary>
        /// Defaults the transparent color to the name Transparent, which ColorTranslator.FromHtml
        /// accepts as a known color.
        /// </summary>
        public UICustomCommandImageAttribute(Type resourceLocator, string imageName)
            : this(resourceLocator, imageName, "Transparent")
        {
        }

        public UICustomCommandImageAttribute(Type resourceLocator, string imageName, string transparentColor)
        {
            if (resourceLocator == null)
            {
                throw new ArgumentNullException(nameof(resourceLocator));
            }

            if (imageName == null)
            {
                throw new ArgumentNullException(nameof(imageName));
            }

            _resourceLocator = resourceLocator;
            _imageName = imageName;
            // Parsed once here, accepting #RRGGBB or a color name. An unparseable string can throw
            // while the attribute is being constructed.
            _transparentColor = ColorTranslator.FromHtml(transparentColor);
        }

        public Type ResourceLocator { get { return _resourceLocator; } }

        public string ImageResourceName { get { return _imageName; } }

        public Color TransparentColor { get { return _transparentColor; } }
    }

    /// <summary>
    /// Null is rejected at construction; the unit text itself is stored without being checked.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    sealed class DefaultLengthUnitAttribute : Attribute
    {
        private readonly string _defaultUnit;
        public DefaultLengthUnitAttribute(string defaultUnit)
        {
            if (defaultUnit == null)
            {
                throw new ArgumentNullException(nameof(defaultUnit));
            }

            _defaultUnit = defaultUnit;
        }

        public string DefaultUnit { get { return _defaultUnit; } }
    }

    [AttributeUsage(AttributeTargets.Property)]
    sealed class ImageVisualizerAttribute : Attribute
    {
        /// <summary>
        /// Kept as the same array instance the caller supplied, so later changes to that array show
        /// through AllowTypes. It is null when the parameterless constructor is used, so readers
        /// must handle a missing list.
        /// </summary>
        private readonly Type[] _allowItemTypes;
        public Type[] AllowTypes
        {
            get { return _allowItemTypes; }
        }

        public ImageVisualizerAttribute(Type[] allowItemTypes)
        {
            _allowItemTypes = allowItemTypes;
        }

        public ImageVisualizerAttribute()
        { }
    }

    [AttributeUsage(AttributeTargets.Property)]
    sealed class ForceConvertAttribute : Attribute
    {
        public bool ForceConvert { get; private set; }

        public ForceConvertAttribute(bool forceConvert)
        {
            this.ForceConvert = forceConvert;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    sealed class ColorVisualizerAttribute : Attribute
    {
        /// <summary>
        /// Same storage rule as ImageVisualizerAttribute: a shared array reference, and null from
        /// the parameterless constructor.
        /// </summary>
        private readonly Type[] _allowItemTypes;
        public Type[] AllowTypes
        {
            get { return _allowItemTypes; }
        }

        public ColorVisualizerAttribute(Type[] allowItemTypes)
        {
            _allowItemTypes = allowItemTypes;
        }

        public ColorVisualizerAttribute()
        { }
    }

    [AttributeUsage(AttributeTargets.Property)]
    sealed class ExpressionEditorAttribute : Attribute
    {
        /// <summary>
        /// Both flags start true through their initializers. The one-argument constructor changes
        /// only this one, so FillConstants stays true unless the two-argument form is used.
        /// </summary>
        private readonly bool _showEditorValue = true;

        public ExpressionEditorAttribute(bool showEditorValue)
        {
            _showEditorValue = showEditorValue;
        }

        public ExpressionEditorAttribute(bool showEditorValue, bool fillConstants)
            : this(showEditorValue)
        {
            _fillConstants = fillConstants;
        }

        public bool ShowEditorValue
        {
            get { return _showEditorValue; }
        }

        /// <summary>
        /// Declared below the constructors, but its initializer still runs before either
        /// constructor body. That is why the chained constructor can overwrite it afterwards.
        /// </summary>
        private readonly bool _fillConstants = true;

        public bool FillConstants
        {
            get { return _fillConstants; }
        }
    }

    /// <summary>
    /// Has no AttributeUsage, so the defaults apply. A Func&lt;bool&gt; cannot be an attribute
    /// argument, so this attribute can only be created in code, never applied with bracket syntax.
    /// The condition is kept for later evaluation.
    /// </summary>
    sealed class ConditionalBrowsableAttribitue : Attribute
    {
        public ConditionalBrowsableAttribitue(Func<bool> condition)
        {
            if (condition == null)
            {
                throw new ArgumentNullException(nameof(condition));
            }

            this.Condition = condition;
        }

        public Func<bool> Condition { get; private set; }
    }

    /// <summary>
    /// Immutable set of four margins, one per side. LayoutKind.Auto lets the runtime choose the
    /// field order. Each property's Description holds a Desc_ key string rather than prose.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    public struct DesignQuietZone
    {
        readonly Length left;
        readonly Length right;
        readonly Length _top;
        readonly Length _bottom;

        public DesignQuietZone(Length left, Length right, Length top, Length bottom)
        {
            this.left = left;
            this.right = right;
            _top = top;
            _bottom = bottom;
        }

        /// <summary>
        /// 左コードゾーン
        /// </summary>
        [Description("Desc_Barcode_QuietZoneLeft")]
        public Length Left { get { return left; } }

        /// <summary>
        /// 右コードゾーン
        /// </summary>
        [Description("Desc_Barcode_QuietZoneRight")]
        public Length Right { get { return right; } }

        /// <summary>
        /// 上コードゾーン 
        /// </summary>
        [Description("Desc_Barcode_QuietZoneTop")]
        public Length Top { get { return _top; } }

        /// <summary>
        /// 下コードゾーン
        /// </summary>
        [Description("Desc_Barcode_QuietZoneBottom")]
        public Length Bottom { get { return _bottom; } }

    }

    /// <summary>
    /// Read-only bundle of the supplement's text expression, caption position, bar height and
    /// spacing. Like DesignQuietZone, each property's Description holds a Desc_ key rather than
    /// prose.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    public struct DesignSupplementOptions
    {
        readonly GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _value;
        readonly BarCodeCaptionPosition _captionLocation;
        readonly Length _barHeight;
        readonly Length _spacing;

        public DesignSupplementOptions(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo value, BarCodeCaptionPosition captionLocation, Length barHeight, Length spacing)
        {
            _value = value;
            _captionLocation = captionLocation;
            _barHeight = barHeight;
            _spacing = spacing;
        }

        /// <summary>
        /// Supplementテキスト
        /// </summary>
        [Description("Desc_Barcode_SupplementText")]
        public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value { get { return _value; } }

        /// <summary>
        /// Supplementの位置
        /// </summary>
        [Description("Desc_Barcode_SupplementCaptionPosition")]
        public BarCodeCaptionPosition CaptionLocation { get { return _captionLocation; } }

        /// <summary>
        /// Supplementの高さ
        /// </summary>
        [Description("Desc_Barcode_SupplementBarHeight")]
        public Length BarHeight { get { return _barHeight; } }

        /// <summary>
        /// Supplementのスペース
        /// </summary>
        [Description("Desc_Barcode_SupplementSpacing")]
        public Length Spacing { get { return _spacing; } }
    }
}
