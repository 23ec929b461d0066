/*
 * Holds a run of property-modifier entries in one byte array, each a two-byte little-endian code
 * followed by an operand whose size follows from the code's top four bits or, for variable-size
 * codes, from length bytes inside the entry. The Set methods go through AddByte, AddShort,
 * AddUShort, AddI4 and AddVarLen, which ask FindEntry for either the offset of an entry with the
 * same code, overwritten in place, or the offset before the first larger code, opened with
 * InsertBytes, so a code added this way appears once. ApplyCharFormat, ApplyParaFormat,
 * GetOverrideFlags, Dump and Merge all walk the array from offset 0, using GetEntrySize to step
 * from entry to entry and switching on the code. A null array is the empty state shared by Clear,
 * DeleteBytes and a new instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using GrapeCity.ActiveReports.Win.DDWord;

namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// Contains a group of SPRMs (Single Property Modifications)
	/// </summary>
	internal sealed class SprmBuffer : System.ICloneable
	{
		#region OverrideFlag enum

		/// <summary>
		/// Bit flags that GetOverrideFlags ORs together to report which paragraph-level codes (plus
		/// FSpec) a buffer holds; each member is a distinct power of two, so any combination fits
		/// in one uint.
		/// </summary>
		[FlagsAttribute]
		public enum FormatOverrideFlag : uint
		{
			Justify = 1,
			FSpec = 2,
			LineSpacing = 4,
			LeftIndent = 8,
			RightToLeft = 16,
			RightIndent = 32,
			HangIndent = 64,
			SpaceBefore = 128,
			SpaceAfter = 256,
			Tabs = 512,
			WordBreak = 1024,
			WordWrap = 2048,
			Overflow = 4096,
			Language = 8192
		}

		/// <summary>
		/// Bit flags for character and bullet codes, filled by GetOverrideFlags; values double from
		/// 1 to 8388608, so each member owns one bit and combinations can be tested with masks.
		/// </summary>
		[FlagsAttribute]
		public enum OverrideFlag : uint
		{
			Bold = 1,
			Caps = 2,
			Italic = 4,
			Strike = 8,
			Underline = 16,
			TextColor = 32,
			BackColor = 64,
			FontIndex = 128,
			FontSize = 256,
			VPosition = 512,
			Hidden = 1024,
			RevisionMarkDel = 2048,
			Protected = 4096,
			SuperSubScript = 8192,
			Pn = 16384,
			PnLevel = 32768,
			PnNumbering = 65536,
			PnIndent = 131072,
			PnStart = 262144,
			PnF = 524288,
			PnFs = 1048576,
			PnTxtb = 2097152,
			PnTxta = 4194304,
			PnText = 8388608
		}
		#endregion

		#region Current operand constants

		/// <summary>
		/// GetEntrySize switches on code &amp; 0xf000 against these size classes; for example
		/// sprmCIco2 (0x4842) masks to 0x4000, a two-byte operand, so its entry is 4 bytes
		/// including the code. Codes masking to 0x0000 or 0x2000 fall through to a one-byte
		/// operand.
		/// </summary>
		const int OPERSIZE_BIT = 0x00;				// operand size in least significant bit
		const int OPERSIZE_3BYTES = 0xe000;
		const int OPERSIZE_VAR = 0xc000;				// operand size is variable size
		const int OPERSIZE_2BYTESC = 0xa000;
		const int OPERSIZE_2BYTESB = 0x8000;
		const int OPERSIZE_4BYTES = 0x6000;
		const int OPERSIZE_2BYTES = 0x4000;
		const int OPERSIZE_BYTE = 0x2000;
		const int MODTYPE_EX = 0x0200;				// extended version of type
		const int MODTYPE_PAP = 0x0400;				// property is a paragraph property
		const int MODTYPE_CHP = 0x0800;				// property is a character property
		const int MODTYPE_PIC = 0x0c00;				// property is part of a picture
		const int MODTYPE_SEP = 0x1000;				// property is part of a section definition
		const int MODTYPE_TAP = 0x0d00;				// property is part of a table definition
		const int MODTYPE_TROW = 0x0e00;				// property is part of a table row definition
		const int MODTYPE_TCELL = 0x0f00;			// property is part of a table cell definition
		const int MODSIZE = 2;
		const int MODCODE_SIZE = 2;					// Size of uiMod in bytes, either unsigned char or unsigned short
		/// <summary>
		/// Each code below is stored little-endian as the first two bytes of an entry; the readers
		/// in this class switch on them, and any code without a case is stepped over by its size
		/// alone.
		/// </summary>
		const int sprmTDefTable = 0xd608;
		const int sprmTDefTable10 = 0xd606;
		const int sprmCFBold = 0x0835;
		const int sprmCFItalic = 0x0836;
		const int sprmCFStrike = 0x0837;
		const int sprmCKul = 0x2a3e;
		const int sprmCIco2 = 0x4842;
		const int sprmCHps = 0x4843;
		const int sprmCHighlight2 = 0x4a0c;
		const int sprmCFVanish = 0x083c;
		const int sprmCFRMarkDel = 0x0800;
		const int sprmCProtect = 0x0880;
		const int sprmCIss = 0x2a48;
		const int sprmCRgFtc0 = 0x4a4f;
		const int sprmCFSpec = 0x0855;
		const int sprmCPicLocation = 0x6a03;
		const int sprmCTableLocation = 0x6a04;
		const int sprmCFCaps = 0x0881;
		const int sprmCHpsPos = 0x4845;
		const int sprmPJc = 0x2403;	// Set horiz align
		const int sprmPDxaRight = 0x840e; // Set right indent
		const int sprmPDxaLeft = 0x840f; // Set left indent
		const int sprmPDxaLeft1 = 0x8411; //Set left indent for first line
		const int sprmPChgTabsPapx = 0xc60d;
		const int sprmPChgTabs = 0xc615;
		const int sprmPDyaBefore = 0xa413;
		const int sprmPDyaAfter = 0xa414;
		const int sprmPFWordWrap = 0x2434;
		const int sprmPFWordBreak = 0x2480;
		const int sprmPFOverflowPunct = 0x2435;
		const int sprmPdyaLine = 0x6412;
		const int sprmPFBidi = 0x2441;
		const int sprmTap = 0xcf01;
		const int sprmTableRow = 0xce01;
		const int sprmTableCell = 0xcf01;
		const int sprmPLanguage = 0x8443;
		//bullets	
		const int sprmPPn = 0x0444; /* Bullets on/off. Absence of paragraph is null */
		/// <summary>
		/// 0x0444 masks to the one-byte class, 0x4445 to 0x4450 to the two-byte class, and 0xc651
		/// to 0xc653 to the variable class, where the entry carries its own byte count.
		/// </summary>
		const int sprmPPnLevel = 0x4445; /* Bullet level (=LVT lvl i. 0==?, 1==1st level bullet, 2==2nd...)*/
		const int sprmPPnNumbering = 0x4446; /* Bullet numbering style.*/
		const int sprmPPnIndent = 0x4447; /* Indent of bullet, in dxa */
		const int sprmPPnStart = 0x4448; /* Bullet start, in byte */
		const int sprmPPnF = 0x4449;/* Bullet font index, in byte */
		const int sprmPPnFs = 0x4450;/* Bullet fontsize (FPS * 2 bytes) */
		const int sprmPPnTxtb = 0xc651;/* Bullet string1 definition */
		const int sprmPPnTxta = 0xc652;/* Bullet string2 definition */
		const int sprmPPnText = 0xc653;/* Bullet string definition (True rtf1.6 spec)*/
		const int sprmHyperlink = 0x4860;  /* Set hyperlink index */
		#endregion

		#region Data

		/// <summary>
		/// All entries back to back with no header or count; null means no entries, and the walking
		/// methods either test for null or loop over Length, which reports 0 for it.
		/// </summary>
		byte[] m_data = null;
		#endregion

		#region Public Members
		/// <summary>
		/// Get raw data (the OPCODES group)
		/// </summary>
		/// <returns></returns>
		public byte[] GetData()
			{
			// Returns the live array rather than a copy, so writes through it change this buffer;
			// null when the buffer is empty.
			return m_data;
			}


		/// <summary>
		/// Reset internal data
		/// </summary>
		public void Clear()
		{
			// Dropping the array empties the buffer; Length then reports 0 and the next Add call
			// allocates a fresh array through InsertBytes.
			m_data = null;
		}

		/// <summary>
		/// Total bytes of all entries, not the number of entries.
		/// </summary>
		public int Length
		{
			get
			{
				if(m_data != null)
					return m_data.Length;
				else
					return 0;
			}
		}

		/// <summary>
		/// Copy from another FormatOverride object
		/// </summary>
		/// <param name="p_A">FormatOverride object</param>
		public void CopyFrom(SprmBuffer p_A)
		{
			// Clearing first means a source with no data leaves this buffer empty instead of
			// keeping its old entries.
			Clear();

			if(p_A.m_data == null)
				return;

			// A new array is allocated so the two buffers never share storage and later inserts
			// into one do not show in the other.
			m_data = new byte[p_A.Length];
			System.Array.Copy(p_A.GetData(), m_data, p_A.Length);
		}

		/// <summary>
		/// Get Opcode
		/// </summary>
		/// <param name="p_I"></param>
		/// <returns></returns>
		private ushort GetModCode(int p_I)
			{
			// Reads the two-byte code at the start of an entry, low byte first; bytes 0x35, 0x08
			// give 0x0835, the value of sprmCFBold.
			return (ushort)(m_data[p_I] | Convert.ToUInt16(m_data[p_I + 1])<<8);
			}
				
		/// <summary>
		/// Get integer
		/// </summary>
		/// <param name="p_I"></param>
		/// <returns></returns>
		private int GetI4(int p_I)
			{
			// Little-endian 32-bit read; bytes 0x01, 0x00, 0x68, 0x01 give 0x01680001, the layout
			// SetLineSpace writes for 360 with the multiple flag set.
			return m_data[p_I] | (m_data[p_I + 1] << 8) | (m_data[p_I + 2] << 0x10) | (m_data[p_I + 3] << 0x18);
			}
	


		/// <summary>
		/// Get short integer
		/// </summary>
		/// <param name="p_I"></param>
		/// <returns></returns>
		private short GetShort(int p_I)
			{
			// Two little-endian bytes read as a signed value, so 0xFF, 0xFF yields -1 rather than
			// 65535.
			return (short)(m_data[p_I] | (Convert.ToUInt16(m_data[p_I+1]) << 8));
			}

		/// <summary>
		/// Get single byte
		/// </summary>
		/// <param name="p_I"></param>
		/// <returns></returns>
		private byte GetByte(int p_I)
			{
			return m_data[p_I];
			}

		/// <summary>
		/// Get var length string
		/// </summary>
		/// <param name="p_I"></param>
		/// <returns></returns>
		private string GetVarString(int p_I)
			{
			// p_I is the start of the entry, not of the operand: byte 2 holds the payload length
			// and the payload starts at byte 3, matching the 3 + length size GetEntrySize gives
			// bullet strings.
			int prop_len = m_data[p_I + 2];
			byte[] prop_data = new byte[prop_len];
			Array.Copy(m_data, p_I + 3, prop_data, 0, prop_len);

			// The payload is decoded as UTF-16 little-endian, so each character takes two of the
			// counted bytes; a length of 2 yields one character.
			return System.Text.Encoding.Unicode.GetString(prop_data);
			}



		/// <summary>
		/// Merge with another FormatOverride object
		/// </summary>
		/// <param name="p_A"></param>
		public void Merge(SprmBuffer p_A)
		{
			// Copies the other buffer's entries through the ordinary Add methods, so a code
			// present in both takes the other buffer's value and new codes are inserted in code
			// order.
			int SRSize = p_A.Length;

			// The index advances by each entry's size, so it always lands on the start of the next
			// entry; a null or empty source has Length 0 and the loop does not run.
			for(int I = 0 ; I < SRSize ; )
				{
				int esize = p_A.GetEntrySize(I); 

				// Only 3, 4 and 6-byte entries are copied; 5-byte and variable-length entries such
				// as tab changes or bullet strings match no case and are skipped, though their
				// size still moves the index on.
				switch(esize)
					{
					case 6:
						AddI4(p_A.GetModCode(I), p_A.GetI4(I + 2));
						break;
					case 4:
						// A 4-byte entry is written back with AddShort whichever setter made it;
						// AddUShort stores the same two bytes, so unsigned operands keep their bit
						// pattern.
						AddShort(p_A.GetModCode(I), p_A.GetShort(I + 2));
						break;
					case 3:
						AddByte(p_A.GetModCode(I), p_A.GetByte(I + 2));
						break;
					}
				I += esize;
				}
			}


		/// <summary>
		/// Apply character format
		/// </summary>
		/// <param name="p_Format"></param>
		public void ApplyCharFormat(CharacterProperties p_Format)
			{
			ushort prop;

			if(m_data == null)
				return;

			// Walks the entries in stored order, copying each recognized character operand into
			// p_Format; fields with no entry are left as they were, and an empty buffer changes
			// nothing.
			for(int I = 0 ; I < m_data.Length ; )
				{
				prop = (ushort)(m_data[I] + (m_data[I+1]<<8));

				switch(prop)
					{
					case sprmCFBold:
						// Boolean operands count as true only when the byte equals 1; any other
						// value, including the 0x80 and 0x81 written by the Set...Style methods,
						// sets the field to false.
						p_Format.bBold = (m_data[I + 2] == 1);
						break;
					
					case sprmCFItalic:
						p_Format.bItalic = (m_data[I + 2] == 1);
						break;
					
					case sprmCFStrike:
						p_Format.bStrike = (m_data[I + 2] == 1);
						break;
					
					case sprmCKul:
						p_Format.underlineStyle = m_data[I + 2];
						break;
					
					case sprmCIco2:
						p_Format.textColor = GetShort(I + 2);
						break;

					case sprmCHighlight2:
						p_Format.backColor = GetShort(I + 2);
						break;
					
					case sprmCFVanish:
						p_Format.bHidden = (m_data[I + 2] == 1);
						break;
					
					case sprmCFRMarkDel:
						p_Format.bRMarkDel = (m_data[I + 2] == 1);
						break;
											
					case sprmCProtect:
						p_Format.bProtect = (m_data[I + 2] == 1);
						break;
					
					case sprmCIss:
						p_Format.supersubscript = m_data[I + 2];
						break;
					
					case sprmCRgFtc0:
						p_Format.iFontIndex = GetShort(I + 2);
						break;
					
					case sprmCHps:
						p_Format.fontSizeH = GetShort(I + 2);
						break;
					
					case sprmCFSpec:
						p_Format.fSpec = m_data[I + 2];
						break;
					
					case sprmCFCaps:
						p_Format.bCaps = (m_data[I + 2] == 1);
						break;
					
					case sprmCHpsPos:
						p_Format.vPosition = GetShort(I + 2);
						break;

					case sprmHyperlink:
						p_Format.hrefIndex = GetShort(I + 2);
						break;

					}
				// Codes without a case are skipped by their size rather than by the switch, so the
				// walk stays aligned as long as each entry's size follows the rules in
				// GetEntrySize.
				int esz = GetEntrySize(I);

				// A negative size ends the walk instead of moving the index backwards.
				if(esz < 0)
					return;
				else
					I += esz;
				}
			}
		
		/// <summary>
		/// Apply paragraph format
		/// </summary>
		/// <param name="p_Format"></param>
		public void ApplyParaFormat(ParagraphProperties p_Format)
			{
			// Same walk as ApplyCharFormat, for paragraph and bullet operands.
			ushort prop;

			if(m_data == null)
				return;

			for(int I = 0 ; I < m_data.Length ; )
				{
				prop = (ushort)(m_data[I] + (m_data[I+1]<<8));

				switch(prop)
					{
					case sprmPJc:
						p_Format.jc = m_data[I + 2];
						break;

					// The four-byte operand packs the multiple-line flag in bit 0 and the spacing
					// in the upper 16 bits, as SetLineSpace builds it; 0x01680001 gives
					// fMultLinespace true and dyaLine 360.
					case sprmPdyaLine:
						int val = GetI4(I + 2);
						short ln = (short)((val >> 16) & 0xffff);
						p_Format.lineSpacing.fMultLinespace = ((val & 0x1) != 0);
						p_Format.lineSpacing.dyaLine = ln;
						break;
					
					case sprmPDxaLeft:
						p_Format.dxaLeft = GetShort(I + 2);
						break;

					case sprmPDxaRight:
						p_Format.dxaRight = GetShort(I + 2);
						break;

					case sprmPDxaLeft1:
						p_Format.dxaFirst = GetShort(I + 2);
						break;

					case sprmPDyaBefore:
						p_Format.dyaBefore = GetShort(I + 2);
						break;
			
					case sprmPDyaAfter:
						p_Format.dyaAfter = GetShort(I + 2);
						break;

					case sprmPChgTabs:
						{
						// The first operand byte is taken as the payload length and that many
						// following bytes are handed to ApplyTabChanges, which edits the existing
						// tab list rather than replacing it.
						int length = m_data[I + 2];
						byte[] prop_chg = new byte[length];
						//copy the data
						Array.Copy(m_data, I + 3, prop_chg, 0, length);
						ApplyTabChanges(p_Format, prop_chg);
						}
						break;

					case sprmPFBidi:
						// Any non-zero byte means right-to-left here, unlike the exact-1 test used
						// for character toggles.
						p_Format.righttoleft = (m_data[I + 2] == 0 ? false : true);
						break;

					case sprmPFWordWrap:
						// nowordwrap, nowordbreak and overflowpunc likewise treat any non-zero
						// byte as true.
						p_Format.nowordwrap = (m_data[I + 2] != 0);
						break;

					case sprmPFWordBreak:
						p_Format.nowordbreak = (m_data[I + 2] != 0);
						break;

					case sprmPFOverflowPunct:
						p_Format.overflowpunc = (m_data[I + 2] != 0);
						break;

					case sprmPLanguage:
						p_Format.language = GetShort(I + 2);
						break;


					//bullets
					case sprmPPn:
						p_Format.m_bulletFormat.pn = (m_data[I + 2] == 0 ? false : true);
						break;

					case sprmPPnLevel:
						p_Format.m_bulletFormat.pnlevel = GetShort(I + 2);
						break;

					case sprmPPnNumbering:
						// The raw short is cast straight to PnNumberingStyle.
						p_Format.m_bulletFormat.pnnumbering = (PnNumberingStyle)GetShort(I + 2);
						break;

					case sprmPPnIndent:
						p_Format.m_bulletFormat.pnindent = GetShort(I + 2);
						break;

					case sprmPPnStart:
						p_Format.m_bulletFormat.pnstart = GetShort(I + 2);
						break;

					case sprmPPnF:
						p_Format.m_bulletFormat.m_pn_chp.iFontIndex = GetShort(I + 2);
						break;

					case sprmPPnFs:
						p_Format.m_bulletFormat.m_pn_chp.fontSizeH = GetShort(I + 2);
						break;

					case sprmPPnTxtb:
						// GetVarString is given the entry start, not the operand offset, because
						// it reads its own length byte at offset 2.
						p_Format.m_bulletFormat.pntxtb = GetVarString(I);
						break;

					case sprmPPnTxta:
						p_Format.m_bulletFormat.pntxta = GetVarString(I);
						break;

					case sprmPPnText:
						p_Format.m_bulletFormat.pntext = GetVarString(I);
						break;

					}
				int esz = GetEntrySize(I);

				if(esz < 0)
					return;
				else
					I += esz;
				}
			}

		/// <summary>
		/// Sets one bit for each recognized code present and never clears either argument, so flags
		/// from earlier calls or other buffers are kept; zero them first to see only this buffer.
		/// </summary>
		public void GetOverrideFlags(ref OverrideFlag p_Of, ref FormatOverrideFlag p_fof)
			{
			ushort prop;

			if(m_data == null)
				return;

			for(int I = 0 ; I < m_data.Length ; )
				{
				prop = (ushort)(m_data[I] + (m_data[I + 1] << 8));

				switch(prop)
					{
					case sprmCFBold:
						p_Of |= OverrideFlag.Bold;
						break;

					case sprmCFItalic:
						p_Of |= OverrideFlag.Italic;
						break;

					case sprmCFStrike:
						p_Of |= OverrideFlag.Strike;
						break;

					case sprmCKul:
						p_Of |= OverrideFlag.Underline;
						break;

					case sprmCIco2:
						p_Of |= OverrideFlag.TextColor;
						break;

					case sprmCHighlight2:
						p_Of |= OverrideFlag.BackColor;
						break;

					case sprmCFVanish:
						p_Of |= OverrideFlag.Hidden;
						break;

					case sprmCFRMarkDel:
						p_Of |= OverrideFlag.RevisionMarkDel;
						break;

					case sprmCProtect:
						p_Of |= OverrideFlag.Protected;
						break;

					case sprmCIss:
						p_Of |= OverrideFlag.SuperSubScript;
						break;

					case sprmCRgFtc0:
						p_Of |= OverrideFlag.FontIndex;
						break;

					case sprmCHps:
						p_Of |= OverrideFlag.FontSize;
						break;

					// FSpec is the only character code handled here that is reported through the
					// paragraph flag set rather than OverrideFlag.
					case sprmCFSpec:
						p_fof |= FormatOverrideFlag.FSpec;
						break;

					case sprmCFCaps:
						p_Of |= OverrideFlag.Caps;
						break;

					case sprmCHpsPos:
						p_Of |= OverrideFlag.VPosition;
						break;

					case sprmPJc:
						p_fof |= FormatOverrideFlag.Justify;
						break;

					case sprmPdyaLine:
						p_fof |= FormatOverrideFlag.LineSpacing;
						break;

					case sprmPDxaLeft:
						p_fof |= FormatOverrideFlag.LeftIndent;
						break;

					case sprmPDxaRight:
						p_fof |= FormatOverrideFlag.RightIndent;
						break;

					case sprmPDxaLeft1:
						p_fof |= FormatOverrideFlag.HangIndent;
						break;

					case sprmPDyaBefore:
						p_fof |= FormatOverrideFlag.SpaceBefore;
						break;

					case sprmPDyaAfter:
						p_fof |= FormatOverrideFlag.SpaceAfter;
						break;

					case sprmPChgTabs:
						p_fof |= FormatOverrideFlag.Tabs;
						break;

					case sprmPFBidi:
						p_fof |= FormatOverrideFlag.RightToLeft;
						break;

					case sprmPFWordWrap:
						p_fof |= FormatOverrideFlag.WordWrap;
						break;

					case sprmPFWordBreak:
						p_fof |= FormatOverrideFlag.WordBreak;
						break;

					case sprmPFOverflowPunct:
						p_fof |= FormatOverrideFlag.Overflow;
						break;

					case sprmPLanguage:
						p_fof |= FormatOverrideFlag.Language;
						break;

					// Bullet codes, though paragraph properties, are reported through
					// OverrideFlag.
					case sprmPPn:
						p_Of |= OverrideFlag.Pn;
						break;
					
					case sprmPPnLevel:
						p_Of |= OverrideFlag.PnLevel;
						break;
					
					case sprmPPnNumbering:
						p_Of |= OverrideFlag.PnNumbering;
						break;
					
					case sprmPPnF:
						p_Of |= OverrideFlag.PnF;
						break;
					
					case sprmPPnFs:
						p_Of |= OverrideFlag.PnFs;
						break;

					case sprmPPnIndent:
						p_Of |= OverrideFlag.PnIndent;
						break;

					case sprmPPnStart:
						p_Of |= OverrideFlag.PnStart;
						break;

					case sprmPPnTxtb:
						p_Of |= OverrideFlag.PnTxtb;
						break;

					case sprmPPnTxta:
						p_Of |= OverrideFlag.PnTxta;
						break;

					case sprmPPnText:
						p_Of |= OverrideFlag.PnText;
						break;


					}
				int esz = GetEntrySize(I);

				if(esz < 0)
					return;
				else
					I += esz;
				}
			}

		/// <summary>
		/// Dump text description
		/// </summary>
		/// <param name="p_Doc"></param>
		/// <param name="p_Level"></param>
		/// <param name="p_Desc"></param>
		public void Dump(StyleSheet2 p_Doc, int p_Level, ArrayList p_Desc)
			{
			// Appends one readable line per recognized entry to p_Desc in stored order; codes
			// without a case, such as the bullet and language codes, add nothing.
			ushort prop;

			if(m_data == null)
				return;

			for(int I = 0 ; I < m_data.Length ; )
				{
				prop = (ushort)(m_data[I] + (m_data[I + 1] << 8));

				switch(prop)
					{
					case sprmCFBold:
						bool bold;
						bold = (m_data[I + 2] == 1);
						p_Desc.Add(string.Format("Bold = {0}", bold.ToString()));
						break;
					
					case sprmCFItalic:
						bool italic;
						italic = (m_data[I + 2] == 1);
						p_Desc.Add(string.Format("Italic = {0}", italic.ToString()));
						break;
					
					case sprmCFStrike:
						bool strike;
						strike = (m_data[I + 2] == 1);
						p_Desc.Add(string.Format("Strike = {0}", strike.ToString()));
						break;
					
					case sprmCKul:
						int ul;
						System.Drawing.Color cl;
						ul = m_data[I + 2];
						p_Desc.Add(string.Format("Underline = {0}", ul));
						break;
					
					case sprmCIco2:
						// The short operand is passed to Color.FromArgb(int) as is, and the
						// resulting color's ToString is what appears.
						cl = System.Drawing.Color.FromArgb(GetShort(I + 2));
						p_Desc.Add(string.Format("TextColor = {0}", cl.ToString()));
						break;

					case sprmCHighlight2:
						cl = System.Drawing.Color.FromArgb(GetShort(I + 2));
						p_Desc.Add(string.Format("BackColor = {0}", cl.ToString()));
						break;
					
					case sprmCFVanish:
						bool bHidden;
						string strHidden;
						bHidden = (m_data[I + 2] == 1);
						strHidden = bHidden.ToString();
						p_Desc.Add(string.Format("Hidden = {0}", strHidden));
						break;
					
					case sprmCFRMarkDel:
						bool bRevMarkDel;
						bRevMarkDel = (m_data[I + 2] == 1);
						p_Desc.Add(string.Format("RevMarkDel = {0}", bRevMarkDel.ToString()));
						break;

					case sprmCProtect:
						bool bProtected;
						bProtected = (m_data[I + 2] == 1);
						p_Desc.Add(string.Format("Protect = {0}", bProtected.ToString()));
						break;
					
					case sprmCIss:
						int ss;
						ss = m_data[I + 2];
						p_Desc.Add(string.Format("SuperSubScript = {0}", ss.ToString()));
						break;
					
					case sprmCRgFtc0:
						int i;
						i = (int)GetShort(I + 2);
						p_Desc.Add(string.Format("FontIndex = {0}", i.ToString()));
						break;
					
					case sprmCHps:
						int hps;
						hps = GetShort(I + 2);
						// Prints twice the stored short, so a stored 24 prints as 48.
						p_Desc.Add(string.Format("FontSize = {0}", hps * 2));
						break;
					
					case sprmCFSpec:
						int fspec;
						fspec = (int)m_data[I + 2];
						p_Desc.Add(string.Format("FSpec = {0}", fspec.ToString()));
						break;
					
					case sprmCFCaps:
						bool bCaps;
						bCaps = (m_data[I + 2] == 1);
						p_Desc.Add(string.Format("Caps = {0}", bCaps.ToString()));
						break;
					
					case sprmCHpsPos:
						int vpos;
						vpos = GetShort(I +2 );
						p_Desc.Add(string.Format("VPosition = {0}", vpos));
						break;
						//Paragraph formatting
					
					case sprmPJc:
						int align;
						align = m_data[I + 2];
						p_Desc.Add(string.Format("Justify = {0}", align));
						break;
					
					// Decoding mirrors ApplyParaFormat: bit 0 selects multiple-line mode and the
					// upper 16 bits hold the amount. In that mode the amount is divided by 240, so
					// 360 prints as 1.5 Lines; otherwise 0 prints Single and other values are
					// divided by 20 to give points.
					case sprmPdyaLine:
						int sp;
						sp = GetI4(I + 2);
						short fMult = (short)((sp >> 16) & 0xffff);
						if((sp & 0x1) != 0)
							{
							float slines = (float)fMult/240.0F;
							p_Desc.Add(string.Format("LineSpacing = {0} Lines", slines.ToString()));
							}
						else
							{
							if(fMult == 0)
								p_Desc.Add(string.Format("LineSpacing = Single"));
							else
								{
								float sratio = fMult/20.0F;
								// A negative amount is reported as Exactly and a positive one as
								// At least; the sign stays in the text, so -240 prints as Exactly
								// -12 pt.
								if(sratio < 0)
									p_Desc.Add(string.Format("LineSpacing = Exactly {0} pt", sratio.ToString()));
								else
									p_Desc.Add(string.Format("LineSpacing = At least {0} pt", sratio.ToString()));
								}
							}
						break;
					
					case sprmPDxaLeft:
						int left;
						left = GetShort(I + 2);
						// Indents are divided by 1440, the number of twips in an inch, so a stored
						// 720 prints as 0.5.
						float fLeft = left / 1440.0F;
						p_Desc.Add(string.Format("Left indent= {0}", fLeft.ToString()));
						break;
					
					case sprmPDxaRight:
						int right;
						right = GetShort(I + 2);
						float fRight = right/1440.0F;
						p_Desc.Add(string.Format("Right indent= {0}", fRight.ToString()));
						break;
					
					case sprmPDxaLeft1:
						int first;
						first = GetShort(I + 2);
						float fFirst = first/1440.0F;
						p_Desc.Add(string.Format("First line indent= {0}", fFirst.ToString()));
						break;
	
					case sprmPDyaBefore:
						int before;
						before = GetShort(I + 2);
						// Space before and after are printed raw, without the 1440 division used
						// for indents.
						p_Desc.Add(string.Format("Space before= {0}", before.ToString()));
						break;

					case sprmPDyaAfter:
						int after;
						after = GetShort(I + 2);
						p_Desc.Add(string.Format("Space after= {0}", after.ToString()));
						break;
					
					case sprmPChgTabs:
						int count;
						// Parses the same payload ApplyTabChanges reads, but straight from the
						// buffer: the delete count sits at I+3, one byte after the length byte.
						count = m_data[I + 2];
						byte ch_delLen = m_data[I + 3];
						// The add count follows the delete count and 4 bytes per deleted tab, two
						// shorts each; with 1 delete it is at I+8.
						byte ch_addLen = m_data[I + 4 + 4 * ch_delLen];

						short[] chg_del = new short[ch_delLen];
						short[] chg_add = new short[ch_delLen];
						short[] chg_add_pos = new short[ch_addLen];
						byte[] chg_add_ch = new byte[ch_addLen];

						//copy the data
						int i_pos = I +4;

						for(i = 0; i < ch_delLen; i++)
							{
							chg_del[i] = System.BitConverter.ToInt16(this.m_data, i_pos + (i * 2));
							}
						i_pos = i_pos + (ch_delLen* 2);
						for(i = 0; i < ch_delLen ; i++)
							{
							chg_add[i] = System.BitConverter.ToInt16(this.m_data, i_pos + (i * 2));
							}

						// Stepping past the second delete array and the add-count byte puts i_pos
						// on the first added position.
						i_pos = i_pos + (ch_delLen* 2) + 1;
						for(i = 0; i < ch_addLen ; i++)
							{
							chg_add_pos[i] = System.BitConverter.ToInt16(this.m_data, i_pos + (i * 2));
							}
						// Each added tab's descriptor byte follows all the added positions; with 1
						// delete and 2 adds they start at I+4+4+4+1 = I+13.
						System.Array.Copy(m_data, I + 4 + (ch_delLen * 4) + (ch_addLen * 2) + 1, chg_add_ch, 0, ch_addLen);

						//get the description
						System.Text.StringBuilder sb = new System.Text.StringBuilder();
						if(ch_addLen != 0)
							{
							sb.Append( "Add tabs: ");
							for(i = 0 ; i < ch_addLen ; i++)
								{
								// Positions are shown in inches with the descriptor byte in
								// brackets, so position 1440 with byte 0 prints as 1[0].
								float ff = (float)chg_add_pos[i] / 1440.0F;
								sb.Append(ff.ToString());
								sb.Append(string.Format("[{0}]", chg_add_ch[i]));
								if(i != ch_addLen - 1)
									sb.Append(", ");
								}
							p_Desc.Add(sb.ToString());
							}

						if(ch_delLen != 0)
							{
							sb = new System.Text.StringBuilder();
							sb.Append("Delete tabs: ");
							for(i = 0 ; i < ch_delLen ; i++)
								{
								float ff = (float)chg_del[i] / 1440.0F;
								sb.Append(ff.ToString());
								if(i != ch_delLen - 1)
									sb.Append(", ");
								}
							p_Desc.Add(sb.ToString());
							}
					

						break;

					case sprmPFWordBreak:
						bool bWordBreak;
						bWordBreak = (m_data[I + 2] != 0);
						p_Desc.Add(string.Format("Nowordbreak={0}", bWordBreak));
						break;

					case sprmPFOverflowPunct:
						bool bOverflowPunc;
						bOverflowPunc = (m_data[I + 2] != 0);
						p_Desc.Add(string.Format("Overflow punctuation={0}", bOverflowPunc));
						break;

					case sprmPFWordWrap:
						bool nowordwrap;
						nowordwrap = (m_data[I+2] != 0);
						p_Desc.Add(string.Format("Nowordwrap={0}", nowordwrap));
						break;

					case sprmPFBidi:
						p_Desc.Add( string.Format("Text direction= {0}",
							m_data[I + 2] == 0 ? "Left to right" : "Right to left") );
						break;


					}
				int esz = GetEntrySize(I);

				if(esz < 0)
					return;
				else
					I += esz;
				}
			}

		#endregion

		#region "Character properties"

		/// <summary> Add bold operand </summary>
		/// <param name="p_Bold"></param>
		public void SetBold(bool p_Bold)
		{
			// Convert.ToByte gives 1 for true and 0 for false; calling a setter again for the same
			// code overwrites the earlier operand in place instead of adding a second entry.
			AddByte(sprmCFBold, Convert.ToByte(p_Bold));
		}

		/// <summary> Add style bold operand</summary>
		/// <param name="p_Bold"></param>
		public void SetBoldStyle(bool p_Bold)
		{
			// Bit 7 is set in both cases, so true stores 0x81 and false 0x80, distinguishing these
			// operands from the plain 0 or 1 that SetBold writes.
			AddByte(sprmCFBold, (p_Bold)?(byte)((1 << 7) | 1):(byte)(1 << 7));
		}

		/// <summary> Add italic operand </summary>
		/// <param name="p_Italic"></param>
		public void SetItalic(bool p_Italic)
		{
			AddByte(sprmCFItalic, Convert.ToByte(p_Italic));
		}

		/// <summary> Add style italic operand </summary>
		/// <param name="p_Italic"></param>
		public void SetItalicStyle(bool p_Italic)
		{
			AddByte(sprmCFItalic, (p_Italic)?(byte)((1 << 7) | 1):(byte)(1 << 7));
			}

		/// <summary> Add Caps operand </summary>
		/// <param name="p_Caps"></param>
		public void SetCaps(bool p_Caps)
		{
			AddByte(sprmCFCaps, Convert.ToByte(p_Caps));
		}
		public void SetStrike(bool p_Strike)
			{
			AddByte(sprmCFStrike, Convert.ToByte(p_Strike));
			}

		/// <summary> Add  style Strike operand </summary>
		/// <param name="p_Strike"></param>
		public void SetStrikeStyle(bool p_Strike)
		{
			AddByte(sprmCFStrike, (p_Strike)?(byte)((1 << 7) | 1):(byte)(1 << 7));
		}

		/// <summary> Add underline style operand </summary>
		/// <param name="p_Underline"></param>
		public void SetUnderlineStyle(byte p_Underline)
		{
			AddByte(sprmCKul, p_Underline);
		}

		/// <summary> Add hidden operand </summary>
		/// <param name="p_Hidden"></param>
		public void SetHidden(bool p_Hidden)
		{
			AddByte(sprmCFVanish, Convert.ToByte(p_Hidden));
		}

		/// <summary> Add font index operand </summary>
		/// <param name="p_FontIndex"></param>
		public void SetFontIndex(short p_FontIndex)
		{
			AddShort(sprmCRgFtc0, p_FontIndex);
		}

		/// <summary> Add font size operand </summary>
		/// <param name="p_FontSize"></param>
		public void SetFontSize(short p_FontSize)
		{
			AddShort(sprmCHps, p_FontSize);
		}

		/// <summary> Add text color operand </summary>
		/// <param name="p_TextColor"></param>
		public void SetTextColor(short p_TextColor)
		{
			AddShort(sprmCIco2, p_TextColor);
		}

		/// <summary> Add back color operand </summary>
		/// <param name="p_BackColor"></param>
		public void SetBackColor(short p_BackColor)
		{
			AddShort(sprmCHighlight2, p_BackColor);
		}

		/// <summary> Add rev deleted operand </summary>
		/// <param name="p_RevDeleted"></param>
		public void SetRevDeleted(bool p_RevDeleted)
		{
			AddByte(sprmCFRMarkDel, Convert.ToByte(p_RevDeleted));
		}

		/// <summary> Add protect operand </summary>
		public void SetProtect(bool p_Protect)
		{
			AddByte(sprmCProtect, Convert.ToByte(p_Protect));
		}

		/// <summary> Add subscript operand </summary>
		/// <param name="p_Supersubscript"></param>
		public void SetSupersubscript(byte p_Supersubscript)
		{
			AddByte(sprmCIss, p_Supersubscript);
		}

		/// <summary> Add FSpec operand </summary>
		/// <param name="p_FSpec"></param>
		public void SetFSpec(bool p_FSpec)
			{
			AddByte(sprmCFSpec, Convert.ToByte(p_FSpec));
			}

		/// <summary> Add PicLocation operand </summary>
		/// <param name="p_PicLocation"></param>
		public void SetPicLocation(int p_PicLocation)
			{
			// The code falls in the 0x6000 class, so the entry is 6 bytes with the int stored low
			// byte first.
			AddI4(sprmCPicLocation, p_PicLocation);
			}

		public void SetTableLocation(int p_tblLocation)
			{
			AddI4(sprmCTableLocation, p_tblLocation);
			}
		/// <summary> Add VPosition operand </summary>
		/// <param name="p_VPosition"></param>
		public void SetVPosition(short p_VPosition)
		{
			AddShort(sprmCHpsPos, p_VPosition);
		}

		/// <summary> Add href operand</summary>
		/// <param name="p_href"></param>
		public void SetHyperlink(short p_href)
			{
			AddShort(sprmHyperlink, p_href);
			}
		#endregion

		#region "Paragraph properties"

		/// <summary> Add ParaSpaceBefore operand </summary>
		/// <param name="p_SpaceBefore"></param>
		public void SetParaSpaceBefore(ushort p_SpaceBefore)
		{
			// Stored through AddUShort, but ApplyParaFormat reads it back with GetShort, so values
			// above 32767 come back negative: 40000 reads as -25536.
			AddUShort(sprmPDyaBefore, p_SpaceBefore);
		}

		/// <summary> Add ParaSpaceAfter operand </summary>
		/// <param name="p_SpaceAfter"></param>
		public void SetParaSpaceAfter(ushort p_SpaceAfter)
		{
			AddUShort(sprmPDyaAfter, p_SpaceAfter);
		}

		/// <summary> Add Justify operand </summary>
		/// <param name="p_Justify"></param>
		public void SetJustify(byte p_Justify)
		{
			AddByte(sprmPJc, p_Justify);
		}

		/// <summary> Add Indent operand </summary>
		/// <param name="p_Indent"></param>
		public void SetIndent(short p_Indent)
		{
			AddShort(sprmPDxaLeft, p_Indent);
		}

		/// <summary> Add text direction </summary>
		public void SetRightToLeft(bool p_R2L)
		{
			AddByte(sprmPFBidi, Convert.ToByte(p_R2L));
		}

		/// <summary> Add hang indent operand </summary>
		/// <param name="p_HangIndent"></param>
		public void SetHangIndent(short p_HangIndent)
		{
			AddShort(sprmPDxaLeft1, p_HangIndent);
		}

		/// <summary> Add RightIndent operand </summary>
		/// <param name="p_RightIndent"></param>
		public void SetRightIndent(short p_RightIndent)
		{
			AddShort(sprmPDxaRight, p_RightIndent);
		}

		/// <summary> Add no word break operand </summary>
		public void SetWordBreak(bool p_WordBreak)
		{
			// Stores 1 or 0; ApplyParaFormat copies a non-zero byte into nowordbreak, so passing
			// true here sets that field to true.
			AddByte(sprmPFWordBreak, Convert.ToByte(p_WordBreak));
		}

		/// <summary> Add no word wrap operand </summary>
		public void SetWordWrap(bool p_WordWrap)
			{
			AddByte(sprmPFWordWrap, Convert.ToByte(p_WordWrap));
			}

		/// <summary> Add no overflow punctuation operand </summary>
		public void SetOverflowPunc(bool p_OverflowPunc)
		{
			AddByte(sprmPFOverflowPunct, Convert.ToByte(p_OverflowPunc));
			}

		/// <summary> Add tab changes operands </summary>
		public void SetTabChanges(byte[] p_TabChanges)
		{
			// The array becomes the whole operand after the code, so its first byte must be the
			// count of bytes that follow it, which GetEntrySize reads to find the entry's end; a
			// 10-byte array starts with 9.
			AddVarLen(sprmPChgTabs, p_TabChanges);
		}

		/// <summary> Add line space operand </summary>
		/// <param name="p_LineSpace"></param>
		public void SetLineSpace(LineSpacing2 p_LineSpace)
		{
			// Packs the flag into bit 0 and dyaLine into the upper 16 bits, the layout
			// ApplyParaFormat and Dump unpack; dyaLine 360 with the flag set gives 0x01680001.
			int dyaLine = p_LineSpace.fMultLinespace?1:0;
			dyaLine += p_LineSpace.dyaLine << 16;
			
			AddI4(sprmPdyaLine, dyaLine);
		}

		/// <summary> Add language operand </summary>
		/// <param name="p_Language"></param> 
		public void SetLanguage(short p_Language)
		{
			AddShort(sprmPLanguage, p_Language);
		}
		#endregion
		#region "Paragraph properties -(bullets)"

		/// <summary>
		/// Bullet setters follow the same pattern as the others: one entry per code, replaced on
		/// repeat calls.
		/// </summary>
		public void SetPnStatus(bool p_bEnable)
			{
			AddByte(sprmPPn, Convert.ToByte(p_bEnable));
			}
		public void SetPnLevel(short p_nLevel)
			{
			AddShort(sprmPPnLevel, p_nLevel);
			}
		public void SetPnNumberingStyle(short p_snStyle)
			{
			AddShort(sprmPPnNumbering, p_snStyle);
			}
		public void SetPnIndent(short p_nIndent)
			{
			AddShort(sprmPPnIndent, p_nIndent);
			}
		public void SetPnStart(short p_nStart)
			{
			AddShort(sprmPPnStart, p_nStart);
			}
		public void SetPnFontIndex(short p_nIndex)
			{
			AddShort(sprmPPnF, p_nIndex);
			}
		public void SetPnFontSize(short p_nSize)
			{
			AddShort(sprmPPnFs, p_nSize);
			}
		/// <summary>
		/// The array must start with the count of bytes after it, which GetEntrySize and
		/// GetVarString both rely on; the text that follows is read back as UTF-16, so one
		/// character needs {2, low, high}.
		/// </summary>
		public void SetPnTextb(byte[] p_bStr)
			{
			AddVarLen(sprmPPnTxtb, p_bStr);
			}
		public void SetPnTexta(byte[] p_bStr)
			{
			AddVarLen(sprmPPnTxta, p_bStr);
			}
		public void SetPnText(byte[] p_bStr)
			{
			AddVarLen(sprmPPnText, p_bStr);
			}
		#endregion

		#region Private members
		/// <summary>
		/// Find entry in formatOverride.
		/// if sorted by operand code, and found return entry offset 
		/// else return where you should insert
		/// </summary>
		/// <param name="p_ModifierCode"></param>
		/// <param name="p_Found"></param>
		/// <returns></returns>
		private int FindEntry(ushort p_ModifierCode, ref bool p_Found)
		{
			// An empty buffer reports not found at offset 0, which is where InsertBytes creates
			// the first entry.
			if(m_data == null)
			{
				p_Found = false;
				return 0;
			}

			int SRSize = m_data.Length;
			// Offset of the first entry whose code is larger than the one sought; -1 means none
			// seen yet.
			int insertPos = -1;

			for(int I = 0 ; I < SRSize ;)
			{
				ushort code = (ushort)(m_data[I] | (m_data[I+1]<<8));
				// Only the first larger code is kept, so a new entry goes before it and a buffer
				// built only through these Add methods stays in ascending code order. Example:
				// codes 0x0835 and 0x4843 at offsets 0 and 3; looking up 0x2a3e returns 3 with
				// p_Found false.
				if(insertPos == -1 && code > p_ModifierCode)
					insertPos = I;
				// The scan continues past the insertion point, so a match is found wherever it
				// sits in the buffer.
				if(code == p_ModifierCode)
				{
					p_Found = true;
					return I;
				}
				int esize = GetEntrySize(I);
				// A negative size ends the search and the method returns -1.
				if(esize < 0) return -1; 

				I += esize;
			}
			p_Found = false;
			// No larger code was seen, so the new entry goes at the end.
			if(insertPos == -1)
				insertPos = SRSize;
			return insertPos;
		}

		/// <summary>
		/// Get Entry size. Basic on this position.
		/// </summary>
		/// <param name="p_I"></param>
		/// <returns></returns>
		private int GetEntrySize(int p_I)
		{
			// Returns the size of the whole entry at p_I, code bytes included.
			int code = (ushort)((Convert.ToUInt32(m_data[p_I + 1])<< 8) + m_data[p_I]);

			// Only the top nibble picks the size class; the lower 12 bits matter only for the
			// variable-size codes named below.
			int type = code & 0xf000;

			switch(type)
			{
				case OPERSIZE_VAR:
					switch (code)
					{
						case sprmTDefTable:
							// Gives 3 plus the 16-bit little-endian count stored at offsets 2 and
							// 3.
							return 4 + ((Convert.ToInt32(m_data[p_I + 3])<< 8)+ m_data[p_I + 2]) - 1;
						case sprmTDefTable10:
							return 4 + ((Convert.ToInt32(m_data[p_I + 3])<< 8)+ m_data[p_I + 2]) - 1;
						case sprmPPnTxtb:
						case sprmPPnTxta:
						case sprmPPnText:
							// Two code bytes, one length byte at offset 2, then that many payload
							// bytes.
							return 3 + m_data[p_I + 2];
						case sprmPChgTabs:
							int tab = m_data[p_I + 2];
							// A count of 0xff marks the complex form, sized from the delete and
							// add counts: 1 + 4 bytes per deleted tab + 1 + 3 bytes per added tab
							// (a short position and a descriptor byte). With 1 delete and 2 adds
							// that is 2 + 4 + 6 = 12, so the entry is 15 bytes.
							if(tab == 0xff)
								{
								//complex format
								byte ch_delLen = m_data[p_I + 3];
								byte ch_addLen = m_data[p_I + 4 + 4 * ch_delLen];
								tab = 2 + ch_delLen * 4 + ch_addLen * 3; 
								}
							return 3 + tab;
						default:
							// Other variable-size codes carry a little-endian 16-bit count at
							// offsets 2 and 3, so the entry is 4 bytes plus that count.
							return 4 + (Convert.ToInt32(m_data[p_I + 3])<< 8)+ m_data[p_I + 2];
					}
				// The 0xe000 class has a 3-byte operand, 0xa000, 0x8000 and 0x4000 a 2-byte one,
				// and 0x6000 a 4-byte one.
				case OPERSIZE_3BYTES:
					return 5;
				case OPERSIZE_2BYTESC:
				case OPERSIZE_2BYTESB:
					return 4;
				case OPERSIZE_4BYTES:
					return 6;
				case OPERSIZE_2BYTES:
					return 4;
			}
			// Every other class, including 0x0000 and 0x2000, has a one-byte operand.
			return 3;
		}
		#endregion

		#region private member
		/// <summary>
		/// Add Operand - Byte
		/// </summary>
		/// <param name="p_ModifierCode"></param>
		/// <param name="p_Modifier"></param>
		private void AddByte(ushort p_ModifierCode, byte p_Modifier)
		{
			bool exist = false;
			int  entryos = FindEntry(p_ModifierCode, ref exist);

			// An entry's size depends only on its code, so an existing entry already has exactly 3
			// bytes and is overwritten in place; otherwise 3 bytes are opened at the offset
			// FindEntry chose.
			if(!exist) InsertBytes(entryos, 3);

			// Code first, low byte before high, then the operand.
			m_data[entryos] = (byte)(p_ModifierCode & 0xffu);
			m_data[entryos + 1] = (byte)((p_ModifierCode >> 8) & 0xffu);
			m_data[entryos + 2] = (byte)p_Modifier;
		}

		/// <summary>
		/// Add Operand - short
		/// </summary>
		/// <param name="p_ModifierCode"></param>
		/// <param name="p_Modifier"></param>
		private void AddShort(ushort p_ModifierCode, short p_Modifier)
		{
			bool exist = false;
			int entryos = FindEntry(p_ModifierCode, ref exist);
			// Same pattern with 4 bytes; the short is split into low and high bytes.
			if(!exist) InsertBytes(entryos, 4);
			
			m_data[entryos] = (byte)(p_ModifierCode & 0xffu);
			m_data[entryos + 1] = (byte)((p_ModifierCode >> 8) & 0xffu);
			m_data[entryos + 2] = (byte)(p_Modifier & 0xffu);
			m_data[entryos + 3] = (byte)((p_Modifier >> 8) & 0xffu);
		}

		/// <summary>
		/// Writes the same bytes as AddShort; only the parameter type differs, so values up to
		/// 65535 can be passed without a cast.
		/// </summary>
		private void AddUShort(ushort p_ModifierCode, ushort p_Modifier)
		{
			bool exist = false;
			int entryos = FindEntry(p_ModifierCode, ref exist);
			if(!exist) InsertBytes(entryos, 4);
			
			m_data[entryos] = (byte)(p_ModifierCode & 0xffu);
			m_data[entryos + 1] = (byte)((p_ModifierCode >> 8) & 0xffu);
			m_data[entryos + 2] = (byte)(p_Modifier & 0xffu);
			m_data[entryos + 3] = (byte)((p_Modifier >> 8) & 0xffu);
		}
		/// <summary>
		/// Add Operand - integer
		/// </summary>
		/// <param name="p_ModifierCode"></param>
		/// <param name="p_Modifier"></param>
		private void AddI4(ushort p_ModifierCode, int p_Modifier)
		{
			bool exist = false;
			int entryos = FindEntry(p_ModifierCode, ref exist);
			// Six bytes: the code, then the int from its lowest byte to its highest.
			if(!exist) InsertBytes(entryos, 6);

			m_data[entryos] = (byte)(p_ModifierCode & 0xffu);
			m_data[entryos + 1] = (byte)((p_ModifierCode >> 8) & 0xffu);
			m_data[entryos + 2] = (byte)(p_Modifier & 0xff);
			m_data[entryos + 3] = (byte)((p_Modifier >> 8) & 0xff);
			m_data[entryos + 4] = (byte)((p_Modifier >> 16) & 0xff);
			m_data[entryos + 5] = (byte)((p_Modifier >> 24) & 0xff);
		}

		/// <summary>
		/// Add Operand - VarLen
		/// </summary>
		/// <param name="p_ModifierCode"></param>
		/// <param name="p_Modifier"></param>
		private void AddVarLen(ushort p_ModifierCode, byte[] p_Modifier)
		{
			bool exist = false;
			// The new entry is 2 code bytes plus the whole array, so the array must begin with
			// whatever length byte GetEntrySize expects for this code.
			int  modLength = p_Modifier.Length;
			int  entryos = FindEntry(p_ModifierCode, ref exist);

			// An existing entry may have a different size, so the buffer is grown or shrunk at the
			// entry's start by the difference before overwriting. Example: replacing a 10-byte
			// entry with a 6-byte array (an 8-byte entry) deletes 2 bytes, pulling the following
			// entries back so they stay contiguous.
			if(exist)
			{
				int esize = GetEntrySize(entryos);
				if(esize != modLength + 2)
				{        
					int deltalength = modLength + 2 - esize;
				
					if(deltalength > 0)
						InsertBytes(entryos, deltalength);
					else 
						DeleteBytes(entryos, -deltalength);
				} 
			}
			else
				InsertBytes(entryos, 2 + modLength); 

			m_data[entryos] = (byte)(p_ModifierCode & 0xff);
			m_data[entryos + 1] = (byte)((p_ModifierCode >> 8) & 0xff);
			// Writes the array straight after the code, completing the entry.
			p_Modifier.CopyTo(m_data, entryos + 2);
		}

		/// <summary>
		/// Insert buffer
		/// </summary>
		/// <param name="p_N"></param>
		private void InsertBytes(int p_Start, int p_N)
		{
			// dlen is the old length; the new array gets p_N more bytes.
			int dlen = (m_data == null) ? 0 : m_data.Length;
			int seglen = dlen + p_N;

			// With no buffer yet a bare p_N-byte array is made; FindEntry returns 0 for an empty
			// buffer, so no other start offset arrives here.
			if(m_data == null)
			{
				m_data = new byte[p_N];
				return;
			}
			byte[] newBuf = new byte[seglen];
			// The old bytes land at the same offsets in the larger array before the tail is moved.
			Array.Copy(m_data, 0, newBuf, 0, m_data.Length);
				
			m_data = newBuf;

			// Shifts everything from p_Start right by p_N within the new array; Array.Copy handles
			// the overlap as if through a temporary copy. Example: 7 bytes, inserting 3 at offset
			// 3 moves bytes 3-6 to 6-9, and bytes 3-5 keep old values for the caller to overwrite.
			if(p_Start != dlen)
				Array.Copy(m_data, p_Start, m_data, p_Start + p_N, dlen - p_Start);

		}

		/// <summary>
		/// Delete length at position
		/// </summary>
		/// <param name="p_Start"></param>
		/// <param name="p_Length"></param>
		private void DeleteBytes(int p_Start, int p_Length)
		{
			// Removes p_Length bytes at p_Start by copying the parts before and after them into a
			// shorter array.
			int dlen = (m_data == null) ? 0 : m_data.Length;

			// Removing everything leaves null, the same empty state Clear produces, rather than a
			// zero-length array.
			if((p_Start == 0) && (p_Length == dlen))
				{
				m_data = null;
				return;
				} 
			// Example: deleting 2 bytes at offset 4 from 10 copies bytes 0-3 and 6-9 into an
			// 8-byte array.
			byte[] newBuf = new byte[dlen - p_Length];

			if(p_Start != 0)
				Array.Copy(m_data, 0, newBuf, 0, p_Start);

			if(p_Start + p_Length != dlen)
				Array.Copy(m_data, p_Start + p_Length, newBuf, p_Start, dlen - p_Start - p_Length);	

			m_data = newBuf;
		}

		/// <summary>
		/// Append zero to buffer
		/// </summary>
		/// <param name="p_N"></param>
		private void Grow(int p_N)
		{
			// An empty buffer becomes p_N zero bytes.
			if(m_data == null)
			{
				m_data = new byte[p_N];
				return;
			}
			// The replacement array is p_N bytes longer than the current one and starts
			// zero-filled.
			m_data = new byte[m_data.Length + p_N];
		}

		/// <summary>
		/// Edits p_Format's tab list from a payload without the entry's code and length byte.
		/// Layout: delete count, that many shorts, a second array of the same number of shorts, the
		/// add count, the added positions as shorts, then one descriptor byte per added tab; 1
		/// delete and 1 add take 9 bytes.
		/// </summary>
		private static void ApplyTabChanges(ParagraphProperties p_Format, byte[] p_Prop_chg)
			{

			// An empty payload changes nothing.
			if(p_Prop_chg.Length == 0) return;

			byte ch_delLen = p_Prop_chg[0];
			// The add count follows 1 + 4 bytes per delete; with 2 deletes it is at index 9.
			byte ch_addLen = p_Prop_chg[1 + ch_delLen * 4];

			short[] chg_del = new short[ch_delLen];
			short[] chg_add = new short[ch_delLen];
			short[] chg_add_pos = new short[ch_addLen];
			byte[] chg_add_ch = new byte[ch_addLen];
	
			//copy the data
			int i;
			int i_pos = 1;

			for(i = 0 ; i < ch_delLen ; i++)
				{
				// BitConverter reads in the machine's byte order, which matches the stored
				// low-byte-first layout on little-endian platforms.
				chg_del[i] = System.BitConverter.ToInt16(p_Prop_chg, i_pos + (i * 2));
				}
			i_pos = i_pos + (ch_delLen* 2);
			for(i = 0 ; i < ch_delLen ; i++)
				{
				chg_add[i] = System.BitConverter.ToInt16(p_Prop_chg, i_pos + (i * 2));
				}
			// Skipping the second delete array and the add-count byte reaches the first added
			// position.
			i_pos = i_pos + (ch_delLen* 2) + 1;
			for(i = 0 ; i < ch_addLen ; i++)
				{
				chg_add_pos[i] = System.BitConverter.ToInt16(p_Prop_chg, i_pos + (i * 2));
				}
			// Descriptor bytes start after the added positions; with 1 delete and 1 add that is
			// index 1+4+2+1 = 8, the last of the 9 bytes.
			System.Array.Copy(p_Prop_chg, 1 + (ch_delLen * 4) + (ch_addLen * 2) + 1, chg_add_ch, 0, ch_addLen);
			// Apply tab changes
			if(ch_delLen != 0 && p_Format.dxTab != null)
				{
				// Each existing tab stop equal to any deleted position is removed together with
				// its descriptor at the same index, since dxTab and tabDesc are kept as parallel
				// lists.
				for(i = 0 ;  i < p_Format.dxTab.Count ; ++i)
					{
					for(int j = 0 ; j < ch_delLen ; ++j)
						{
						if(chg_del[j] == (short)p_Format.dxTab[i])
							{
							p_Format.dxTab.RemoveAt(i);
							p_Format.tabDesc.RemoveAt(i);
							// Stepping back makes the loop re-examine the index that now holds the
							// next tab stop, so adjacent matches are not skipped.
							--i;
							break;
							}
						}
					}

				}
			// Added tabs are appended after the existing ones with no sorting or duplicate check;
			// both lists are created first if the format has none.
			if(ch_addLen != 0)
				{
				if(p_Format.dxTab == null) p_Format.dxTab = new System.Collections.Generic.List<int>();
				if(p_Format.tabDesc == null) p_Format.tabDesc = new System.Collections.Generic.List<byte>();
				for(i = 0 ; i < ch_addLen ; ++i)
					{
					p_Format.dxTab.Add((int)chg_add_pos[i]);
					p_Format.tabDesc.Add(chg_add_ch[i]);
					}
				}
			}

		#endregion

		#region ICloneable implementation

		/// <summary>
		/// Returns an independent buffer: the array copy means later edits to either do not show in
		/// the other, and an empty buffer clones to an empty one.
		/// </summary>
		public object Clone()
			{
			SprmBuffer myClone = new SprmBuffer();
			if(m_data != null)
				{
				myClone.m_data = (byte[])this.m_data.Clone();
				}
			return myClone;
			}
		#endregion
		}
	}
