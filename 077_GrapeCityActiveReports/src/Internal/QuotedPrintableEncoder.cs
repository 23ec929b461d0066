using System.IO;

namespace GrapeCity.ActiveReports.Internal
{
	
	/// <summary>
	/// Encodes bytes using the quoted-printable transfer encoding.
	/// </summary>
	internal class QuotedPrintableEncoder
	{
		/// <summary>
		/// Lines are kept at most 76 characters including the "=" of a soft break; CRLF pairs in
		/// the input pass through as hard line breaks.
		/// </summary>
		public static void Encode(TextWriter output, byte[] sourceBytes)
		{
			if( null == sourceBytes)
			{
				throw new System.ArgumentNullException(nameof(sourceBytes));
			}
			else if(0 == sourceBytes.Length)
			{
				return;
			}

			char[] eightBitBuffer = new char[3];
			eightBitBuffer[0] = '=';

			int _lineLength     = 0;
			int _channelLength  = sourceBytes.Length;

			for(int i = 0; i < sourceBytes.Length; i++)
			{
				byte currentByte = sourceBytes[i];

				// At 75 characters a soft break "=" plus CRLF is written before adding anything
				// more.
				if (_lineLength == 75)
				{
					// Soft line break.
					output.Write("=\r\n");
					_lineLength = 0;
				}

				// Prinable characters in range	0x21-0x3C, 0x3E-0x7E
				// Definalty have to be encoded 0x3D=,
				if(    (currentByte >  0x20 && currentByte < 0x3D) 
					|| (currentByte >  0x3D && currentByte < 0x7F))
				{
					// Print printable linear text (0x21-0x3C and 0x3E-0x7E).
					output.Write((char)currentByte);

					_lineLength ++;
				}
				else if (currentByte == (byte)0x0D		 // CR
					&& i < (_channelLength - 1) 
					&& sourceBytes[i + 1] == (byte)0x0A) // followed by LF.
				{
					// Print CR+LF.
					output.Write("\r\n");

					_lineLength = 0;
					i++;
				}
				else if((currentByte == (byte)0x09		// Horizontal Tab
					|| currentByte == (byte)0x20))		// or space
				{
					bool isBeforeCRLF = false;

					// Space or tab right before CRLF is encoded, since trailing whitespace on a
					// line would otherwise be lost.
					if(i < _channelLength - 2 && sourceBytes[i + 1] == 0x0D && sourceBytes[i + 2] == 0x0A) 
					{
						isBeforeCRLF = true;
					}

					if(_lineLength < 75 && !isBeforeCRLF )
					{
						// Print linear white space.
						output.Write((char)currentByte);

						_lineLength ++;
					}
					else 
					{

						// An escape takes 3 characters, so a break past 72 keeps the line within
						// 75 plus the soft-break "=".
						if (_lineLength > 72)
						{
							// Soft line break.
							output.Write("=\r\n");
							_lineLength = 0;
						}

						eightBitBuffer[0] = '=';
						eightBitBuffer[1] = GetHexData((currentByte >> 4) & 0x0F);
						eightBitBuffer[2] = GetHexData( currentByte       & 0x0F);

						_lineLength += 3;

						output.Write(eightBitBuffer);
					}
				}
				else
				{
					if (_lineLength > 72)
					{
						// Soft line break.
						output.Write("=\r\n");
						_lineLength = 0;
					}

					eightBitBuffer[0] = '=';
					eightBitBuffer[1] = GetHexData((currentByte >> 4) & 0x0F);
					eightBitBuffer[2] = GetHexData( currentByte       & 0x0F);

					_lineLength += 3;

					output.Write(eightBitBuffer);
				}
			}
		}

		static readonly char[] UpperCaseHexDigit = {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};

		/// <summary>
		/// Converts a four bit number into a single hexadecimal digit.
		/// </summary>
		/// <param name="a4BitNumber">The number to convert.</param>
		/// <returns>A single hexadecimal digit.</returns>
		private static char GetHexData(int a4BitNumber)
		{
			return UpperCaseHexDigit[a4BitNumber];
		}
	}
}
