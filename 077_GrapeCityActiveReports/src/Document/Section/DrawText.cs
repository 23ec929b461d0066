using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Core;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Utilities;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents text drawn on a page.
	/// </summary>
	public class DrawText : CanvasItem, IBordered
	{
		private float _left;
		private float _top;
		private float _width;
		private float _height;
		private short _dataLen;
		private string _strText;

		/// <summary>
		/// Constructor used for reconstruction from a binary reader
		/// </summary>
		private DrawText() : base(CanvasType.DrawText)
		{
		}

		/// <summary>
		/// Initialize the text draw
		/// </summary>
		/// <param name="text">Text to draw</param>
		/// <param name="left">Left</param>
		/// <param name="top">Top</param>
		/// <param name="width">Width</param>
		/// <param name="height">Height</param>
		internal DrawText(string text, float left, float top, float width, float height)
			: base(CanvasType.DrawText)
		{
			_strText = text;
			_left = left;
			_top = top;
			_width = width;
			_height = height;
		}

		/// <summary>
		/// Creates a clone
		/// </summary>
		public override CanvasItem Clone()
		{
			return new DrawText(_strText, _left, _top, _width, _height);
		}

		public override string ToString()
		{
			return string.Format(
				System.Globalization.CultureInfo.InvariantCulture
				, "DrawText Left: {0:0.0000} Top: {1:0.0000} Width: {2:0.0000} Height: {3:0.0000} Text: {4}",
				this._left, this._top, this._width, this._height, QuoteString(this._strText));
		}

		/// <summary>
		/// Null and empty input are returned unchanged; otherwise CR, LF and double quotes are
		/// escaped so the text fits on one line.
		/// </summary>
		internal static string QuoteString(string inputString)
		{
			if (inputString == null || inputString.Length == 0)
			{
				return inputString;
			}
			return inputString
				.Replace("\r", "\\r")
				.Replace("\n", "\\n")
				.Replace("\"", "\\\"");
		}

		/// <summary>
		/// Static convenience method to create an object of the correct type, then pass it the binary reader for reconstruction
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static DrawText CreateRead(BinaryReader reader, short fileVersion)
		{
			DrawText drawText = new DrawText();
			drawText.Read(reader, fileVersion);
			return drawText;
		}

		/// <summary>
		/// Reconstructs the object from the binary reader
		/// </summary>
		internal override void Read(BinaryReader reader, short fileVersion)
		{
			if (fileVersion < 3)
			{
				// The leading 16-bit word, which Write emits as zero, is skipped.
				reader.ReadInt16();
				_left = Globals.TwipsToInchesX(reader.ReadInt32());
				_top = Globals.TwipsToInchesY(reader.ReadInt32());
				_width = Globals.TwipsToInchesX(reader.ReadInt32());
				_height = Globals.TwipsToInchesY(reader.ReadInt32());
				_dataLen = reader.ReadInt16();
				reader.ReadInt16();
				// _dataLen counts a terminator, so one fewer character is read and the terminator
				// is consumed afterwards; a stored length of 0 would pass -1 to ReadChars.
				char[] acDataTemp = reader.ReadChars(_dataLen - 1);
				_strText = new string(acDataTemp);
				reader.ReadChar();
			}
			else
			{
				_left = reader.ReadSingle();
				_top = reader.ReadSingle();
				_width = reader.ReadSingle();
				_height = reader.ReadSingle();
				_strText = reader.ReadString();
			}
		}

		/// <summary>
		/// The overridden method will prepare the binary writer
		/// to save the object in a sequence by the binary reader.
		/// </summary>
		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);

			if (fileVersion < 3)
			{
				short temp = (short)0;
				writer.Write(temp);
				writer.Write(Globals.InchesToTwipsX((float)_left));
				writer.Write(Globals.InchesToTwipsY((float)_top));
				writer.Write(Globals.InchesToTwipsX((float)_width));
				writer.Write(Globals.InchesToTwipsY((float)_height));
				// The length written is the character count plus one for the terminator, and it
				// must fit in a short.
				short dataLen = (short)(_strText.Length + 1);
				writer.Write(dataLen);
				writer.Write(temp);
				writer.Write(_strText.ToCharArray());
				writer.Write(temp);
			}
			else
			{
				writer.Write(_left);
				writer.Write(_top);
				writer.Write(_width);
				writer.Write(_height);
				writer.Write(_strText);
			}
		}

		/// <summary>
		/// override the page offset.
		/// </summary>
		public override float PageOffset()
		{
			return _top;
		}

		internal override bool IsTextSearchable
		{
			get { return true; }
		}

		internal override void Offset(float x, float y)
		{
			// Only the position moves; the width and height stay the same.
			_left += x;
			_top += y;
		}

		internal override void SearchInit(bool reverse)
		{
			this.TextToSearch = _strText;
			if (!reverse)
			{
				this.SearchOffset = 0;
			}
			else
			{
				// Empty text gives a reverse offset of -1.
				this.SearchOffset = _strText.Length - 1;
			}
		}

		/// <summary>
		/// The string to be drawn
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string Text
		{
			get { return _strText; }
		}
		/// <summary>
		/// Gets the size and location of the text drawn
		/// </summary>
		public RectangleF Bounds
		{ get { return new RectangleF(_left, _top, _width, _height); } }

	}
}
