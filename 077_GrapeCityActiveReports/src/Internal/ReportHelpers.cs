/*
 * Shared static helpers for report persistence and output. They write and read XML attributes for
 * bools, numbers, colors and fonts, expand page-list strings such as "1-3,5" into page numbers,
 * read CDATA content as a string or as UTF-8 bytes, and hex-encode and decode bytes through the
 * nested HexEncoder. Colors are stored as a packed integer that ColorToRGBInt builds and
 * RGBIntToColor unpacks. WriteFontAttr writes Font, FontSize and FontStyle attributes, and
 * ReadFont reads them back. Shared state is limited to the IsWindows flag, the cached full-trust
 * result and the hex lookup tables that HexEncoder's static constructor builds once.
 */
namespace GrapeCity.ActiveReports.Internal
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Text;
	using System.Drawing;
	using System.Security;
	using System.Security.Permissions;
	using System.Xml;
	using System.Globalization;
	using System.Runtime.CompilerServices;
	using GrapeCity.ActiveReports.Document.Drawing;
	using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
	using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;

	/// <summary>
	/// Summary description for Utility.
	/// </summary>
	internal static class ReportHelpers
	{
		/// <summary>
		/// True only for the Win32NT platform id; computed once when the class is initialized.
		/// </summary>
		internal static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
		/// <summary>
		/// Cached trust result; null means not yet determined. Only the SecurityException path of
		/// FindFullTrust stores into it.
		/// </summary>
		private static bool? __isFullTrust;

		/// <summary>
		/// Demands an unrestricted permission set. If the demand throws SecurityException, false is
		/// cached and returned; otherwise the app domain's IsFullyTrusted flag is returned.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		static bool FindFullTrust()
		{
			if (__isFullTrust != null) return __isFullTrust.Value;

			// Try to demand that the assembly is granted unrestricted permissions
			// (Fully trusted)
			try
			{
				// Create unrestricted permissions
				PermissionSet set = new PermissionSet(PermissionState.Unrestricted);
				// try to demand the FullTrust perms
				// Will throw an exception if we aren't fully trusted
				set.Demand();
				// If we don't throw - we are running unrestricted
				return AppDomain.CurrentDomain.IsFullyTrusted;
			}
			catch (SecurityException)
			{
				// Caught security exception demanding FullTrust, We aren't running with
				// full trust
				__isFullTrust = false;
			}
			return __isFullTrust.Value;
		}
		public static bool IsFullTrust
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get 
			{ 
				// Uses the cached value when one is set, otherwise runs the permission check.
				return __isFullTrust ?? FindFullTrust();
			}
		}

		public static SizeF Scale(this SizeF a, float b)
		{
			// Both dimensions use the same factor, e.g. (10, 4) scaled by 1.5 gives (15, 6).
			return new SizeF(a.Width * b, a.Height * b);
		}

		/// <summary>
		/// Converts a number for RGB color value to a Color object
		/// </summary>
		internal static Color RGBIntToColor( int iRGB )
		{
			int        iR, iG, iB;
			Color    cRet;

			// Red is in the lowest byte, then green, then blue; bits above 24 are ignored. For
			// example 0x563412 gives R=0x12, G=0x34, B=0x56.
			iR = iRGB & 0xff;
			iRGB >>= 8;
			iG = iRGB & 0xff;
			iRGB >>= 8;
			iB = iRGB & 0xff;

			// The three-component FromArgb overload gives an opaque color.
			cRet = Color.FromArgb( iR, iG, iB );

			return cRet;
		}

		/// <summary>
		/// Converts a color value to a number 
		/// </summary>
		/// <param name="c">A color</param>
		/// <returns>Int</returns>
		internal static int ColorToRGBInt( Color c )
		{
			// Empty and Transparent have no RGB form here, so both are written as 0x00ffffff,
			// which RGBIntToColor reads back as opaque white.
			if ( c == Color.Empty || c == Color.Transparent )
			{
				return 0x00ffffff;
			}
			else
			{
				// Same layout RGBIntToColor reads: R + G*256 + B*65536, so R=0x12, G=0x34, B=0x56
				// gives 0x563412. Alpha is dropped.
				return c.R + ( c.G << 8 ) + ( c.B << 16 );
			}
		}

		/// <summary>
		/// Booleans are stored as "1" or "0". Each writer creates the attribute through the
		/// element's owner document and appends it to the element.
		/// </summary>
		public static void WriteBoolAttr( XmlElement e, string sAttributeName, bool b )
		{
			var  a = e.OwnerDocument.CreateAttribute( sAttributeName );
			a.Value = ( b ? "1" : "0" );
			e.Attributes.Append( a );
		}
		public static void WriteStringAttr( XmlElement e, string sAttributeName, string s )
		{
			var  a = e.OwnerDocument.CreateAttribute( sAttributeName );
			a.Value = s;
			e.Attributes.Append( a );
		}
		public static void WriteI4Attr( XmlElement e, string sAttributeName, int n )
		{
			var  a = e.OwnerDocument.CreateAttribute( sAttributeName );
			// Formatted with the current culture, unlike WriteSingleAttr.
			a.Value = n.ToString();
			e.Attributes.Append( a );
		}

		public static void WriteLongAttr( XmlElement e, string sAttributeName, long n )
		{
			var  a = e.OwnerDocument.CreateAttribute( sAttributeName );
			a.Value = n.ToString();
			e.Attributes.Append( a );
		}

		public static void WriteObjectAttr( XmlElement e, string sAttributeName, object o )
		{
			var  a = e.OwnerDocument.CreateAttribute( sAttributeName );
			a.Value = o.ToString();
			e.Attributes.Append( a );
		}

		public static void WriteSingleAttr( XmlElement e, string sAttributeName, float n )
		{
			var  a = e.OwnerDocument.CreateAttribute( sAttributeName );
			// Invariant culture keeps the decimal separator fixed across locales, matching the
			// invariant parse in ReadFloatAttribute.
			a.Value = n.ToString( CultureInfo.InvariantCulture );
			e.Attributes.Append( a );
		}

		public static void WriteColorAttr( XmlElement e, string sAttributeName, Color c )
		{
			// Stored as the packed integer from ColorToRGBInt.
			WriteI4Attr( e, sAttributeName, ColorToRGBInt( c ) );
		}

		public static void WriteFontAttr( XmlElement e, Font f )
		{
			var  a = e.OwnerDocument.CreateAttribute( "Font" );
			a.Value = f.Name;
			e.Attributes.Append( a );

			a = e.OwnerDocument.CreateAttribute( "FontSize" );
			a.Value = f.SizeInPoints.ToString( CultureInfo.InvariantCulture );
			e.Attributes.Append( a );

			// FontStyle is written as its integer value only when it is non-zero; ReadFont treats
			// a missing FontStyle as Regular.
			if ( ( FontStyle )0 != f.Style )
			{
				a = e.OwnerDocument.CreateAttribute( "FontStyle" );
				var  fontstyle = ( int )f.Style;
				a.Value = ( ( fontstyle ).ToString() );
				e.Attributes.Append( a );
			}
		}

		public static bool ReadFloatAttribute( XmlNode n, string sAttributeName, out float value )
		{
			// A missing attribute gives false with value 0; otherwise the invariant-culture
			// TryParse result is returned, and value is 0 when that parse fails.
			var  sValue = n.Attributes.GetNamedItem( sAttributeName );

			if ( sValue == null )
			{
				value = 0;
				return false;
			}
			return	float.TryParse( sValue.Value, 
									NumberStyles.Float, 
									CultureInfo.InvariantCulture, 
									out value );
		}

		public static bool ReadFont( XmlNode xNode, ref Font f )
		{
			// Returns false and leaves f untouched when Font or FontSize is missing; otherwise f
			// is replaced by a new Font.
			XmlNode a = xNode.Attributes.GetNamedItem( "Font" );

			if ( a == null )
				return false;
			var sFont = a.Value;

			a = xNode.Attributes.GetNamedItem( "FontSize" );
			if ( a == null )
				return false;
			float fsize = 0;
			// The invariant parse runs first; if it fails, Convert.ToSingle retries with the
			// current culture and throws if that also fails.
			if ( float.TryParse( a.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out fsize ) == false )
			{
				fsize = Convert.ToSingle( a.Value );
			}

			a = xNode.Attributes.GetNamedItem( "FontStyle" );
			FontStyle fs;
			if ( a == null )
			{
				fs = FontStyle.Regular;
			}
			else
			{
				// int.Parse throws on non-numeric FontStyle text.
				fs = ( FontStyle )int.Parse( a.Value );
			}

			f = new Font( sFont, fsize, fs );

			return true;
		}

		#region Helper for Page Range Parsing
		/// <summary>
		/// Index of the first character of s that is not in the set, or -1 when every character is
		/// in it, including when s is empty.
		/// </summary>
		private static int FindCharPosNotInSet( string s, string anyNotIncluded )
		{
			for( int i = 0; i < s.Length; i++ )
			{
				if( anyNotIncluded.IndexOf( s[i]) == -1 )
					return i;
			}

			return -1;
		}
		/// <summary>
		/// Expands "1-3,5" into 1, 2, 3, 5. Returns false for null input, for any character other
		/// than digits, comma, dash and space, or for a block that won't convert to an int. A block
		/// that starts with a dash, such as "-3", adds nothing.
		/// </summary>
		public static bool ParseCommaDelimitedPageList( string pages, ArrayList pageNumberList )
		{
			if ( pages == null )
				return false;

			var		localPages = pages;

			//
			// Get rid of any old ArrayList contents that may be around
			//
			pageNumberList.Clear();

			//
			// Make sure that the only valid characters are 0-9 , - and space.
			//
			if( -1 != FindCharPosNotInSet( localPages, " 0123456789,-" ) )
				return false;

			string		pageBlock = null;		// Like "1-3" or "5"
			string		remainingText = null;	// "1-3,5,7-10"
                
			// The list was cleared before parsing, so after a false return it can still hold
			// numbers from blocks parsed before the bad one.
			remainingText = localPages;
			int			commaPos;
			do
			{
				commaPos = remainingText.IndexOf( ',' );
				// Clear out this string
				if ( pageBlock != null )
					pageBlock = null;

				if ( commaPos != -1 )
				{
					// We have found a comma,
					if ( commaPos == 0 )
					{
						// Eat the comma
						remainingText = remainingText.Substring( commaPos + 1 );
						// In a do-while, continue jumps to the condition; commaPos is 0 here, so
						// the loop goes on, and empty blocks as in "1,,2" are skipped.
						continue;
					}	
					pageBlock = remainingText.Substring( 0, commaPos );
					remainingText = remainingText.Substring( commaPos + 1 );
					// A trailing comma, as in "1,", leaves nothing after it, so the loop ends
					// after this block instead of parsing an empty one.
					if ( remainingText.Length == 0 )
					{
						remainingText = null;
						commaPos = -1;
					}
				}
				else
				{
					// NO Comma Found, Everything is a pageBlock
					pageBlock = remainingText;
				}
				//
				// Now char block contains either a range or a number identifer.
				//
				var  dashpos = pageBlock.IndexOf( '-' );
				if ( dashpos == -1 )
				{
					// It's a single number
					var  pageNumber = 0;
					try
					{
						// Convert.ToInt32 accepts surrounding spaces, so " 5" parses; an empty or
						// all-space block throws and the whole parse returns false.
						pageNumber = Convert.ToInt32( pageBlock );
					}
					catch ( Exception )
					{
						return false;
					}
                    
					pageNumberList.Add( pageNumber );
				}
				else
				{
					// It's either a range, or a bogus parameter.
					string		r1 = null;
					string		r2 = null;

					if ( dashpos != 0 )
					{
						r1 = pageBlock.Substring( 0, dashpos );
						r2 = pageBlock.Substring( dashpos + 1 );
						var  iStart = 0;
						var  iEnd = 0;
						try
						{
							iStart = Convert.ToInt32( r1 );
							iEnd = Convert.ToInt32( r2 );	
						}
						catch( Exception )
						{
							return false;
						}
                        
						// Reversed ranges are normalized, so "5-3" adds 3, 4, 5. A second dash, as
						// in "1-2-3", makes r2 fail to convert.
						for ( var  i = Math.Min( iStart, iEnd ); i <= Math.Max( iStart, iEnd ); i++ )
						{
							pageNumberList.Add( i );
						}
					}
				}
			} while ( commaPos != -1 );
                
			return true;
		}

		public static string ReadCDataUTF8( XmlNode oNode )
		{
			// Only the first child is read, and only when it is a CDATA section; any other case
			// gives null. The text is sent through UTF-8 bytes and back, and an exception also
			// gives null.
			if ( oNode.ChildNodes.Count == 0 )
				return null;

			var		x = oNode.ChildNodes[0] as XmlCDataSection;
			if ( x != null )
			{
				try
				{
					var  a = Encoding.UTF8.GetBytes( x.Data );
					return new string( Encoding.UTF8.GetChars( a ) );
				}
				catch ( Exception )
				{
				}
			}

			return null;
		}

		public static byte[] ReadCDataToByteArray( XmlNode oNode )
		{
			// Uses the same first-child CDATA rule as ReadCDataUTF8, but returns the UTF-8 bytes
			// of the text.
			if ( oNode.ChildNodes.Count == 0 )
				return null;

			var		x = oNode.ChildNodes[0] as XmlCDataSection;
			if ( x != null )
			{
				try
				{
					return Encoding.UTF8.GetBytes( x.Data );
				}
				catch (Exception)
				{
				}
			}

			return null;
		}
		#endregion

		/// <summary>
		/// Encodes each byte as two uppercase hex characters, high nibble first. Decoding accepts
		/// either letter case.
		/// </summary>
		internal static class HexEncoder
		{
			// Hex encode and decode
			private static readonly int[]		convTable;
			private static readonly char[]	hexTable;

			static HexEncoder()
			{
				// convTable maps a character code to its nibble value; every other code stays 255,
				// and the decoders read 255 as "not a hex digit".
				convTable = new int[256];
				hexTable = new char[]
				{
					'0', '1', '2', '3', '4', '5', '6', '7',
					'8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
				};
				for( int i = 0; i < 256; i++ )
					convTable[i] = 255;
				for( int i = '0'; i <= '9'; i++ )
					convTable[i] = i - '0';
				for( int i = 'a'; i <= 'f'; i++ )
					convTable[i] = i - 'a' + 10;
				for( int i = 'A'; i <= 'F'; i++ )
					convTable[i] = i - 'A' + 10;
			}

			/// <summary>
			/// length -1 means from the current position to the end of the stream. Zero bytes gives
			/// null, whereas the byte[] overload returns an empty string. Reading advances the
			/// stream.
			/// </summary>
			public static string Encode( Stream s, long length = -1 )
			{
				if ( length == -1 )
					length = s.Length - s.Position;
				if ( length == 0 )
					return null;

				Int64				i;
				byte					bt;
				char[]					ca = new char[length * 2];
				int						nIndex = 0;

				for( i = 0; i < length; i ++ )
				{
					bt = ( byte )s.ReadByte();
					// Byte 0x3C becomes '3' then 'C'.
					ca[nIndex ++] = hexTable[(bt >> 4) & 0xf];
					ca[nIndex ++] = hexTable[bt & 0xf];
				}

				return new string( ca );
			}

			public static string Encode( byte[] buffer )
			{
				int length = buffer.Length;
				long		i;
				byte					bt;
				char[]					ca = new char[length * 2];
				int						nIndex = 0;

				for( i = 0; i < length; i ++ )
				{
					bt = buffer[i];
					ca[nIndex ++] = hexTable[(bt >> 4) & 0xf];
					ca[nIndex ++] = hexTable[bt & 0xf];
				}

				return new string( ca );
			}

			/// <summary>
			/// Each char is narrowed to its low 8 bits before encoding, so "A" gives "41". Null or
			/// empty input gives an empty array.
			/// </summary>
			public static char[] EncodeASCII( string sIn )
			{
				if( string.IsNullOrEmpty( sIn ) )
					return new char[0];
				
				var  ca = new char[( sIn.Length ) * 2];
				var  nIndex = 0;
				for( var  i = 0; i < sIn.Length; i++ )
				{
					var  bt = ( byte )sIn[i];
					ca[nIndex++] = hexTable[ ( bt >> 4 ) & 0xf ];
					ca[nIndex++] = hexTable[ bt & 0xf ];
				}

				return ca;
			}

			/// <summary>
			/// CR, LF, space or tab before a pair is skipped. Any other non-hex character ends
			/// decoding, and a non-hex second digit returns null. The buffer is sized to half the
			/// input length before decoding starts.
			/// </summary>
			public static byte[] ConvertToBytes( string hexString )
			{
				var		buffer = new byte[hexString.Length / 2];
				byte		v1, v2;
				int		v;
				var		pos = 0;
				var		maxPos = hexString.Length;
				var		index = 0;
				while( pos < maxPos )
				{
					// decode the first
					v1 = (byte)hexString[pos];
					v2 = (byte)convTable[v1];
					if( v2 == 255 )
					{
						// Maybe it's a new line or something
						if( v1 == '\r' || v1 == '\n' || v1 == ' ' || v1 == '\t' )
						{
							pos ++;
							continue;
						}
						break;
					}

					v2 <<= 4;
					v1 = (byte)hexString[++ pos];
					v = convTable[v1];
					if( v == 255 )
						// Badly encoded
						return null;

					v2 += (byte)v;
					buffer[index ++] = v2;
					pos ++;
				}

				return buffer;
			}

			/// <summary>
			/// Follows the same decoding rules as ConvertToBytes, starting offset characters into
			/// the string. The stream is rewound to position 0 before it is returned, so callers
			/// read from the first decoded byte.
			/// </summary>
			public static MemoryStream ConvertToStream( string hexString, int offset = 0 )
			{
				byte			v1, v2;
				int			v;
				int			pos = 0;
				int			maxPos = hexString.Length - offset;
				var			ms = new MemoryStream( maxPos );
				while( pos < maxPos )
				{
					// decode the first
					v1 = ( byte )hexString[pos + offset];
					v2 = ( byte )convTable[ v1 ];
					if( v2 == 255 )
					{
						// Maybe it's a new line or something
						if( v1 == '\r' || v1 == '\n' || v1 == ' ' || v1 == '\t' )
						{
							pos ++;
							continue;
						}
						break;
					}

					v2 <<= 4;
					v1 = ( byte )hexString[++ pos + offset];
					v = convTable[ v1 ];
					if( v == 255 )
						// Badly encoded
						return null;

					v2 += ( byte )v;
					ms.WriteByte( v2 );
					pos ++;
				}
				ms.Seek( 0, SeekOrigin.Begin );

				return ms;
			}
		}
	}
}
