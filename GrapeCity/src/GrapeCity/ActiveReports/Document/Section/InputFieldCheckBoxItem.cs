using System;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents the InputFieldCheckBox render cannvas item.
	/// </summary>
	public sealed class InputFieldCheckBoxItem : InputFieldItem
	{
		private InputFieldCheckBoxItem()
			: base(CanvasType.InputFieldCheckBox)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="InputFieldCheckBoxItem"/> class.
		/// </summary>
		/// <param name="bounds">Location and size of this object.</param>
		/// <param name="fieldName">Name of the field.</param>
		/// <param name="readOnly">Indicates whether field is read-only.</param>
		/// <param name="required">Indicates whether this field must be filled-in prior to submission.</param>
		/// <param name="borderStyle">Indicates border style of this field.</param>
		/// <param name="borderWidth">Indicates border width of this field.</param>
		/// <param name="borderColor">Indicates border color of this field.</param>
		/// <param name="checked">Indicates whether field is in checked state.</param>
		/// <param name="checkSize">Indicates check size.</param>
		/// <param name="checkStyle">Indicates check style.</param>
		public InputFieldCheckBoxItem(RectangleF bounds, string fieldName, bool readOnly, bool required, InputBorderStyle borderStyle, float borderWidth, Color borderColor, bool @checked, float checkSize, InputCheckStyle checkStyle)
			: base(CanvasType.InputFieldCheckBox, bounds, fieldName, readOnly, required, borderStyle, borderWidth, borderColor)
		{
			Checked = @checked;
			CheckSize = checkSize;
			CheckStyle = checkStyle;
		}

		internal static InputFieldItem CreateRead(BinaryReader reader, short fileVersion)
		{
			var item = new InputFieldCheckBoxItem();
			item.Read(reader, fileVersion);
			return item;
		}

		internal override void Read(BinaryReader reader, short fileVersion)
		{
			base.Read(reader, fileVersion);
			Checked = reader.ReadBoolean();
			CheckSize = reader.ReadSingle();
			CheckStyle = (InputCheckStyle)reader.ReadInt32();
		}

		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);
			writer.Write(Checked);
			writer.Write(CheckSize);
			writer.Write((int)CheckStyle);
		}

		/// <summary>
		/// Returns a copy of the <see cref="InputFieldCheckBoxItem"/>.
		/// </summary>
		/// <returns>A <see cref="CanvasItem"/> that is a clone of this item.</returns>
		public override CanvasItem Clone()
		{
			return new InputFieldCheckBoxItem(Bounds, FieldName, ReadOnly, Required, BorderStyle, BorderWidth, BorderColor, Checked, CheckSize, CheckStyle);
		}

		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns>String representation of this item.</returns>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "InputFieldCheckBoxItem Left: {0:0.0000} Top: {1:0.0000} Width: {2:0.0000} Height: {3:0.0000} Checked: {4}", Left, Top, Width, Height, Checked);
		}

		/// <summary>
		/// Indicates whether field is in checked state.
		/// </summary>
		public bool Checked { get; private set; }

		/// <summary>
		/// Indicates check size.
		/// </summary>
		public float CheckSize { get; private set; }

		/// <summary>
		/// Indicates check style.
		/// </summary>
		public InputCheckStyle CheckStyle { get; private set; }
	}
}
