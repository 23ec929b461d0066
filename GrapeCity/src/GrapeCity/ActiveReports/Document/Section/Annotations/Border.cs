using System.ComponentModel;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Document.Section.Annotations
{
	/// <summary>
	/// Provides functionality to Box shapes for drawing on a reports.
	/// </summary>
	[ToolboxItem(false)]
	[TypeConverter(typeof(ActiveReports.Document.Section.Annotations.BorderConverter))]
	public abstract class Border
	{
		#region events (internal use)
		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region Variables
		/// <summary>
		/// Black is the default; AnnotationLine overrides it with transparent.
		/// </summary>
		private Color _color = Color.Black;
		private RectangleF _bounds;
		#endregion
		#region Properties
		/// <summary>
		/// Gets or sets the color of the border.
		/// </summary>
		/// <value>Border color</value>
		[Category("Appearance")]
		public Color Color
		{
			get { return _color; }
			set
			{
				if (_color != value)
				{
					_color = value;
					OnPropertyChanged("Color");
				}
			}
		}

		/// <summary>
		/// Gets or sets the bounds of the Border
		/// </summary>
		[Browsable(false)]
		public RectangleF Bounds
		{
			get { return _bounds; }
			// The bounds change without raising PropertyChanged, unlike Color.
			set { _bounds = value; }
		}
		#endregion
		#region functions (internal use)
		#region Save and Load
		/// <summary>
		/// Writes ARGB color, then X, Y, Width and Height as singles; Load reads them in the same
		/// order.
		/// </summary>
		internal void Save(BinaryWriter writer, short version)
		{
			writer.Write(_color.ToArgb());
			writer.Write(_bounds.X);
			writer.Write(_bounds.Y);
			writer.Write(_bounds.Width);
			writer.Write(_bounds.Height);
		}

		internal void Load(BinaryReader reader, short version)
		{
			_color = Annotation.ReadColor(reader);
			_bounds.X = reader.ReadSingle();
			_bounds.Y = reader.ReadSingle();
			_bounds.Width = reader.ReadSingle();
			_bounds.Height = reader.ReadSingle();
		}
		#endregion
		#endregion

		#region commands
		/// <summary>
		/// Raises the Changed event.
		/// </summary>
		/// <param name="propertyName">Name of property</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// The handler is copied to a local so a subscriber removed after the null check cannot
			// cause a null call.
			PropertyChangedEventHandler propChanged = PropertyChanged;
			if (propChanged != null)
				propChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}

	#region class BorderCircle
	/// <summary>
	/// Draws a Circle shape.
	/// </summary>
	[ToolboxItem(false)]
	public class BorderCircle : Border
	{
	}
	#endregion

	#region class BorderRectangle
	/// <summary>
	/// Draws a Rectangle shape.
	/// </summary>
	[ToolboxItem(false)]
	public class BorderRectangle : Border
	{
	}
	#endregion
}
