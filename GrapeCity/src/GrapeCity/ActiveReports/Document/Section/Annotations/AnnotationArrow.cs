using System.ComponentModel;
using System.IO;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Core.Document.Support;

namespace GrapeCity.ActiveReports.Document.Section.Annotations
{
	/// <summary>
	/// Provides functionality that draw an arrow on the report.
	/// </summary>
	[ToolboxItem(false), ResourceDescription("Desc_AnnotationArrow")]
	public sealed class AnnotationArrow : AnnotationText
	{
		/// <summary>
		/// Zero-initialized, so a new arrow uses the first ArrowDirection member until it is set.
		/// </summary>
		private ArrowDirection _direction;

		/// <summary>
		/// Creates a AnnotationArrow with a default border size of 1 inch.
		/// </summary>
		public AnnotationArrow()
		{
		}

		#region Properties

		/// <summary>
		/// Receives or retrieves a value indicating the arrow's direction.
		/// </summary>
		[Category("Appearance"), Label("Arrow direction")]
		public ArrowDirection ArrowDirection
		{
			get { return _direction; }
			set
			{
				if (_direction != value)
				{
					_direction = value;
					OnPropertyChanged("ArrowDirection");
				}
			}
		}
		#endregion
		#region Save and Load
		/// <summary>
		/// Reads the base fields first, then one Int32, mirroring Save; the two must keep the same
		/// order.
		/// </summary>
		internal override void Load(BinaryReader reader, short version)
		{
			base.Load(reader, version);
			// The integer is cast without checking, so an out-of-range value from the stream
			// becomes an undefined enum value.
			_direction = (ArrowDirection)reader.ReadInt32();
		}

		internal override void Save(BinaryWriter writer, short version)
		{
			base.Save(writer, version);
			writer.Write((int)_direction);
		}
		#endregion
	}
}
