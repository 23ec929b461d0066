using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;

using GrapeCity.ActiveReports.Core.Document.Support;

namespace GrapeCity.ActiveReports.Document.Section.Annotations;

/// <summary>
/// Helper class for IDE display.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public class BorderConverter : ExpandableObjectConverter
{
    /// <inheritdoc />
    public override bool CanConvertTo(ITypeDescriptorContext context, Type? destinationType)
    {
        // Any string request is accepted so the property grid can show the border as a one-line
        // summary instead of deferring to the base converter.
        if (destinationType == typeof(string))
            return true;
        return base.CanConvertTo(context, destinationType);
    }

    /// <inheritdoc />
    public override object? ConvertTo(ITypeDescriptorContext? context, System.Globalization.CultureInfo? culture, object? value, Type? destinationType)
    {
        if (destinationType == typeof(string))
            return (value as Border)!.Color.ToString();
        return base.ConvertTo(context, culture, value, destinationType);
    }
}

/// <summary>
/// Base class for annotation.
/// </summary>
[ToolboxItem(false)]
public class Annotation : Component
{
    #region OnPropertyChanged Members
    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Triggers the PropertyChanged event for the specified property.
    /// </summary>
    /// <param name="name">The name of the property in the method.</param>
    protected void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
    }
    #endregion

    /// <summary>
    /// Set by the owning collection when the annotation is inserted; stays null for an annotation
    /// that was never added, so PageRectangle throws in that state.
    /// </summary>
    internal AnnotationCollection? _annotations;
    private readonly Border _border;
    /// <summary>
    /// Position of the annotation.
    /// </summary>
    protected float _x;
    private float _y, _width, _height;
    private Color _fillColor;

    /// <summary>
    /// Creates a new instance of the Annotation class.
    /// </summary>
    /// <param name="border">Border of the annotation.</param>
    public Annotation(Border border)
    {
        // Starts at 1 by 1 because the Width and Height setters reject zero or negative values.
        _width = _height = 1;
        // Default fill is a semi-transparent light gray with alpha 150 of 255, so page content
        // stays visible underneath.
        _fillColor = Color.FromArgb(150, 224, 224, 224);
        _border = border;
        // Border changes are re-raised as a change of this annotation's Border property, so
        // listeners only need to subscribe here.
        _border.PropertyChanged +=
            (sender, args) => OnPropertyChanged(nameof(Border));
    }

    /// <summary>
    /// Gets the border of the annotation.
    /// </summary>
    [Category("Appearance")]
    public virtual Border Border
    {
        get { return _border; }
    }

    /// <summary>
    /// Gets or sets the width of the annotation.
    /// </summary>
    [Category("Layout")]
    public virtual float Width
    {
        get { return _width; }
        set
        {
            if (value <= 0)
                throw new ArgumentException();
            if (_width != value)
            {
                _width = value;
                // The border always mirrors the annotation bounds; every geometry setter pushes
                // the new rectangle to it before raising the change event.
                Border.Bounds = Bounds;
                OnPropertyChanged(nameof(Width));
            }
        }
    }

    /// <summary>
    /// Gets or sets the height of the annotation.
    /// </summary>
    [Category("Layout")]
    public float Height
    {
        get { return _height; }
        set
        {
            if (value <= 0)
                throw new ArgumentException();
            if (_height != value)
            {
                _height = value;
                Border.Bounds = Bounds;
                OnPropertyChanged(nameof(Height));
            }
        }
    }

    /// <summary>
    /// Gets or sets the fill color of the annotation.
    /// </summary>
    [Category("Appearance")]
    public virtual Color Color
    {
        get { return _fillColor; }
        set
        {
            if (_fillColor != value)
            {
                _fillColor = value;
                OnPropertyChanged("Color");
            }
        }
    }

    /// <summary>
    /// Gets or sets the A component of the annotation's fill color.
    /// </summary>
    [Category("Appearance")]
    [ResourceDescription("Desc_Annotation_Alpha")]
    public virtual int Alpha
    {
        get { return _fillColor.A; }
        set
        {
            // Out-of-range values are clamped instead of rejected, e.g. 300 becomes 255 and -5
            // becomes 0; RGB is kept.
            Color = Color.FromArgb(Math.Max(Math.Min(value, 255), 0), _fillColor.R, _fillColor.G, _fillColor.B);
            // Alpha is raised even when the Color setter saw no change and stayed silent, e.g.
            // when setting the same alpha again.
            OnPropertyChanged("Alpha");
        }
    }

    /// <summary>
    /// Gets or sets the X coordinate of the annotation.
    /// </summary>
    public float X
    {
        get { return _x; }
        set
        {
            // Zero is rejected as well, so an annotation cannot be placed exactly on the left or
            // top edge through X, Y or Attach; Bounds and Load skip this check.
            if (value <= 0)
                throw new ArgumentException();
            if (_x != value)
            {
                _x = value;
                Border.Bounds = Bounds;
                 OnPropertyChanged(nameof(X));
            }
        }
    }

    /// <summary>
    /// Gets or sets the Y coordinate of the annotation.
    /// </summary>
    public float Y
    {
        get { return _y; }
        set
        {
            if (value <= 0)
                throw new ArgumentException();
            if (_y != value)
            {
                _y = value;
                Border.Bounds = Bounds;
                OnPropertyChanged(nameof(Y));
            }
        }
    }

    /// <summary>
    /// Gets a reference to annotation collection.
    /// </summary>
    protected AnnotationCollection? Annotations
    {
        get { return _annotations; }
    }

    /// <summary>
    /// Gets the annotation area.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public RectangleF Bounds
    {
        get { return new RectangleF(_x, _y, _width, _height); }
        // Unlike the separate setters, this does no validation and no equality check, so it always
        // raises Bounds even when nothing changed.
        set
        {
            _x = value.X;
            _y = value.Y;
            _width = value.Width;
            _height = value.Height;
            Border.Bounds = Bounds;
            OnPropertyChanged("Bounds");
        }
    }

    /// <summary>
    /// Gets or sets the parent lightweight page rectangle
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public RectangleF PageRectangle
    {
        get { return _annotations!.PageRect; }
    }

    /// <summary>
    /// Reserved for internal usage.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public object? Renderer { get; set; }

    /// <summary>
    /// Attaches the annotation at the specified location.
    /// </summary>
    /// <param name="x">The X coordinate.</param>
    /// <param name="y">The Y coordinate.</param>
    public void Attach(float x, float y)
    {
        // X is set first, so if Y throws, X has already moved.
        X = x; Y = y;
    }

    /// <summary>
    /// Rarely used - if some external change has been made to this annotation, then this could be called to force chart refreshing.
    /// </summary>
    public virtual void Refresh()
    {
        if( _annotations != null )
           _annotations.Refresh( this );
    }

    /// <summary>
    /// Field order here must match Load exactly: border, x, y, width, height, ARGB fill, then, from
    /// version 6, four placeholder floats.
    /// </summary>
    internal virtual void Save(BinaryWriter writer, short version)
    {
        _border.Save(writer, version);
        writer.Write(_x);
        writer.Write(_y);
        writer.Write(_width);
        writer.Write(_height);
        writer.Write(Color.ToArgb());

        // now(v.9) this field is obsolete, its read/write frozen until rpx version change (v5 -> v6)
        RectangleF bounds = RectangleF.Empty;
        // Writes four placeholder floats only to keep the binary layout stable; readers skip them.
        if (version >= 6)
        {
            writer.Write(bounds.X);
            writer.Write(bounds.Y);
            writer.Write(bounds.Width);
            writer.Write(bounds.Height);
        }
    }

    internal virtual void Load(BinaryReader reader, short version)
    {
        // Geometry is assigned to the fields directly, bypassing the positive-value checks and
        // change events; only Color raises a change.
        _border.Load(reader, version);
        _x = reader.ReadSingle();
        _y = reader.ReadSingle();
        _width = reader.ReadSingle();
        _height = reader.ReadSingle();
        Color = ReadColor(reader);

        // The four placeholder floats are only present in version 6 and later, so older streams
        // must not read past the fill color.
        if (version >= 6)
        {
            // now this field is obsolete, its read frozen until rpx version change (v5 -> v6)
            RectangleF bounds = new()
            {
                X = reader.ReadSingle(),
                Y = reader.ReadSingle(),
                Width = reader.ReadSingle(),
                Height = reader.ReadSingle()
            };
        }
    }

    internal static Color ReadColor(BinaryReader binReader)
    {
        var color = Color.FromArgb(binReader.ReadInt32());
        // A stored alpha of 0 is normalized to Color.Transparent whatever the RGB, so such fills
        // compare equal to Transparent after loading.
        if (color.A == 0)     // legacy handling of transparent fills: consider 0 alpha to mean fully transparent fill  
            color = Color.Transparent;
        return color;
    }
}
