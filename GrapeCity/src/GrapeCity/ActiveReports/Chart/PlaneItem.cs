using System;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Styling;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart;

/// Represents the "Plane" entity.
[Serializable]
[global::System.ComponentModel.TypeConverter(typeof(PlaneItemTypeConverter))]
[global::System.ComponentModel.Editor(
    "GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
    "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
public sealed class PlaneItem : MouseEnabledItem
{
    /// <summary>
    /// Width is accepted only in the closed range 0 to 100; the setter throws for anything outside
    /// it, including at construction time.
    /// </summary>
    private const float MIN_WIDTH_VALUE = 0;
    private const float MAX_WIDTH_VALUE = 100;


    [global::System.ComponentModel.Browsable(false)]
    internal class PlaneItemTypeConverter : TxExpandableObjectConverter {
        public override global::System.ComponentModel.PropertyDescriptorCollection GetProperties(
            global::System.ComponentModel.ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Fixes the property grid order to Width, Visible, Backdrop instead of the
            // alphabetical order the base converter would give.
            return base.GetProperties(context, value, attributes).Sort(
                new[] { "Width", "Visible", "Backdrop"});
        }

        public override bool CanConvertFrom(global::System.ComponentModel.ITypeDescriptorContext context,
            Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(global::System.ComponentModel.ITypeDescriptorContext context,
            global::System.Globalization.CultureInfo culture, object value)
        {
            // Any string is treated as a style name and resolved through StyleManager; a
            // non-string value falls through to the base converter.
            return (value as string) switch
            {
                string name => StyleManager.GetValue(typeof(PlaneItem), name),
                _ => base.ConvertFrom(context, culture, value)
            };
        }

        public override bool CanConvertTo(global::System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(global::System.ComponentModel.Design.Serialization.InstanceDescriptor))
                return true;            
            return base.CanConvertTo(context, destinationType);
        }
        
        public override object ConvertTo(global::System.ComponentModel.ITypeDescriptorContext context, global::System.Globalization.CultureInfo culture, object value,
            Type destinationType)
        {
            if (destinationType is null)
                throw new ArgumentNullException(nameof(destinationType));
            // For string output the item is shown by its style name, so the grid text matches what
            // ConvertFrom accepts back.
            if (destinationType == typeof(string) && value != null)
                return StyleManager.GetName(value, null);
            // The designer's code serializer asks for an InstanceDescriptor; if none can be built,
            // the base conversion is used instead.
            if (destinationType == typeof(global::System.ComponentModel.Design.Serialization.InstanceDescriptor) && value != null)
                if (ChartUtilities.CreateInstanceDescriptor(value, typeof(PlaneItem)) is {
                        } instanceDescriptor)
                        return instanceDescriptor;

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// The cached drawable and the generation it was built for are not serialized, so a
    /// deserialized item starts with no cache and rebuilds on first use.
    /// </summary>
    [NonSerialized]
    private Wall renderItem;
    [NonSerialized]
    private int renderGeneration;

    private Backdrop backdrop;
    private bool visible;
    private float width;

    // ReSharper disable once InconsistentNaming
    private static readonly PropertyInfo[] AllProperties = typeof(PlaneItem)
        .GetProperties(BindingFlags.Instance | BindingFlags.Public)
        .Where(p => p.GetCustomAttribute(typeof(GraphXmlNonSerializableAttribute)) == null)
        .ToArray();

    /// <summary>
    /// The same cached property list is returned whatever the context, so every serialization
    /// direction sees identical properties.
    /// </summary>
    internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
    {
        return AllProperties;
    }

    /// <exclude/>
    public override object Clone()
    {
        // The backdrop is deep-cloned because the memberwise clone would share it and its parent
        // link with the source item.
        var clone = (PlaneItem) base.Clone();
        clone.Backdrop = (Backdrop) backdrop.Clone();
        // The clone drops the cached drawable, forcing it to build its own instead of sharing the
        // source's CoordinatePlane.
        clone.renderItem = null;
        clone.renderGeneration = 0;
        return clone;
    }

    /// <summary>
    /// Creates a new instance of the <see cref="PlaneItem"/> class.
    /// </summary>
    public PlaneItem() : this(new Backdrop(), true, 0)
    {
    }

    /// <summary>
    /// Creates a new instance of the <see cref="PlaneItem"/> class with the specified parameter.
    /// </summary>
    /// <param name="antiAliasMode">Specifies the anti-aliasing mode for drawing the style.</param>
    public PlaneItem(AntiAliasMode antiAliasMode) : this(new Backdrop(), true, 0, antiAliasMode)
    {
    }

    /// <summary>
    /// Creates a new instance of the <see cref="PlaneItem"/> class with the specified parameter.
    /// </summary>
    /// <param name="backdrop">Specifies the style and the brush for backdrop of the <see cref="PlaneItem"/>.</param>
    public PlaneItem(Backdrop backdrop) : this(backdrop, true, 0)
    {
    }

    /// <summary>
    /// Creates a new instance of the <see cref="PlaneItem"/> class with the specified parameters.
    /// </summary>
    /// <param name="backdrop">Specifies the style and the brush for backdrop of the <see cref="PlaneItem"/>.</param>
    /// <param name="antiAliasMode">Specifies the anti-aliasing mode for drawing the style.</param>
    public PlaneItem(Backdrop backdrop, AntiAliasMode antiAliasMode) : this(backdrop, true, 0, antiAliasMode)
    {
    }

    /// <summary>
    /// Creates a new instance of the <see cref="PlaneItem"/> class with the specified parameters.
    /// </summary>
    /// <param name="backdrop">Specifies the style and the brush for backdrop of the <see cref="PlaneItem"/>.</param>
    /// <param name="width">Specifies the width of the <see cref="PlaneItem"/>.</param>
    public PlaneItem(Backdrop backdrop, float width) : this(backdrop, true, width)
    {
    }

    /// <summary>
    /// Creates a new instance of the <see cref="PlaneItem"/> class with the specified parameters.
    /// </summary>
    /// <param name="backdrop">Specifies the style and the brush for backdrop of the <see cref="PlaneItem"/>.</param>
    /// <param name="width">Specifies the width of the <see cref="PlaneItem"/>.</param>
    /// <param name="antiAliasMode">Specifies the anti-aliasing mode for drawing the style.</param>
    public PlaneItem(Backdrop backdrop, float width, AntiAliasMode antiAliasMode)
        : this(backdrop, true, width, antiAliasMode)
    {
    }

    /// <summary>
    /// Creates a new instance of the <see cref="PlaneItem"/> class with the specified parameters.
    /// </summary>
    /// <param name="backdrop">Specifies the style and the brush for backdrop of the <see cref="PlaneItem"/>.</param>
    /// <param name="visible">Specifies the visibility of the <see cref="PlaneItem"/>.</param>
    /// <param name="width">Specifies the width of the <see cref="PlaneItem"/>.</param>
    public PlaneItem(Backdrop backdrop, bool visible, float width)
    {
        // Assignment goes through the setters so Width is range-checked and the backdrop gets this
        // item attached as its parent.
        Backdrop = backdrop;
        Visible = visible;
        Width = width;
    }

    /// <summary>
    /// Creates a new instance of the <see cref="PlaneItem"/> class with the specified parameters.
    /// </summary>
    /// <param name="backdrop">Specifies the style and the brush for backdrop of the <see cref="PlaneItem"/>.</param>
    /// <param name="visible">Specifies the visibility of the <see cref="PlaneItem"/>.</param>
    /// <param name="width">Specifies the width of the <see cref="PlaneItem"/>.</param>
    /// <param name="antiAliasMode">Specifies the anti-aliasing mode for drawing the style.</param>
    public PlaneItem(Backdrop backdrop, bool visible, float width, AntiAliasMode antiAliasMode)
        : base(antiAliasMode)
    {
        Backdrop = backdrop;
        Visible = visible;
        Width = width;
    }

    /// <summary>
    /// Creates a new instance of the <see cref="PlaneItem"/> class with the specified parameters.
    /// </summary>
    /// <param name="antiAliasMode">Specifies the anti-aliasing mode for drawing the style.</param>
    /// <param name="backdrop">Specifies the style and the brush for backdrop of the <see cref="PlaneItem"/>.</param>
    /// <param name="visible">Specifies the visibility of the <see cref="PlaneItem"/>.</param>
    /// <param name="width">Specifies the width of the <see cref="PlaneItem"/>.</param>
    public PlaneItem(AntiAliasMode antiAliasMode,
        Backdrop backdrop, bool visible, float width, object contextMenu)
        : base(antiAliasMode)
    {
        // Like the other constructors this one assigns through the setters, so Width is
        // range-checked and the backdrop is given this item as parent.
        Backdrop = backdrop;
        Visible = visible;
        Width = width;
        ContextMenu = contextMenu;
    }

    /// <summary>
    /// Creates a new instance of the <see cref="PlaneItem"/> class with the specified parameters.
    /// </summary>
    /// <param name="xml">xml data</param>
    public PlaneItem(string xml) : this(xml, null)
    {
    }

    /// <exclude/>
    public PlaneItem(string xml, GraphXmlSerializationContext? context) : this()
    {
        // The first child of the parsed document is handed to FromXml, so a leading XML
        // declaration or comment would become that node.
        var doc = new System.Xml.XmlDocument();
        doc.Load(new System.IO.StringReader(xml));
        // Without a caller context a fresh FromXml context over this document is used; values
        // missing from the XML keep the defaults set by this().
        FromXml(doc.FirstChild, context ?? new GraphXmlSerializationContext(
            GraphXmlSerializationContext.DirectionType.FromXml,
            doc, true, false));
    }

    /// <summary>
    /// Specifies the width of the <see cref="PlaneItem"/>.
    /// </summary>
    [LocalizedDescription("Description_Wall_Width")]
    [global::System.ComponentModel.RefreshProperties(global::System.ComponentModel.RefreshProperties.All)]
    [global::System.ComponentModel.DefaultValue(0f)]
    public float Width
    {
        get => width;
        set
        {
            // The range check runs before the equality test, so an out-of-range value throws even
            // if nothing would change.
            if (value < MIN_WIDTH_VALUE || value > MAX_WIDTH_VALUE)
                throw new ArgumentException(string.Format(
                    Globalization.strings.ExceptionArgumentInvalidRange,
                    value, "Width", MIN_WIDTH_VALUE, MAX_WIDTH_VALUE), "Width");

            // Setting the same width again leaves the dirty flag untouched and so does not force a
            // rebuild of the drawable.
            if (width == value) return;
            width = value;
            ((IGraphItem)this).IsDirty = true;
        }
    }

    /// <summary>
    /// Specifies the style and the brush for backdrop of the <see cref="PlaneItem"/>.
    /// </summary>
    [LocalizedDescription("Description_Wall_Backdrop")]
    [global::System.ComponentModel.RefreshProperties(global::System.ComponentModel.RefreshProperties.All)]
    [global::System.ComponentModel.DefaultValue(typeof(Backdrop), "(Default)")]
    public Backdrop Backdrop
    {
        get => backdrop;
        set
        {
            // A null backdrop fails in the cast below after the field is already assigned.
            backdrop = value;
            ((IGraphItem)value).AttachParent(this);
        }
    }

    /// <summary>
    /// Determines whether the <see cref="PlaneItem"/> is visible.
    /// </summary>
    [LocalizedDescription("Description_Wall_Visible")]
    [global::System.ComponentModel.RefreshProperties(global::System.ComponentModel.RefreshProperties.All)]
    [global::System.ComponentModel.DefaultValue(true)]
    public bool Visible
    {
        get => visible;
        set
        {
            // Unlike Width, Visible marks the item dirty even when the value does not change.
            visible = value;
            ((IGraphItem)this).IsDirty = true;
        }
    }
    
    internal Wall getCoreWall(
        ChartAxis firstAxis, ChartAxis secondAxis, int styleResolveGeneration)
    {
        // The drawable is rebuilt when properties changed, when none exists yet, or when a nonzero
        // style generation differs from the one cached; generation 0 never forces a rebuild by
        // itself.
        if (((IGraphItem)this).IsDirty || renderItem == null
            || (styleResolveGeneration != 0 && styleResolveGeneration != renderGeneration))
        {
            // A cached drawable is reused even if different axes are passed, as long as none of
            // the rebuild conditions hold.
            renderItem = new Wall(firstAxis, secondAxis);
            renderItem.Visible = Visible;
            renderItem.Backdrop = (BackdropElement) Backdrop.GetCoreObject(styleResolveGeneration);
            renderItem.Width = Width;
            if (((IMouseEnabled)this).NeedMouseHandling())
                renderItem.ControlMouseHandler = this;
            ((IGraphItem)this).IsDirty = false;
            renderGeneration = styleResolveGeneration;
            PrepareCustomDrawings(renderItem);
        }

        // Anti-aliasing is reapplied on every call, including cache hits, so a changed mode takes
        // effect without a rebuild.
        ApplyAASettingsToCoreObject(renderItem);
        return renderItem;
    }

    /// <exclude/>
    public override bool Equals(object? obj)
    {
        var typedObj = obj as PlaneItem;
        // Comparison with a non-PlaneItem, or null, is left to the base implementation.
        if (typedObj == null) return base.Equals(obj);
        return AASettingsEqual(typedObj)
               && Backdrop.Equals(typedObj.Backdrop)
               && Visible.Equals(typedObj.Visible)
               && Width.Equals(typedObj.Width) && ContextMenu==typedObj.ContextMenu;
    }

    /// <exclude/>
    public override int GetHashCode()
    {
        // Only fields also compared in Equals are hashed, so equal items keep equal hashes.
        return (Backdrop.GetHashCode()
                ^ Visible.GetHashCode()
                ^ Width.GetHashCode());
    }

    /// <summary>
    /// A plane is only drawn through GetRenderItem with two axes; the generic factory path
    /// always throws.
    /// </summary>
    internal override ElementBase ToCoreObject(int styleResolveGeneration)
    {
        throw new InvalidOperationException("This method does not apply");
    }
}
