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
	/// Represents multi-line text drawn on a page.
	/// </summary>
	public class DrawText2 : CanvasItem, IBordered
	{
		private bool _measureTextHeight;
		private float _left;
		private float _top;
		private float _width;
		private float _height;
		private short _lineCount;
		private short _dataLen;
		private string _strText;
		private string _strInternalSearchText;
		private readonly string _strTextFallback;
		/// <summary>
		/// Constructor used for reconstruction from a binary reader
		/// </summary>
		private DrawText2() : base(CanvasType.DrawText2)
		{
		}

		/// <summary>
		/// Initialize the text draw
		/// </summary>
		/// <param name="textArray">Text Lines to draw</param>
		/// <param name="left">Left</param>
		/// <param name="top">Top</param>
		/// <param name="width">Width</param>
		/// <param name="height">Height</param>
		/// <param name="textArrayFallback">Fallback text lines</param>
		internal DrawText2(string[] textArray, float left, float top, float width, float height, string[] textArrayFallback) : base(CanvasType.DrawText2)
		{
			// Null entries in the array are skipped, while the separators of the other lines are
			// still added.
			StringBuilder combinedText = new StringBuilder();

			if (textArray != null)
			{
				int nLen = textArray.Length;
				for (int i = 0; i < nLen; i++)
				{
					string text = textArray[i];
					if (text != null)
					{
						if (i != nLen - 1)
						{
							combinedText.Append(text);
							combinedText.Append("\n");
						}
						else
						{
							combinedText.Append(text);
						}
					}
				}
			}
			// The joined text is interned, so repeated text on many pages shares one string
			// instance.
			_strText = String.Intern(combinedText.ToString());
			_strInternalSearchText = _strText;
			_left = left;
			_top = top;
			_width = width;
			_height = height;
			if(textArrayFallback!=null)
			{
				StringBuilder combinedTextFB = new StringBuilder();

				for (int i = 0, nLen = textArrayFallback.Length; i < nLen; i++)
				{
					if (i != nLen - 1)
					{
						combinedTextFB.Append(textArrayFallback[i]);
						combinedTextFB.Append("\n");
					}
					else
					{
						combinedTextFB.Append(textArrayFallback[i]);
					}
				}
	
				_strTextFallback = combinedTextFB.ToString();
			}
		}

		internal DrawText2(string[] textArray, float left, float top, float width, float height) : this(textArray, left, top, width, height, null)
		{
		}

		/// <summary>
		/// Creates a clone
		/// </summary>
		public override CanvasItem Clone()
		{
			if (_strTextFallback != null)
				return new DrawText2(new string[] { _strText }, _left, _top, _width, _height, new string[] { _strTextFallback });
			return new DrawText2(new string[] { _strText }, _left, _top, _width, _height);
		}

		public override string ToString()
		{
			return string.Format(
				System.Globalization.CultureInfo.InvariantCulture
				, "DrawText2 Left: {0:0.0000} Top: {1:0.0000} Width: {2:0.0000} Height: {3:0.0000} Text: {4}",
				this._left, this._top, this._width, this._height, DrawText.QuoteString(this._strText));
		}

		/// <summary>
		/// Static convenience method to create an object of the correct type, then pass it the binary reader for reconstruction
		/// </summary>
		internal static DrawText2 CreateRead(BinaryReader reader, short fileVersion)
		{
			DrawText2 drawText = new DrawText2();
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
				reader.ReadInt16();
				_left = Globals.TwipsToInchesX(reader.ReadInt32());
				_top = Globals.TwipsToInchesY(reader.ReadInt32());
				_width = Globals.TwipsToInchesX(reader.ReadInt32());
				_height = Globals.TwipsToInchesY(reader.ReadInt32());
				// Text loaded from old formats is always marked for height measurement.
				_measureTextHeight = true;
				_lineCount = reader.ReadInt16();
				_dataLen = reader.ReadInt16();
				if (_lineCount == 0)
				{
					char[] acDataTemp = reader.ReadChars(_dataLen - 1);
					_strText = new string(acDataTemp);
				}
				else
				{
					StringBuilder sb = new StringBuilder();
					for (int iLine = 0; iLine < _lineCount; iLine++)
					{
						short nLen = reader.ReadInt16();
						char[] acDataTemp = reader.ReadChars(nLen);
						if (iLine > 0)
						{
							sb.Append('\n');
						}
						sb.AppendFormat("{0}", new string(acDataTemp));
					}
					_strText = sb.ToString();
				}
				// Skips the 2-byte trailing word that Write emits as the final dummyAlignment.
				reader.ReadBytes(2);
			}
			else
			{
				_left = reader.ReadSingle();
				_top = reader.ReadSingle();
				_width = reader.ReadSingle();
				_height = reader.ReadSingle();
				_strText = reader.ReadString();
			}
			_strInternalSearchText = _strText;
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
				int nAngle = 0;
				if (Page != null && Page.CanvasItems != null)
				{
					// Walks backward from this item to the nearest control, section or evaluation
					// marker, looking for a TextAngle that applies to this text.
					int nIdx = Page.CanvasItems.IndexOf(this);
					CanvasItem li = Page.CanvasItems[nIdx];
					while (!(li is ControlInfo) && !(li is ControlInfoEnd) && 
						!(li is SectionInfo) && !(li is SectionInfoEnd) && 
						!(li is EvaluationStart) && !(li is EvaluationEnd))
					{
						if (li is TextAngle)
						{
							// The stored angle is negated; any nonzero angle joins all lines into
							// one.
							nAngle = -((TextAngle)li).Angle;
							break;
						}
						--nIdx;
						if (nIdx < 0)
							break;
						li = Page.CanvasItems[nIdx];
					}
				}
				
				short dummyAlignment = 0;
				writer.Write(dummyAlignment);
				writer.Write(Globals.InchesToTwipsX((float)_left));
				writer.Write(Globals.InchesToTwipsY((float)_top));
				writer.Write(Globals.InchesToTwipsX((float)_width));
				writer.Write(Globals.InchesToTwipsY((float)_height));
				string dummyText = "";
				string[] strTexts = _strTextFallback != null ? _strTextFallback.Split('\n') : _strText.Split('\n');
				if (nAngle != 0)
				{
					for (int i = 0; i < strTexts.Length; i++)
						dummyText += strTexts[i];

					strTexts = new string[] { dummyText };
				}
				_lineCount = (short)strTexts.Length;
				if (1 == _lineCount)
				{
					// As in DrawTextLink, a single line is written with a count of 0 and its
					// length plus one, but no terminator character follows here.
					_lineCount--;
					writer.Write(_lineCount);
					writer.Write((short)(strTexts[0].Length + 1));
					writer.Write(strTexts[0].ToCharArray());
				}
				else
				{
					writer.Write((short)_lineCount);
					_dataLen = 0;
					for (int i = 0; i < _lineCount; i++)
					{
						// Trailing whitespace is trimmed before the length is counted, so the
						// total and the per-line lengths match the characters actually written.
						string strTrimmed = strTexts[i].TrimEnd();
						_dataLen += (short)(strTrimmed.Length);
					}
					_dataLen += (short)(_lineCount + 1);
					writer.Write(_dataLen);
					for (int i = 0; i < _lineCount; i++)
					{
						string strTrimmed = strTexts[i].TrimEnd();
						writer.Write((short)strTrimmed.Length);
						writer.Write(strTrimmed.ToCharArray());
					}
				}
				writer.Write(dummyAlignment);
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

		internal override void SearchInit(bool reverse)
		{
			// Search uses the text captured at construction or load time.
			this.TextToSearch = _strInternalSearchText;
			if (!reverse)
			{
				this.SearchOffset = 0;
			}
			else
			{
				this.SearchOffset = this.TextToSearch.Length - 1;
			}
		}

		internal override void Offset(float x, float y)
		{
			_left += x;
			_top += y;
		}

		/// <summary>
		/// Set to true to indicate that the Height and Top need to be measured
		/// by inspecting the Text
		/// </summary>
		/// <remarks>
		/// Set the Height to zero value to indicate this too
		/// </remarks>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool MeasureTextHeight
		{
			get { return _measureTextHeight; }
			set { _measureTextHeight = value; }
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
		/// gets the left
		/// </summary>
		public float Left
		{
			get { return _left; }
		}

		/// <summary>
		/// get the top
		/// </summary>
		public float Top
		{
			get { return _top; }
		}

		/// <summary>
		/// gets the width
		/// </summary>
		public float Width
		{
			get { return _width; }
		}

		/// <summary>
		/// gets or sets the height
		/// </summary> 
		public float Height
		{
			get { return _height; }
			set { _height = value; }
		}

		/// <summary>
		/// Gets the size and location of the text drawn
		/// </summary>
		public RectangleF Bounds
		{ get { return new RectangleF(_left, _top, _width, _height); } }

	}
}
