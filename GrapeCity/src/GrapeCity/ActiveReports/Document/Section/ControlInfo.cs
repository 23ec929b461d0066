using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents the ControlInfo render canvas item. Marks the start of a group of rendering commands that form a specific control.
	/// </summary>
	public class ControlInfo : CanvasItem
	{
		private ControlType type;
		private RectangleF bounds = RectangleF.Empty;
		private string name = string.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlInfo"/> class.
		/// </summary>
		public ControlInfo() : base(CanvasType.ControlInfo)
		{
			type = ControlType.Label;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlInfo"/> class.
		/// </summary>
		/// <param name="type">Type of control.</param>
		/// <param name="name">Name of control.</param>
		/// <param name="bounds">Bounds of control.</param>
		public ControlInfo(ControlType type, string name, RectangleF bounds) : base(CanvasType.ControlInfo)
		{
			this.type = type;
			this.bounds = bounds;
			this.name = name;
		}

		/// <summary>
		/// Gets the type of item.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ControlType ControlType
		{
			get { return type; }
		}

		/// <summary>
		/// Gets the name of item.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Gets the bounds of item.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RectangleF Bounds
		{
			get { return bounds; }
		}

		/// <summary>
		/// Returns a copy of the <see cref="ControlInfo"/>.
		/// </summary>
		/// <returns>A <see cref="CanvasItem"/> that is a clone of this item.</returns>
		public override CanvasItem Clone()
		{
			return new ControlInfo(type, name, bounds);
		}

		/// <summary>
		/// Returns a string representation of this object;
		/// </summary>
		/// <returns>String representation of this item.</returns>
		public override string ToString()
		{
			return string.Format("{0} Control Type: {1} Name: {2}", base.ToString(), type.ToString(), name);
		}

		#region Serialization

		/// <summary>
		/// Creates and loads data from document using binary reader.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="fileVersion"></param>
		/// <returns></returns>
		internal static ControlInfo CreateRead(BinaryReader reader, short fileVersion)
		{
			var info = new ControlInfo();
			info.Read(reader, fileVersion);
			return info;
		}

		/// <summary>
		/// Loads data from document using binary reader.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="fileVersion"></param>
		internal override void Read(BinaryReader reader, short fileVersion)
		{
			type = (ControlType)reader.ReadInt16();
			name = reader.ReadString();
			bounds.X = reader.ReadSingle();
			bounds.Y = reader.ReadSingle();
			bounds.Width = reader.ReadSingle();
			bounds.Height = reader.ReadSingle();
		}

		/// <summary>
		/// Saves data to the document using binary writer.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="fileVersion"></param>
		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);
			writer.Write((short)type);
			writer.Write(name);
			writer.Write(bounds.X);
			writer.Write(bounds.Y);
			writer.Write(bounds.Width);
			writer.Write(bounds.Height);
		}

		#endregion Serialization
	}
}
