using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;

using GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender
{
	/// <summary>
	/// Wraps a stream and provides methods writing PDF specific data to the stream.
	/// </summary>
	internal sealed class PdfStreamWriter
	{

		private readonly PdfVersion _version;
		private readonly IList<int> _objectSizes;
		private long _objectStartPos;
		private int _curObjectID;
		private int _startingObjectID;
		private readonly Stream _stream;

		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="stream"><see cref="Stream"/> instance for storing document data</param>
		/// <param name="version"><see cref="GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender.PdfVersion"/> of the PDF document</param>
		public PdfStreamWriter(Stream stream, PdfVersion version)
		{
			_stream = stream;
			_curObjectID = 1;
			_startingObjectID = 1;
			_objectSizes = new List<int>();
		    _version = version;
		}



		/// <summary>
		/// Write formatted string to the output
		/// </summary>
		/// <param name="str">Format specification</param>
		/// <param name="args">Arguments to use with the format</param>
		public void Write(string str, params object[] args)
		{
			// Returns before formatting, so an empty format writes nothing even when arguments are
			// given. A null string throws NullReferenceException.
			if(str.Length == 0)
				return;
			Write(string.Format(NumberFormatInfo.InvariantInfo, str, args));
		}

		/// <summary>
		/// Writes raw string to the stream.
		/// </summary>
		/// <param name="str"></param>
		public void Write(string str)
		{
			if(str.Length == 0)
				return;
			int length = str.Length;
			byte[] buffer = new byte[length];
			// Each char is cut to its low byte, so only Latin-1 text survives; other characters
			// are silently garbled.
			for(int i = 0; i < length; i++)
				buffer[i] = (byte) str[i];
			_stream.Write(buffer, 0, length);
		}

		/// <summary>
		/// Writes a character to this stream
		/// </summary>
		/// <param name="ch"></param>
		public void Write(char ch)
		{
			_stream.WriteByte((byte) ch);
		}

        /// <summary>
        /// Write a byte to the output
        /// </summary>
        /// <param name="b"> </param>
        public void WriteByte(byte b)
        {
            _stream.Write(new[] { b }, 0, 1);
        }

		/// <summary>
		/// Writes a block of data to the stream.
		/// </summary>
		/// <param name="data">A data block to write in the stream</param>
		public void Write(byte[] data)
		{
			if(data == null || data.Length == 0)
				return;
            _stream.Write(data, 0, data.Length);
		}

        /// <summary>
        /// Checks if Unicode strings are supported.
        /// </summary>
        bool IsUnicodeSupported
        {
            // The default version and PDF 1.2 both get byte strings only; UTF-16 text strings are
            // used for all other versions.
            get { return _version != default(PdfVersion) && _version != PdfVersion.Pdf12; }
        }

		/// <summary>
		/// Writes a literal string.
		/// </summary>
		/// <param name="literalString">The literal string to write in the stream</param>
		public void WriteLiteralString(string literalString)
		{
			WriteLiteralString(literalString, false);
		}

		/// <summary>
		/// Writes a literal string with possible trailing new line
		/// </summary>
		/// <param name="literalString">The literal string to write in the stream</param>
		/// <param name="appendLineFeed">if it needs to be a linefeed at the end</param>
		public void WriteLiteralString(string literalString, bool appendLineFeed)
		{
			WriteLiteralString(literalString, appendLineFeed, true);
		}

		/// <summary>
		/// Writes a literal string with possible trailing new line
		/// </summary>
		/// <param name="literalString">The literal string to write in the stream</param>
		/// <param name="appendLineFeed">if it needs to be a linefeed at the end</param>
		/// <param name="unicodeAllowed"></param>
		public void WriteLiteralString(string literalString, bool appendLineFeed, bool unicodeAllowed)
		{
			// An empty string writes just "()", so the caller's key still has a value.
			if (literalString.Length < 1)
			{
				Write("()");
				if (appendLineFeed)
					WriteLine();
				return;
			}
			// Three bytes per character leaves room for escapes and the UTF-16 prefix without
			// growing the buffer.
			var buffer = new MemoryStream(literalString.Length * 3);
			buffer.WriteByte((byte)'(');

            byte[] encoded;
		    if(unicodeAllowed && IsUnicodeSupported)
		    {
                encoded = Encoding.BigEndianUnicode.GetBytes(literalString);
                // The UTF-16BE byte order mark must come right after the opening parenthesis so
                // readers take the string as Unicode.
                var unicodePrefix = new byte[]{0xfe, 0xff};
                buffer.Write(unicodePrefix, 0, 2);
		    }
		    else
		    {
                // The ASCII encoder turns characters above 0x7F into '?'.
                encoded = Encoding.ASCII.GetBytes(literalString);
		    }
            // Escaping works on encoded bytes, so a UTF-16 byte that happens to equal a
            // parenthesis or backslash is escaped too. This keeps the parentheses balanced.
            foreach (var b in encoded)
            {
                switch (b)
                {
                    case (byte)'\n':
                        buffer.WriteByte((byte)'\\');
                        buffer.WriteByte((byte)'n');
                        break;

                    case (byte)'\r':
                        buffer.WriteByte((byte)'\\');
                        buffer.WriteByte((byte)'r');
                        break;

                    case (byte)'\t':
                        buffer.WriteByte((byte)'\\');
                        buffer.WriteByte((byte)'t');
                        break;

                    case (byte)'\b':
                        buffer.WriteByte((byte)'\\');
                        buffer.WriteByte((byte)'b');
                        break;

                    case (byte)'\f':
                        buffer.WriteByte((byte)'\\');
                        buffer.WriteByte((byte)'f');
                        break;

                    case (byte)'(':
                        buffer.WriteByte((byte)'\\');
                        buffer.WriteByte((byte)'(');
                        break;

                    case (byte)')':
                        buffer.WriteByte((byte)'\\');
                        buffer.WriteByte((byte)')');
                        break;

                    case (byte)'\\':
                        buffer.WriteByte((byte)'\\');
                        buffer.WriteByte((byte)'\\');
                        break;

                    default:
                        buffer.WriteByte(b);
                        break;
                }
            }
            buffer.WriteByte((byte) ')');
			if(appendLineFeed)
			{
				buffer.WriteByte((byte)'\r');
				buffer.WriteByte((byte)'\n');
			}
			// GetBuffer exposes the whole internal array, so the length must be limited to Length
			// to avoid writing unused capacity.
			_stream.Write(buffer.GetBuffer(), 0, (int)buffer.Length);

        }

		/// <summary>
		/// Writes the formatted string into the stream and a line feed at the end.
		/// </summary>
		/// <param name="str">The string to write</param>
		/// <param name="args">Arguments to format with.</param>
		public void WriteLine(string str, params object[] args)
		{
			WriteLine(string.Format(CultureInfo.InvariantCulture, str, args));
		}

		/// <summary>
		/// Writes an empty line.
		/// </summary>
		public void WriteLine()
		{
			byte[] buffer = new byte[2] { (byte)'\r', (byte)'\n' };
			_stream.Write(buffer, 0, buffer.Length);
		}


		/// <summary>
		/// Writes a raw string into the stream with trailing line feed
		/// </summary>
		/// <param name="str">The string to write</param>
		public void WriteLine(string str)
		{
			if(str.Length == 0)
				return;
			int length = str.Length;
			byte[] buffer = new byte[length + 2];
			for(int i = 0; i < length; i++)
				buffer[i] = (byte)str[i];
			buffer[length] = (byte) '\r';
			buffer[length + 1] = (byte) '\n';
			_stream.Write(buffer, 0, length + 2);
		}

		/// <summary>
		/// Writes a character followed with a line feed.
		/// </summary>
		/// <param name="ch">A character to write</param>
		public void WriteLine(char ch)
		{
			byte[] buffer = new byte[3]{(byte)ch, (byte)'\r', (byte)'\n'};
			_stream.Write(buffer, 0, buffer.Length);

		}

		/// <summary>
		/// Starts a new indirect object.
		/// </summary>
		/// <returns>Allocated indirect object's number.</returns>
		public int StartObj()
		{
				// Records the start position so that EndObj can work out the object's byte size
				// for the cross-reference data.
				_objectStartPos = _stream.Position;
				WriteLine("{0} 0 obj", _curObjectID);
				return _curObjectID;
		}

		/// <summary>
		/// Completes an indirect object.
		/// </summary>
		/// <remarks>
		/// A next call to the <see cref="StartObj"/> will use a next index number for the object.
		/// </remarks>
		public void EndObj()
		{
			// StartObj and EndObj must be paired; the object number advances only here.
			Write("endobj\r\n");

			int iObjectSize = (int)(_stream.Position - _objectStartPos);
			_objectSizes.Add(iObjectSize);
			
			_curObjectID += 1;
		}

		/// <summary>
		/// Sets a next number for an indirect object wrapping starts by the <see cref="StartObj"/> method call.
		/// </summary>
		/// <remarks>
		/// Can be used to set a fixed number of a indirect object description.
		/// </remarks>
		/// <param name="id">The indirect object number to be used</param>
		public void SetStartingObjectID(int id)
		{
			// The object count is measured from this id, so calling this resets GetObjectCount to
			// 0.
			_startingObjectID = id;
			_curObjectID = id;
		}

		/// <summary>
		/// Gets a number of indirect objects created with by <see cref="StartObj"/> for the script.
		/// </summary>
		/// <returns>A number of indirect objects</returns>
		public int GetObjectCount()
		{
			return _curObjectID - _startingObjectID;
		}

		/// <summary>
		/// Gets an object number for a next indirect object description wrapping.
		/// </summary>
		/// <returns></returns>
		public int GetCurrentObjectID()
		{
			return _curObjectID;
		}

		/// <summary>
		/// Size of the indirect object with a specified sequential index.
		/// </summary>
		/// <param name="index">Zero based object index in the objects list of the phisical structure.</param>
		/// <returns>The size of the object's body in bytes.</returns>
		public int GetObjectSize(int index)
		{
			// The index is zero-based in order of completion and does not equal the object number.
			return (int) _objectSizes[index];
		}

		/// <summary>
		/// Gets a current position in the stream. This position is actually an indexing value 
		/// in the physical cross-reference table.
		/// </summary>
		/// <returns>An object's indexing value.</returns>
		public long GetStreamPosition()
		{
			return _stream.Position;
		}

		/// <summary>
		/// Appends the data from another writer's stream.
		/// </summary>
		/// <param name="source">Another stream that data to be appended from</param>
		public void Append(PdfStreamWriter source)
		{
			// The source must be seekable and holds only whole objects; afterwards it is left at
			// its end.
			source._stream.Seek(0, SeekOrigin.Begin);
			source._stream.CopyTo(_stream);
            int iObjCount = source.GetObjectCount();
            // The numbering advances by the appended objects, so the source must have been
            // numbered starting at this writer's current id.
            _curObjectID += iObjCount;
			for(int i = 0; i < iObjCount;i++)
				_objectSizes.Add(source._objectSizes[i]);
		}

		/// <summary>
		/// Sets the writing position in the stream to the specified value from the beginning of the stream.
		/// </summary>
		/// <param name="pos">Position value.</param>
		public void Seek(long pos)
		{
			_stream.Seek(pos, SeekOrigin.Begin);
		}

		/// <summary>
		/// Sets the writing position at the end of the stream.
		/// </summary>
		public void SeekEnd()
		{
			_stream.Seek(0, SeekOrigin.End);
		}

		/// <summary>
		/// Sets the writing position at the beginning of the stream.
		/// </summary>
		public void SeekBegin()
		{
			_stream.Seek(0, SeekOrigin.Begin);
		}

        /// <summary>
        /// Same escaping as WriteLiteralString, but without parentheses or encoding; a null input
        /// returns an empty array.
        /// </summary>
        public static byte[] EscapeString(byte[] stringBytes)
        {
            if (stringBytes == null)
                return new byte[0];

            MemoryStream buffer = new MemoryStream(stringBytes.Length * 2);
            foreach (var b in stringBytes)
            {
                switch (b)
                {
                    case (byte)'\n':
                        buffer.WriteByte((byte)'\\');
                        buffer.WriteByte((byte)'n');
                        break;

                    case (byte)'\r':
                        buffer.WriteByte((byte)'\\');
                        buffer.WriteByte((byte)'r');
                        break;

                    case (byte)'\t':
                        buffer.WriteByte((byte)'\\');
                        buffer.WriteByte((byte)'t');
                        break;

                    case (byte)'\b':
                        buffer.WriteByte((byte)'\\');
                        buffer.WriteByte((byte)'b');
                        break;

                    case (byte)'\f':
                        buffer.WriteByte((byte)'\\');
                        buffer.WriteByte((byte)'f');
                        break;

                    case (byte)'(':
                        buffer.WriteByte((byte)'\\');
                        buffer.WriteByte((byte)'(');
                        break;

                    case (byte)')':
                        buffer.WriteByte((byte)'\\');
                        buffer.WriteByte((byte)')');
                        break;

                    case (byte)'\\':
                        buffer.WriteByte((byte)'\\');
                        buffer.WriteByte((byte)'\\');
                        break;

                    default:
                        buffer.WriteByte(b);
                        break;
                }
            }
            var ret = buffer.ToArray();
            buffer.Close();
            return ret;
        }

        /// <summary>
        /// Insert mandatory end of line character before 'endstream'
        /// </summary>
        public void WriteEndStreamLine()
        {
            // A line break must come before the endstream keyword, so the data is ended with CRLF
            // first.
            WriteLine();
            WriteLine("endstream");
        }
    }
}
