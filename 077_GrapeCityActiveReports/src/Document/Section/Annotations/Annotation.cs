using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi;
using GrapeCity.ActiveReports.Core.Document.Utilities;

namespace GrapeCity.ActiveReports.Document.Section.Annotations
{
	/// <summary>
	///    Represents an annotation.
	/// </summary>
	[ToolboxItem(false)]
	public class Annotation : Component
	{
		/// <summary>
		///    Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		internal AnnotationCollection _annotations;
		private readonly Border _border;
		private float _x;
		private float _y;
		private float _width;
		private float _height;
		private Color _fillColor;

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RectangleF PageRectangle => _annotations.PageRect;

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object Renderer { get; set; }

		/// <summary>
		///    Represents an annotation.
		/// </summary>
		public Annotation(Border border)
		{
			_width = 1;
			_height = 1;
			// New annotations start as a light gray fill with alpha 150, so page content
			// underneath stays visible through the shape.
			_fillColor = Color.FromArgb(150, 224, 224, 224);
			_border = border;
			// Any change inside the border is re-raised as a change of this annotation's Border
			// property, so listeners on the annotation alone still see it.
			_border.PropertyChanged += (sender, args) => OnPropertyChanged(nameof(Border));
		}

		/// <summary>
		///    Triggers the PropertyChanged event.
		/// </summary>
		/// <param name="name">The attribute that is changed.</param>
		protected void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		///    Gets the border of the annotation.
		/// </summary>
		[Category("Appearance")]
		public virtual Border Border => _border;

		/// <summary>
		///    Gets or sets the width of the annotation.
		/// </summary>
		/// <returns>
		///    The width in inches.
		/// </returns>
		[Category("Layout")]
		public virtual float Width
		{
			get { return _width; }
			set
			{
				// Zero and negative sizes are rejected, so Bounds always has a positive width and
				// height when set through this property.
				if (value <= 0)
				{
					throw new ArgumentException();
				}

				if (_width != value)
				{
					_width = value;
					// The border keeps its own copy of the bounds, so every geometry setter has to
					// push the new rectangle to it before raising the change.
					Border.Bounds = Bounds;
					OnPropertyChanged(nameof(Width));
				}
			}
		}

		/// <summary>
		///    Gets or sets the height of the annotation.
		/// </summary>
		/// <returns>
		///    The height in inches.
		/// </returns>
		[Category("Layout")]
		public float Height
		{
			get { return _height; }
			set
			{
				if (value <= 0)
				{
					throw new ArgumentException();
				}

				if (_height != value)
				{
					_height = value;
					Border.Bounds = Bounds;
					OnPropertyChanged(nameof(Height));
				}
			}
		}

		/// <summary>
		///			Gets or sets the background color of the object.
		/// </summary>
		/// <value>The background color of the object.</value>
		[Category("Appearance")]
		public virtual Color Color
		{
			get
			{
				return _fillColor;
			}
			set
			{
				if (_fillColor != value)
				{
					_fillColor = value;
					OnPropertyChanged(nameof(Color));
				}
			}
		}

		/// <summary>
		///			Gets or sets the transparent value of the object's background color.
		/// </summary>
		/// <value>The transparent value of the object's background color.Value from 0 to 255.</value>
		[Category("Appearance")]
		[DescriptionResource("Desc_Annotation_Alpha")]
		public virtual int Alpha
		{
			get
			{
				return _fillColor.A;
			}
			set
			{
				// Out-of-range input is clamped to 0..255 rather than rejected: 300 becomes 255
				// and -5 becomes 0. The RGB part of the fill is kept.
				Color = Color.FromArgb(Math.Max(Math.Min(value, 255), 0), _fillColor.R, _fillColor.G, _fillColor.B);
				// Setting Color above already raises Color when the value differs; Alpha is raised
				// every time, even when nothing changed.
				OnPropertyChanged(nameof(Alpha));
			}
		}

