using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents the InputFieldText render cannvas item.
	/// </summary>
	public sealed class InputFieldTextItem : InputFieldItem
	{
		private InputFieldTextItem()
			: base(CanvasType.InputFieldText)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="InputFieldTextItem"/> class.
		/// </summary>
		/// <param name="bounds">Location and size of this object.</param>
		/// <param name="fieldName">Name of the field.</param>
		/// <param name="readOnly">Indicates whether field is read-only.</param>
		/// <param name="required">Indicates whether this field must be filled-in prior to submission.</param>
		/// <param name="borderStyle">Indicates border style of this field.</param>
		/// <param name="borderWidth">Indicates border width of this field.</param>
		/// <param name="borderColor">Indicates border color of this field.</param>
		/// <param name="maxLength">Maximum allowed length of the text to be entered into the field.</param>
		/// <param name="multiline">Indicates whether field has multi-line design.</param>
		/// <param name="password">Indicates whether this field should obscure its input.</param>
		/// <param name="spellCheck">Indicates whether the text entered in this field should be checked for spelling errors.</param>
		/// <param name="alignment">Indicates horizontal alignment of the text in the field.</param>
		/// <param name="textArray">The text which is entered into the field.</param>
		public InputFieldTextItem(RectangleF bounds, string fieldName, bool readOnly, bool required, InputBorderStyle borderStyle, float borderWidth, Color borderColor, int maxLength, bool multiline, bool password, bool spellCheck, InputTextAlign alignment, string[] textArray)
			: base(CanvasType.InputFieldText, bounds, fieldName, readOnly, required, borderStyle, borderWidth, borderColor)
		{
			MaxLength = maxLength;
			Multiline = multiline;
			Password = password;
			SpellCheck = spellCheck;
			Alignment = alignment;
			Text = MakeText(textArray);
		}

		private static string MakeText(string[] textArray)
		{
			var sb = new StringBuilder();
			if (textArray != null)
			{
				for (int ln = textArray.Length, i = 0; i < ln; i++)
				{
					var s = textArray[i];
					if (s != null)
					{
						if (i != ln - 1)
						{
							sb.Append(s);
							sb.Append("\n");
						}
						else
						{
							sb.Append(s);
						}
					}
				}
			}
			return string.Intern(sb.ToString());
		}

		internal static InputFieldItem CreateRead(BinaryReader reader, short fileVersion)
		{
			var item = new InputFieldTextItem();
			item.Read(reader, fileVersion);
			return item;
		}

		internal override void Read(BinaryReader reader, short fileVersion)
		{
			base.Read(reader, fileVersion);
			MaxLength = reader.ReadInt32();
			Multiline = reader.ReadBoolean();
			Password = reader.ReadBoolean();
			SpellCheck = reader.ReadBoolean();
			Alignment = (InputTextAlign)reader.ReadInt32();
			Text = reader.ReadString();
		}

		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);
			writer.Write(MaxLength);
			writer.Write(Multiline);
			writer.Write(Password);
			writer.Write(SpellCheck);
			writer.Write((int)Alignment);
			writer.Write(Text);
		}

		/// <summary>
		/// Returns a copy of the <see cref="InputFieldTextItem"/>.
		/// </summary>
		/// <returns>A <see cref="CanvasItem"/> that is a clone of this item.</returns>
		public override CanvasItem Clone()
		{
			return new InputFieldTextItem(Bounds, FieldName, ReadOnly, Required, BorderStyle, BorderWidth, BorderColor, MaxLength, Multiline, Password, SpellCheck, Alignment, new[] { Text });
		}

		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns>String representation of this item.</returns>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "InputFieldTextItem Left: {0:0.0000} Top: {1:0.0000} Width: {2:0.0000} Height: {3:0.0000} Text: {4}", Left, Top, Width, Height, DrawText.QuoteString(Text));
		}

		/// <summary>
		/// Gets the maximum allowed length of the text to be entered into the field.
		/// </summary>
		public int MaxLength { get; private set; }

		/// <summary>
		/// Indicates whether field has multi-line design.
		/// </summary>
		public bool Multiline { get; private set; }

		/// <summary>
		/// Indicates whether this field should obscure its input.
		/// </summary>
		public bool Password { get; private set; }

		/// <summary>
		/// Indicates whether the text entered in this field should be checked for spelling errors.
		/// </summary>
		public bool SpellCheck { get; private set; }

		/// <summary>
		/// Indicates horizontal alignment of the text in this field.
		/// </summary>
		public InputTextAlign Alignment { get; private set; }

		/// <summary>
		/// Gets the text which is entered into field.
		/// </summary>
		public string Text { get; private set; }
	}
}
