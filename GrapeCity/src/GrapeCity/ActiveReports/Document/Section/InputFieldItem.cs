using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents the abstract base input field render cannvas item.
	/// </summary>
	public abstract class InputFieldItem : CanvasItem, IBordered
	{
		/// <summary>
		/// Initializes a new instance of <see cref="InputFieldItem"/> class.
		/// </summary>
		/// <param name="type">Item type.</param>
		protected InputFieldItem(CanvasType type)
			: base(type)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="InputFieldItem"/> class.
		/// </summary>
		/// <param name="type">Item type.</param>
		/// <param name="bounds">Location and size of this object.</param>
		/// <param name="fieldName">Name of the field.</param>
		/// <param name="readOnly">Indicates whether field is read-only.</param>
		/// <param name="required">Indicates whether this field must be filled-in prior to submission.</param>
		/// <param name="borderStyle">Indicates border style of this field.</param>
		/// <param name="borderWidth">Indicates border width of this field.</param>
		/// <param name="borderColor">Indicates border color of this field.</param>
		protected InputFieldItem(CanvasType type, RectangleF bounds, string fieldName, bool readOnly, bool required, InputBorderStyle borderStyle, float borderWidth, Color borderColor)
			: base(type)
		{
			Left = bounds.X;
			Top = bounds.Y;
			Width = bounds.Width;
			Height = bounds.Height;
			FieldName = fieldName;
			ReadOnly = readOnly;
			Required = required;
			BorderStyle = borderStyle;
			BorderWidth = borderWidth;
			BorderColor = borderColor;
		}

		internal override void Read(BinaryReader reader, short fileVersion)
		{
			Left = reader.ReadSingle();
			Top = reader.ReadSingle();
			Width = reader.ReadSingle();
			Height = reader.ReadSingle();
			FieldName = reader.ReadString();
			ReadOnly = reader.ReadBoolean();
			Required = reader.ReadBoolean();
			BorderStyle = (InputBorderStyle)reader.ReadInt32();
			BorderWidth = reader.ReadSingle();
			var argb = reader.ReadInt32();
			BorderColor = Color.FromArgb(argb);
		}

		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);
			writer.Write(Left);
			writer.Write(Top);
			writer.Write(Width);
			writer.Write(Height);
			writer.Write(FieldName ?? string.Empty);
			writer.Write(ReadOnly);
			writer.Write(Required);
			writer.Write((int)BorderStyle);
			writer.Write(BorderWidth);
			writer.Write(BorderColor.ToArgb());
		}

		/// <summary>
		/// Gets the vertical page offset of this object.
		/// </summary>
		/// <returns>The vertical location of this object.</returns>
		public override float PageOffset()
		{
			return Top;
		}

		/// <summary>
		/// Offsets this object.
		/// </summary>
		/// <param name="x">Amount of horizontal offset.</param>
		/// <param name="y">Amount of vertical offset.</param>
		internal override void Offset(float x, float y)
		{
			Left += x;
			Top += y;
		}

		/// <summary>
		/// Gets the left position of the field.
		/// </summary>
		public float Left { get; private set; }

		/// <summary>
		/// Gets the top position of the field.
		/// </summary>
		public float Top { get; private set; }

		/// <summary>
		/// Gets the width of the field.
		/// </summary>
		public float Width { get; private set; }

		/// <summary>
		/// Gets the height of the field.
		/// </summary>
		public float Height { get; private set; }

		/// <summary>
		/// Gets the bounds of the field.
		/// </summary>
		public RectangleF Bounds { get { return new RectangleF(Left, Top, Width, Height); } }

		/// <summary>
		/// Gets the field name.
		/// </summary>
		public string FieldName { get; private set; }

		/// <summary>
		/// Gets whether field is read-only.
		/// </summary>
		public bool ReadOnly { get; private set; }

		/// <summary>
		/// Gets whether this field must be filled-in prior to submission.
		/// </summary>
		public bool Required { get; private set; }

		/// <summary>
		/// Gets the border style of this object.
		/// </summary>
		public InputBorderStyle BorderStyle { get; private set; }

		/// <summary>
		/// Gets the border width of this object.
		/// </summary>
		public float BorderWidth { get; private set; }

		/// <summary>
		/// Gets the border color of this object.
		/// </summary>
		public Color BorderColor { get; private set; }
	}
}