		/// <summary>
		///    Gets or sets the X value.
		/// </summary>
		/// <returns>The X value in inches.</returns>
		public float X
		{
			get { return _x; }
			set
			{
				// Zero is rejected as well, so an annotation cannot be placed exactly on the left
				// or top edge through X or Y.
				if (value <= 0)
				{
					throw new ArgumentException();
				}

				if (_x != value)
				{
					_x = value;
					Border.Bounds = Bounds;
					OnPropertyChanged(nameof(X));
				}
			}
		}

		/// <summary>
		///    Gets or sets the Y value.
		/// </summary>
		/// <returns>The Y value in inches.</returns>
		public float Y
		{
			get { return _y; }
			set
			{
				if (value <= 0)
				{
					throw new ArgumentException();
				}

				if (_y != value)
				{
					_y = value;
					Border.Bounds = Bounds;
					OnPropertyChanged(nameof(Y));
				}
			}
		}

		/// <summary>
		///    Gets the AnnotationCollection.
		/// </summary>
		protected AnnotationCollection Annotations => _annotations;

		/// <summary>
		///    Gets or sets the bounds in inches.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RectangleF Bounds
		{
			get { return new(_x, _y, _width, _height); }
			set
			{
				// Unlike the single setters, this one does no range check and raises the event
				// even when the rectangle is unchanged.
				_x = value.X;
				_y = value.Y;
				_width = value.Width;
				_height = value.Height;
				Border.Bounds = Bounds;
				OnPropertyChanged(nameof(Bounds));
			}
		}

		/// <summary>
		///    Sticks the annotation to the designated location of the section.
		/// </summary>
		/// <param name="x">The X value.</param>
		/// <param name="y">The Y value.</param>
		public void Attach(float x, float y)
		{
			X = x;
			Y = y;
		}

		/// <summary>
		///    Refreshes the annotation in the location it is currently on.
		/// </summary>
		public virtual void Refresh()
		{
			if (_annotations != null)
			{
				_annotations.Refresh(this);
			}
		}

		internal virtual void Save(BinaryWriter writer, short version)
		{
			_border.Save(writer, version);
			writer.Write(_x);
			writer.Write(_y);
			writer.Write(_width);
			writer.Write(_height);
			// The fill is written as one ARGB integer, so the alpha set through Alpha is kept in
			// the file.
			writer.Write(Color.ToArgb());

			// Clip bounds are not serializing, because this property is not used
			// No need to save - empty structure value
			RectangleF clipBounds = RectangleF.Empty;
			// Four empty floats are still written so the layout matches what Load reads for
			// version 6 and later.
			writer.Write(clipBounds.X);
			writer.Write(clipBounds.Y);
			writer.Write(clipBounds.Width);
			writer.Write(clipBounds.Height);
		}

		internal virtual void Load(BinaryReader reader, short version)
		{
			// The read order must match Save exactly: border, then x, y, width, height, then
			// color. The fields are set directly, so loaded values skip the positive-value checks.
			_border.Load(reader, version);
			_x = reader.ReadSingle();
			_y = reader.ReadSingle();
			_width = reader.ReadSingle();
			_height = reader.ReadSingle();
			Color = ReadColor(reader);

			// Clip bounds are not serializing, because this property is not used
			if (version < 6)
			{
				return;
			}
			// These values are read only to advance the stream and are then discarded.
			var clipBounds = new RectangleF();
			clipBounds.X = reader.ReadSingle();
			clipBounds.Y = reader.ReadSingle();
			clipBounds.Width = reader.ReadSingle();
			clipBounds.Height = reader.ReadSingle();
		}

		internal static Color ReadColor(BinaryReader binReader)
		{
			Color color = Color.FromArgb(binReader.ReadInt32());
			// Any color with alpha 0 is normalized to Color.Transparent, whatever its RGB values
			// were.
			return color.A == 0 ? Color.Transparent : color;
		}
	}
}
