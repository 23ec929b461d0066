/*
 * Projection holds the settings that describe how a 3D chart is projected: the projection type,
 * the DX and DY coefficients, the two rotation angles and a perspective ratio. Every public setter
 * stores its value and reports it through NotifyOnAnyPropertyChange; the type and the DX/DY
 * setters do so only when the value actually changes, and they reject out-of-range input first.
 * The nested converter shapes the designer view by hiding properties that do not apply to the
 * current type. The clamp helpers let callers limit rotations to a 180-degree window that, for
 * orthogonal projection, is shifted by the arctangent of DX or DY.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart;

/// Represents the "Projection" entity.
[Serializable]
[global::System.ComponentModel.TypeConverter(typeof(ProjectionTypeConverter))]
public sealed class Projection : Item
{
    /// <summary>
    /// DX and DY share one inclusive range of 0 to 3, so 3 is accepted and 3.01 throws
    /// ArgumentException.
    /// </summary>
    private const float MIN_DXDY_VALUE=0;
    private const float MAX_DXDY_VALUE=3;
    /// <summary>
    /// This constant seeds both the backing field initializer and the DefaultValue attribute of
    /// PerspectiveRatioPct, so changing it moves both together.
    /// </summary>
    private const float DEFAULT_PERSPECTIVE_RATIO = 50;

    [global::System.ComponentModel.Browsable(false)]
    internal class ProjectionTypeConverter : TxExpandableObjectConverter {
        public override global::System.ComponentModel.PropertyDescriptorCollection GetProperties(
            global::System.ComponentModel.ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            var properties = base.GetProperties(context, value, attributes);
            // The cast expects value to be a Projection; with null the cast succeeds but reading
            // ProjectionType throws NullReferenceException.
            var type = ((Projection)value).ProjectionType;
            // Identical hides all five tuning properties, Orthogonal hides only the perspective
            // ratio, and Perspective hides DX and DY; each check reads the same type, so at most
            // one exclusion applies.
            if (type == ProjectionType.Identical)
                properties = ChartUtilities.ExcludePropertyDescriptors(properties, new[]
                    {
                        "ProjectionDX", "ProjectionDY", "HorizontalRotation", "VerticalRotation", "PerspectiveRatioPct"
                    });
            if (type == ProjectionType.Orthogonal)
                properties = ChartUtilities.ExcludePropertyDescriptors(properties, new[] { "PerspectiveRatioPct" });
            if (type == ProjectionType.Perspective)
                properties = ChartUtilities.ExcludePropertyDescriptors(properties, new[] { "ProjectionDX", "ProjectionDY" });

            // Whatever descriptors remain are then ordered by the listed names.
            return properties.Sort(new[] { "Type", "ProjectionDX", "ProjectionDY", "HorizontalRotation", "VerticalRotation", "PerspectiveRatioPct"});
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
            // Any non-null value converts to empty text, so no summary string is built from the
            // property values.
            if (destinationType == typeof(string) && value != null)
                return String.Empty;

            // The descriptor is returned only when the helper yields a non-null one; otherwise
            // control falls through to the base converter.
            if (destinationType == typeof(global::System.ComponentModel.Design.Serialization.InstanceDescriptor) && value != null)
                if (ChartUtilities.CreateInstanceDescriptor(value, typeof(Projection)) is {
                        } instanceDescriptor)
                        return instanceDescriptor;

            return base.ConvertTo(context, culture, value, destinationType);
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
            // Only the exact string "New" produces an instance, built by the parameterless
            // constructor (Identical, DX and DY 0.1, rotations 0, ratio 50); any other string or
            // non-string value goes to the base converter.
            return (value as string) switch
            {
                "New" => new Projection(),
                _ => base.ConvertFrom(context, culture, value)
            };

        }
    }
    private ProjectionType projectionType;
    private float projectionDX;
    private float projectionDY;
    private float horizontalRotation;
    private float verticalRotation;

    // ReSharper disable once InconsistentNaming
    private static readonly PropertyInfo[] AllProperties = typeof(Projection)
        .GetProperties(BindingFlags.Instance | BindingFlags.Public)
        .Where(p => p.GetCustomAttribute(typeof(GraphXmlNonSerializableAttribute)) == null)
        .ToArray();

    /// <summary>
    /// The list is built once by reflection at type initialization and holds every public instance
    /// property not marked GraphXmlNonSerializable; the context argument does not change it.
    /// </summary>
    internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
    {
        return AllProperties;
    }

    /// <exclude/>
    public override object Clone()
    {
        // Every field declared here is a value type, so this override adds no copying of its own.
        return base.Clone();

    }

    /// <exclude/>
    protected override bool IsDirty => false;
    
    /// <summary>
    /// Creates a new instance of the <see cref="Projection"/> class.
    /// </summary>
    public Projection()
        : this(ProjectionType.Identical, 0.1f, 0.1f, 0, 0)
    {
    }
    
    /// <summary>
    /// Creates a new instance of the <see cref="Projection"/> class
    /// with the specified parameters. 
    /// </summary>
    /// <param name="projectionType">Specifies the projection type.</param>
    /// <param name="projectionDX">Specifies the coefficient for x-scale.</param>
    /// <param name="projectionDY">Specifies the coefficient for y-scale.</param>
    public Projection(ProjectionType projectionType, float projectionDX, float projectionDY)
        : this(projectionType, projectionDX, projectionDY, 0, 0)
    {
    }

    /// <summary>
    /// Creates a new instance of the <see cref="Projection"/> class
    /// with the specified parameters. 
    /// </summary>
    /// <param name="projectionType">Specifies the projection type.</param>
    /// <param name="projectionDX">Specifies the coefficient for x-scale.</param>
    /// <param name="projectionDY">Specifies the coefficient for y-scale.</param>
    /// <param name="horizontalRotation">Specifies the angle of rotation in the horizontal plane.</param>
    /// <param name="verticalRotation">Specifies the angle of rotation in the vertical plane.</param>
    public Projection(ProjectionType projectionType,
        float projectionDX, float projectionDY, float horizontalRotation, float verticalRotation)
        : this(projectionType, projectionDX, projectionDY, horizontalRotation, verticalRotation, DEFAULT_PERSPECTIVE_RATIO)
    {
    }

    /// <summary>
    /// Creates a new instance of the <see cref="Projection"/> class
    /// with the specified parameters. 
    /// </summary>
    /// <param name="projectionType">Specifies the projection type.</param>
    /// <param name="projectionDX">Specifies the coefficient for x-scale.</param>
    /// <param name="projectionDY">Specifies the coefficient for y-scale.</param>
    /// <param name="horizontalRotation">Specifies the angle of rotation in the horizontal plane.</param>
    /// <param name="verticalRotation">Specifies the angle of rotation in the vertical plane.</param>
    /// <param name="perspectiveRatio"></param>
    public Projection(ProjectionType projectionType, float projectionDX, float projectionDY,
        float horizontalRotation, float verticalRotation, float perspectiveRatio)
    {
        // Assigning through the setters applies the enum and DX/DY range checks during
        // construction too, so for example new Projection(ProjectionType.Orthogonal, 4, 0) throws
        // from ProjectionDX.
        ProjectionType = projectionType;
        ProjectionDX = projectionDX;
        ProjectionDY = projectionDY;
        HorizontalRotation = horizontalRotation;
        VerticalRotation = verticalRotation;
        PerspectiveRatioPct = perspectiveRatio;
    }
    
    /// <summary>
    /// Creates a new instance of the <see cref="Projection"/> class
    /// with the specified parameters. 
    /// </summary>
    /// <param name="xml">xml data</param>
    public Projection(string xml) : this(xml, null)
    {
    }

    /// <exclude/>
    public Projection(string xml, GraphXmlSerializationContext? context) : this()
    {
        // Chaining to the parameterless constructor first installs every default, so FromXml
        // overwrites only what the XML supplies; when no context is given, a FromXml-direction
        // context over this document is created.
        var doc = new System.Xml.XmlDocument();
        doc.Load(new System.IO.StringReader(xml));
        FromXml(doc.FirstChild, context ?? new GraphXmlSerializationContext(
            GraphXmlSerializationContext.DirectionType.FromXml,
            doc, true, false));
    }

    /// <summary>
    /// Specifies the center of projection.
    /// </summary>
    [LocalizedDescription("Description_Projection_Type")]
    [global::System.ComponentModel.RefreshProperties(global::System.ComponentModel.RefreshProperties.All)]
    [global::System.ComponentModel.DefaultValue(typeof(ProjectionType), "Identical")]
    [XmlAttribute("Type")]
    public ProjectionType ProjectionType
    {
        get => projectionType;
        set
        {
            // Enum.IsDefined catches cast numbers with no named member, e.g. (ProjectionType)99
            // throws InvalidEnumArgumentException before any state changes.
            if (!Enum.IsDefined(typeof(ProjectionType), value))
                throw new global::System.ComponentModel.InvalidEnumArgumentException(
                    nameof(value), (int)value, typeof(ProjectionType));
            if (projectionType!=value)
            {
                projectionType = value;
                NotifyOnAnyPropertyChange(value);
            }
        }
    }

    /// <summary>
    /// Specifies the coefficient for x-scale.
    /// </summary>
    [LocalizedDescription("Description_Projection_DX")]
    [global::System.ComponentModel.RefreshProperties(global::System.ComponentModel.RefreshProperties.All)]
    [global::System.ComponentModel.DefaultValue(0.1f)]
    [XmlAttribute("DX")]
    public float ProjectionDX
    {
        get => projectionDX;
        set
        {
            // The range check runs before the equality test, so an invalid value throws even when
            // nothing would change.
            if (value < MIN_DXDY_VALUE || value > MAX_DXDY_VALUE)
                throw new ArgumentException(
                    string.Format(Globalization.strings.ExceptionArgumentInvalidRange,
                        value, "ProjectionDX", MIN_DXDY_VALUE, MAX_DXDY_VALUE), "ProjectionDX");

            // Listeners are notified only on an actual change; setting the current value again is
            // silent.
            if (projectionDX != value)
            {
                projectionDX = value;
                NotifyOnAnyPropertyChange(value);
            }  

        }
    }

    /// <summary>
    /// Specifies the coefficient for y-scale.
    /// </summary>
    [LocalizedDescription("Description_Projection_DY")]
    [global::System.ComponentModel.RefreshProperties(global::System.ComponentModel.RefreshProperties.All)]
    [global::System.ComponentModel.DefaultValue(0.1f)]
    [XmlAttribute("DY")]
    public float ProjectionDY
    {
        get => projectionDY;
        set
        {
            if (value < MIN_DXDY_VALUE || value > MAX_DXDY_VALUE)
                throw new ArgumentException(
                    string.Format(Globalization.strings.ExceptionArgumentInvalidRange,
                        value, "ProjectionDY", MIN_DXDY_VALUE, MAX_DXDY_VALUE), "ProjectionDY");

            // Same rule as DX: values from 0 to 3 inclusive are stored, and only a change is
            // reported.
            if (projectionDY != value)
            {
                projectionDY = value;
                NotifyOnAnyPropertyChange(value);
            }  
        }
    }

    /// <summary>
    /// Specifies the angle of rotation in the horizontal plane.
    /// </summary>
    [LocalizedDescription("Description_Projection_HorizontalRotation")]
    [global::System.ComponentModel.RefreshProperties(global::System.ComponentModel.RefreshProperties.All)]
    [global::System.ComponentModel.DefaultValue(0f)]
    public float HorizontalRotation
    {
        get => horizontalRotation;
        set
        {
            // Rotations are stored unclamped and reported on every assignment, including repeats
            // of the same value; callers that need limits use the clamp helpers below.
            horizontalRotation = value;
            NotifyOnAnyPropertyChange(value);
        }
    }

    /// <summary>
    /// Specifies the angel of rotation in the vertical plane.
    /// </summary>
    [LocalizedDescription("Description_Projection_VerticalRotation")]
    [global::System.ComponentModel.RefreshProperties(global::System.ComponentModel.RefreshProperties.All)]
    [global::System.ComponentModel.DefaultValue(0f)]
    public float VerticalRotation
    {
        get => verticalRotation;
        set
        {
            // As with the horizontal angle, any float is accepted and each assignment is reported.
            verticalRotation = value;
            NotifyOnAnyPropertyChange(value);
        }
    }

    [global::System.ComponentModel.RefreshProperties(global::System.ComponentModel.RefreshProperties.All)]
    [global::System.ComponentModel.DefaultValue(DEFAULT_PERSPECTIVE_RATIO)]
    public float PerspectiveRatioPct { 
        // No range check is applied here; the value is stored as given and reported on every set.
        get => perspectiveRatioPct;
        set
        {
            perspectiveRatioPct = value;
            NotifyOnAnyPropertyChange(value);
        }
    }
    /// <summary>
    /// The initializer runs before any constructor body, and the full constructor then overwrites
    /// it with its perspectiveRatio argument.
    /// </summary>
    private float perspectiveRatioPct = DEFAULT_PERSPECTIVE_RATIO;

    private float MinVerticalRotation
    {
        get
        {
            // For orthogonal projection the lower bound drops by atan(DY) in degrees: DY = 1 gives
            // atan(1) = 45, so the bound is -135 and the window is -135 to 45; other types use -90
            // to 90.
            if (ProjectionType == ProjectionType.Orthogonal)
                return -90 -(float)(Math.Atan(ProjectionDY) / Math.PI * 180);
            return -90;
        }
    }

    /// <summary>
    /// The window is always exactly 180 degrees wide, starting at the minimum.
    /// </summary>
    private float MaxVerticalRotation => MinVerticalRotation + 180;

    private float MinHorizontalRotation {
        get
        {
            // With the default DX of 0.1, atan(0.1) is about 5.71 degrees, giving an orthogonal
            // window of roughly -95.71 to 84.29.
            if (ProjectionType == ProjectionType.Orthogonal)
                return -90 - (float)(Math.Atan(ProjectionDX)/Math.PI*180);
            return -90;
        }
    }

    private float MaxHorizontalRotation => MinHorizontalRotation + 180;

    /// <summary>
    /// Math.Sin and Math.Cos take radians, so the angles must be in radians; with fi = fi1 = 0 the
    /// expression reduces to 1, which is front facing whatever fi2 and fi3 are, and a result of
    /// exactly zero also counts as front facing.
    /// </summary>
    internal static bool IsFrontFacing(double fi, double fi1, double fi2, double fi3) =>
        -fi2 * System.Math.Sin(fi1) - fi3 * System.Math.Sin(fi) * System.Math.Cos(fi1) +
        System.Math.Cos(fi) *
        System.Math.Cos(fi1) >= 0;

    /// <summary>
    /// Min caps at the upper bound and Max then raises to the lower bound; for an orthogonal
    /// projection with DX = 1, 60 becomes 45 and -200 becomes -135.
    /// </summary>
    internal float ClampHorizontalRotation(float horizontalRotation) =>
        System.Math.Max(System.Math.Min(horizontalRotation, MaxHorizontalRotation), MinHorizontalRotation);

    /// <summary>
    /// Same clamping order as the horizontal case, using the DY-based window.
    /// </summary>
    internal float ClampVerticalRotation(float verticalRotation) =>
        System.Math.Max(System.Math.Min(verticalRotation, MaxVerticalRotation), MinVerticalRotation);

    /// <exclude/>
    public override bool Equals(object? obj)
    {
        // Any object that is not a Projection, including null, is handed to base.Equals; otherwise
        // type, DX, DY and both rotations are compared.
        var typedObj = obj as Projection;
        if (typedObj == null) return base.Equals(obj);
        return ProjectionType.Equals(typedObj.ProjectionType)
               && ProjectionDX.Equals(typedObj.ProjectionDX)
               && ProjectionDY.Equals(typedObj.ProjectionDY)
               && VerticalRotation.Equals(typedObj.VerticalRotation)
               && HorizontalRotation.Equals(typedObj.HorizontalRotation);
    }
}
