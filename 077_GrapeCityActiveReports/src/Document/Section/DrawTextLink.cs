/*
 * Holds a piece of hyperlinked text with its bounds and saves and restores it in one of two binary
 * layouts, chosen by file version. Before version 3 it uses twip coordinates and counted character
 * runs with terminators; from version 3 on it uses float inches and length-prefixed strings. Write
 * emits the base item header first, but Read starts after that header, so the caller must already
 * have consumed it. The constructors join text lines with newlines, and Clone rebuilds the item
 * through them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Core;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Utilities;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents text with a hyperlink drawn on a page.
	/// </summary>
	public sealed class DrawTextLink : CanvasItem, ILinkItem, IBordered
	{
		/// <summary>
		/// _lineCount and m_nTextLen are set only by the pre-version-3 branches of Read and Write.
		/// ToString shows them, so they stay zero until one of those branches runs.
		/// </summary>
		private short _lineCount;
		private short m_nTextLen;
		private string _strText;
		/// <summary>
		/// The joined fallback lines replace _strText only when writing the pre-version-3 layout;
		/// the version 3 layout writes _strText.
		/// </summary>
		private readonly string _strTextFallback;
		private RectangleF _bounds;
		private string _title;
		private string _link;

		/// <summary>
		/// Constructor used for reconstruction from a binary reader
		/// </summary>
		private DrawTextLink() : base(CanvasType.DrawTextLink)
		{
		}

		/// <summary>
		/// Initialize the text draw
		/// </summary>
		/// <param name="astrText">Text lines</param>
		/// <param name="bounds">Size and location of the text</param>
		/// <param name="link">Link target</param>
		/// <param name="astrTextFallback">Fallback text lines</param>
		internal DrawTextLink(string[] astrText, RectangleF bounds, string link, string[] astrTextFallback) : base(CanvasType.DrawTextLink)
		{
			_bounds = bounds;
			// A single line is kept as is. Otherwise, {"ab","cd"} becomes "ab\ncd". A null array
			// throws here.
			if (astrText.Length == 1)
			{
				_strText = astrText[0];
			}
			else
			{
				StringBuilder textB = new StringBuilder();
				for (int i = 0; i < astrText.Length; i++)
				{
					if (i != astrText.Length - 1)
						textB.AppendFormat("{0}\n", astrText[i]);
					else
						textB.AppendFormat("{0}", astrText[i]);
				}

				_strText = textB.ToString();
			}
			
			// Title is captured once here from the joined text.
			_title = _strText;
			_link = link;
			if (astrTextFallback != null)
			{
				StringBuilder textFB = new StringBuilder();
				for (int i = 0; i < astrTextFallback.Length; i++)
				{
					if (i != astrTextFallback.Length - 1)
						textFB.AppendFormat("{0}\n", astrTextFallback[i]);
					else
						textFB.AppendFormat("{0}", astrTextFallback[i]);
				}
				_strTextFallback = textFB.ToString();
			}
		}

		internal DrawTextLink(string[] astrText, RectangleF bounds, string link)
			: this(astrText, bounds, link, null)
		{
		}

		/// <summary>
		/// Creates a clone
		/// </summary>
		public override CanvasItem Clone()
		{
			// The joined text is passed as a one-element array, so the constructor keeps it
			// unchanged, including its newlines.
			if (_strTextFallback != null)
				return new DrawTextLink(new string[] { _strText }, _bounds, _link, new string[] { _strTextFallback });
			return new DrawTextLink(new string[] { _strText }, _bounds, _link);
		}

		public override string ToString()
		{
			return string.Format("DrawTextLink LineCount: {0} TextLen: {1} Text: {2}", _lineCount, m_nTextLen, DrawText.QuoteString(_strText));
		}

		/// <summary>
		/// Static convenience method to create an object of the correct type, then pass it the binary reader for reconstruction
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static DrawTextLink CreateRead(BinaryReader reader, short fileVersion)
		{
			DrawTextLink drawTextLink = new DrawTextLink();
			drawTextLink.Read(reader, fileVersion);
			return drawTextLink;
		}

		/// <summary>
		/// Reconstructs the object from the binary reader
		/// </summary>
		internal override void Read(BinaryReader reader, short fileVersion)
		{
			if (fileVersion < 3)
			{
				float x, y, w, h;
				char[] acDataTemp;
				StringBuilder stringTextBuilder;
				int nLen;
				reader.ReadUInt16();
				x = Globals.TwipsToInchesX(reader.ReadInt32());
				y = Globals.TwipsToInchesY(reader.ReadInt32());
				w = Globals.TwipsToInchesX(reader.ReadInt32());
				h = Globals.TwipsToInchesY(reader.ReadInt32());
				_bounds = new RectangleF(x, y, w, h);
				_lineCount = reader.ReadInt16();
				m_nTextLen = reader.ReadInt16();
				// A line count of zero marks single-line text, whose length field counts one
				// terminator. That is why only length minus one characters are read.
				if (_lineCount == 0)
				{
					acDataTemp = reader.ReadChars(m_nTextLen - 1);
					_strText = new string(acDataTemp);
				}
				else
				{
					stringTextBuilder = new StringBuilder();
					// Each line carries its own Int16 length. The lines are rejoined with '\n' to
					// match what the constructor builds.
					for (int i = 0; i < _lineCount; i++)
					{
						nLen = reader.ReadInt16();
						acDataTemp = reader.ReadChars(nLen);
						if (i == 0)
							stringTextBuilder.AppendFormat("{0}", new string(acDataTemp));
						else
							stringTextBuilder.AppendFormat("\n{0}", new string(acDataTemp));
					}
					_strText = stringTextBuilder.ToString();
				}
				// Consumes the terminator that Write emits after the text data.
				reader.ReadChar();
				// The link length field written by Write counts a terminator, so this read takes
				// the link characters plus that terminator.
				m_nTextLen = reader.ReadInt16();
				acDataTemp = reader.ReadChars(m_nTextLen);
				_link = new string(acDataTemp);
			}
			else
			{
				var x = reader.ReadSingle();
				var y = reader.ReadSingle();
				var w = reader.ReadSingle();
				var h = reader.ReadSingle();
				_strText = reader.ReadString();
				_link = reader.ReadString();
				_bounds = new RectangleF(x, y, w, h);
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
				writer.Write((short)0);
				writer.Write(Globals.InchesToTwipsX(_bounds.X));
				writer.Write(Globals.InchesToTwipsY(_bounds.Y));
				writer.Write(Globals.InchesToTwipsX(_bounds.Width));
				writer.Write(Globals.InchesToTwipsY(_bounds.Height));
				// Text is split back into lines because this layout stores each line separately.
				var strTexts = _strTextFallback != null ? _strTextFallback.Split('\n') : _strText.Split('\n');
				_lineCount = (short)strTexts.Length;
				// A single line is written with a count of 0 and a length of Length+1, which
				// Read's zero-count branch undoes.
				if (1 == _lineCount)
				{
					_lineCount--;
					writer.Write(_lineCount);
					writer.Write((short)(strTexts[0].Length + 1));
					writer.Write(strTexts[0].ToCharArray());
					writer.Write((short)0);
				}
				else
				{
					writer.Write(_lineCount);
					m_nTextLen = 0;
					for (int i = 0; i < _lineCount; i++)
						m_nTextLen += (short)strTexts[i].Length;
					// The total is the sum of the line lengths plus lineCount+1. For example,
					// "ab\ncde" gives 2+3+3 = 8.
					m_nTextLen += (short)(_lineCount + 1);
					writer.Write(m_nTextLen);
					for (int i = 0; i < _lineCount; i++)
					{
						writer.Write((short)strTexts[i].Length);
						writer.Write(strTexts[i].ToCharArray());
					}
					writer.Write((short)0);
				}

				// The link length includes a terminator, followed by the characters and a zero
				// Int16.
				writer.Write((short)(_link.Length + 1));
				writer.Write(_link.ToCharArray());
				writer.Write((short)0);
			}
			else
			{
				// Here the bounds stay in inches as floats, and the strings are written with
				// BinaryWriter's length prefix.
				writer.Write(_bounds.X);
				writer.Write(_bounds.Y);
				writer.Write(_bounds.Width);
				writer.Write(_bounds.Height);
				writer.Write(_strText);
				writer.Write(_link);
			}
		}

		/// <summary>
		/// override the page offset.
		/// </summary>
		public override float PageOffset()
		{
			return _bounds.Top;
		}

		internal override bool IsTextSearchable
		{
			get { return true; }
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
				// In reverse, searching starts at the last character, so empty text yields an
				// offset of -1.
				this.SearchOffset = this.TextToSearch.Length - 1;
			}
		}

		/// <summary>
		/// Gets the text drawn
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string Text
		{
			get { return _strText; }
		}
		/// <summary>
		/// The size and location of the text drawn
		/// </summary>
		public RectangleF Bounds
		{
			get { return _bounds; }
		}
		/// <summary>
		/// Gets the link
		/// </summary>
		public string Link { get { return LinkProcessor.ProcessLink(_link); } }
		/// <summary>
		/// Gets the title
		/// </summary>
		public string Title { get { return _title; } }
	}
}
