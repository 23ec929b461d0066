using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Core.Document.Support;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using StringFormat = GrapeCity.ActiveReports.Document.Drawing.StringFormat;
using StringAlignment = GrapeCity.ActiveReports.Document.Drawing.StringAlignment;

namespace GrapeCity.ActiveReports.Document.Section.Annotations
{
	/// <summary>
	/// Provides a base class for the annotation that contain a string.
	/// </summary>
	[ToolboxItem(false), ResourceDescription("Desc_AnnotationText")]
	public abstract class AnnotationBaseText : Annotation
	{
		#region Variables
		/// <summary>
		/// Holds the string of text to display in the annotation.
		/// </summary>
		/// <value>The text		of the annotation.</value>
		private string _text;
		/// <summary>
		/// Text font for this annotation
		/// </summary>
		/// <value>Default is Arial, 12pt.</value>
		private Font _font;
		/// <summary>
		/// Color of the text in this annotation.
		/// </summary>
		/// <value>Default is black.</value>
		private Color _textColor = Color.Black;
		/// <summary>
		/// Format order of the text based on an enumerated <c>StringAlignment</c>.
		/// </summary>
		/// <value>Defaults to near (left / top)</value>
		private readonly StringFormat _format = new StringFormat();
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the AnnotationText class with a border size of 1 inch.
		/// </summary>
		public AnnotationBaseText() : base(new BorderRectangle())
		{
			// Starts empty rather than null, so Save can write the text even when it was never
			// set.
			_text = string.Empty;
			_font = new Font("Arial", 12);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the text contents of the annotation.
		/// </summary>
		/// <value>Text to be displayed in in the annotation.</value>
		[Category("Data")]
		public string Text
		{
			get { return _text; }
			set
			{
				// string.Equals treats null and empty as different, so switching between them
				// raises Text.
				if (!string.Equals(_text, value))
				{
					_text = value;
					OnPropertyChanged("Text");
				}
			}
		}

		/// <summary>
		/// Gets or sets the font for the text in the annotation.
		/// </summary>
		/// <value>The text</value>
		[Category("Appearance")]
		public Font Font
		{
			get { return _font; }
			set
			{
				if (_font != value)
				{
					_font = value;
					OnPropertyChanged("Font");
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the text in the annotation.
		/// </summary>
		[Category("Appearance"), Label("Text color")]
		public Color TextColor
		{
			get { return _textColor; }
			set
			{
				if (_textColor != value)
				{
					_textColor = value;
					OnPropertyChanged("TextColor");
				}
			}
		}

		/// <summary>
		/// Gets or sets the text alignment.
		/// </summary>
		[Category("Appearance")]
		public StringAlignment Alignment
		{
			get { return _format.Alignment; }
			set
			{
				if (_format.Alignment != value)
				{
					_format.Alignment = value;
					OnPropertyChanged("Alignment");
				}
			}
		}

		/// <summary>
		/// Gets or sets the row text alignment.
		/// </summary>
		[Category("Appearance"), Label("Line aligment")]
		public StringAlignment LineAligment
		{
			get { return _format.LineAlignment; }
			set
			{
				if (_format.LineAlignment != value)
				{
					_format.LineAlignment = value;
					OnPropertyChanged("LineAligment");
				}
			}
		}

		/// <summary>
		/// Gets the annotation's justification properties
		/// </summary>
		[Browsable(false)]
		public StringFormat Format
		{
			get { return _format; }
		}
		#endregion

		#region Save and Load
		internal override void Save(BinaryWriter writer, short version)
		{
			base.Save(writer, version);
			writer.Write(_text ?? string.Empty);
			// The font is saved through a FontRecord so Load can rebuild it with ToFont.
			FontRecord fontData = new FontRecord(_font);
			fontData.Save(writer, version);
			// The color is written as ARGB and read back with ReadColor; alignment follows as two
			// Int32 values.
			writer.Write(_textColor.ToArgb());
			writer.Write((int)_format.Alignment);
			writer.Write((int)_format.LineAlignment);
		}

		internal override void Load(BinaryReader reader, short version)
		{
			base.Load(reader, version);
			// This order must stay in step with Save: text, font record, color, Alignment,
			// LineAlignment.
			_text = reader.ReadString();
			FontRecord fontData = FontRecord.Load(reader, version);
			_font = fontData.ToFont();
			_textColor = ReadColor(reader);
			_format.Alignment = (StringAlignment)reader.ReadInt32();
			_format.LineAlignment = (StringAlignment)reader.ReadInt32();
		}
		#endregion
	}
}
