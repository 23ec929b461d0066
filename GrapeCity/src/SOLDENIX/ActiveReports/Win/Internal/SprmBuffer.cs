/*
 * Keeps a list of formatting changes, packed into one little-endian byte array of entries. Each
 * entry is a 2-byte code followed by an operand. The operand's length comes from the code's top
 * four bits or, for variable-size codes, from a count stored after the code. The Set methods go
 * through AddByte, AddShort, AddUShort, AddI4 or AddVarLen, which call FindEntry to overwrite an
 * entry with the same code or to insert a new one before the first larger code. The readers
 * (Merge, ApplyCharFormat, ApplyParaFormat, GetOverrideFlags, Dump) walk the array from offset 0,
 * switch on each code and advance by GetEntrySize, skipping codes they do not handle. m_data is
 * the sole instance field, and null stands for an empty buffer.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Text;
using System.Collections.Generic;

using GrapeCity.ActiveReports.Win.DDWord;

namespace GrapeCity.ActiveReports.Win.Internal
{

    #region class SprmBuffer
    /// <summary>
    /// Holds one set of entries and can copy itself: Clone and CopyFrom both give the receiver its
    /// own byte array, so later Add calls on one buffer do not change the other.
    /// </summary>
    internal sealed class SprmBuffer : System.ICloneable
    {
        /// <summary>
        /// Bits that GetOverrideFlags ORs into its first argument, one for each character or
        /// numbering code it finds. A set bit means the buffer carries that property, whatever its
        /// operand value.
        /// </summary>
        [Flags]
        public enum OverrideFlag : uint {
            Bold            = 0x00000001,
            Caps            = 0x00000002,
            Italic          = 0x00000004,
            Strike          = 0x00000008,
            Underline       = 0x00000010,
            TextColor       = 0x00000020,
            BackColor       = 0x00000040,
            FontIndex       = 0x00000080,
            FontSize        = 0x00000100,
            VPosition       = 0x00000200,
            Hidden          = 0x00000400,
            RevisionMarkDel = 0x00000800,
            Protected       = 0x00001000,
            SuperSubScript  = 0x00002000,
            Pn              = 0x00004000,
            PnLevel         = 0x00008000,
            PnNumbering     = 0x00010000,
            PnIndent        = 0x00020000,
            PnStart         = 0x00040000,
            PnF             = 0x00080000,
            PnFs            = 0x00100000,
            PnTxtb          = 0x00200000,
            PnTxta          = 0x00400000,
            PnText          = 0x00800000
        }
        /// <summary>
        /// Bits that GetOverrideFlags ORs into its second argument for paragraph-level codes. FSpec
        /// also lands here, even though its code sits with the character codes.
        /// </summary>
        [Flags]
        public enum FormatOverrideFlag : uint
        {
            Justify		        = 0x00000001,
            FSpec		        = 0x00000002,
            LineSpacing         = 0x00000004,
            LeftIndent		    = 0x00000008,
            RightToLeft         = 0x00000010,
            RightIndent         = 0x00000020,
            HangIndent          = 0x00000040,
            SpaceBefore         = 0x00000080,
            SpaceAfter          = 0x00000100,
            Tabs                = 0x00000200,
            WordBreak           = 0x00000400,
            WordWrap            = 0x00000800,
            Overflow            = 0x00001000,
            Language            = 0x00002000,
          }

        /// <summary>
        /// GetEntrySize compares these with code &amp; 0xF000, so the top four bits of a code
        /// decide its operand size: 0xE000 gives 3 bytes, 0x6000 gives 4, 0x4000, 0x8000 and 0xA000
        /// give 2, 0xC000 means variable length, and any other nibble (0x0000, 0x2000, 0xD000)
        /// falls through to 1 byte.
        /// </summary>
        const int OPERSIZE_BIT    = 0x0000;
        const int OPERSIZE_3BYTES = OPERSIZE_BIT  |  0xe000;
        const int OPERSIZE_VAR    = 0xc000;
        const int OPERSIZE_2BYTESC= 0xa000;
        const int OPERSIZE_2BYTESB= 0x8000;
        const int OPERSIZE_4BYTES = 0x6000;
        const int OPERSIZE_2BYTES = 0x4000;
        const int OPERSIZE_BYTE   = 0x2000;
        const int MODTYPE_EX      = 0x0200;
        const int MODTYPE_PAP     = 0x0400;
        const int MODTYPE_CHP     = 0x0800;
        const int MODTYPE_PIC     = 0x0c00;
        const int MODTYPE_SEP     = 0x1000;
        const int MODTYPE_TAP     = 0xd00;
        const int MODTYPE_TROW    = 0xe00;
        const int MODTYPE_TCELL   = 0xf00;
        const int MODCODE_SIZE    = 2;
        const int sprmTDefTable   = 54792;
        const int sprmTDefTable10 = 54790;

        /// <summary>
        /// Decimal codes and hex codes share one numbering. For example, 2101 is 0x0835, whose top
        /// nibble 0 gives a 1-byte operand, and 18499 is 0x4843, whose nibble 0x4 gives a 2-byte
        /// operand.
        /// </summary>
        const int sprmCFBold        = 2101;
        const int sprmCFItalic      = 2102;
        const int sprmCFStrike      = 2103;
        const int sprmCKul			= 0x2A3E;
        const int sprmCIco2         = 18498;
        const int sprmCHps          = 18499;
        const int sprmCHighlight2   = 18956;
        const int sprmCFVanish      = 2108;
        const int sprmCFRMarkDel    = 2048;
        const int sprmCProtect      = 2176;
        const int sprmCIss          = 10824;
        const int sprmCRgFtc0       = 19023;
        const int sprmCFSpec		= 2133;
        const int sprmCPicLocation  = 27139;
        const int sprmCTableLocation = 27140;
        const int sprmCFCaps        = 2177;
        const int sprmCHpsPos       = 18501;
        /// <summary>
        /// Paragraph codes. 33806 is 0x840E and 42003 is 0xA413, both 2-byte operands; 25618 is
        /// 0x6412, a 4-byte operand; 50709 is 0xC615, a variable-length operand.
        /// </summary>
        const int sprmPJc			= 9219;         //Justification
        const int sprmPDxaRight		= 33806;
        const int sprmPDxaLeft		= 33807;
        const int sprmPDxaLeft1     = 33809;
        const int sprmPChgTabsPapx  = 50701;
        const int sprmPChgTabs		= 50709;        //Add / Del tabstops
        const int sprmPDyaBefore    = 42003;        //space before paragraph
        const int sprmPDyaAfter     = 42004;        //space after paragraph
        const int sprmPFWordWrap    = 9268;
        const int sprmPFWordBreak	= 0x2480;       //no word break
        const int sprmPFOverflowPunct = 9269;       //punctuation can expand margin
        const int sprmPdyaLine      = 25618;        //linespacing
        const int sprmPFBidi		= 9281;
        const int sprmTap           = 0xCF01;
        const int sprmTableRow      = 0xCE01;
        const int sprmTableCell     = 0xCF01;
        const int sprmPLanguage     = 33859;
        const int sprmPPn			= 0x0444;	//bullet/number indicator
        const int sprmPPnLevel		= 17477;
        const int sprmPPnNumbering	= 17478;
        const int sprmPPnIndent     = 17479;
        const int sprmPPnStart		= 17480;
        const int sprmPPnF			= 17481;
        const int sprmPPnFs			= 17488;
        const int sprmPPnTxtb		= 50769;
        const int sprmPPnTxta		= 50770;
        const int sprmPPnText		= 50771;
        const int sprmHyperlink     = 0x4860;

        const int  MODSIZE = 2;

        /// <summary>
        /// Entries laid out back to back as code low byte, code high byte, then operand; null when
        /// nothing has been added or after Clear or a full delete.
        /// </summary>
        private byte[] m_data;

        /// <summary>
        /// Hands out the live array, not a copy, so a caller that writes into it changes this
        /// buffer, and the next Add may swap in a different array.
        /// </summary>
        public byte[] GetData()
        {
            return m_data;
        }

        // Clear the stuff.
        public void Clear()
        {
            // Dropping the array makes Length 0 and makes every reader return at once.
            m_data = null;
        }

        /// <summary>
        /// Counts bytes, not entries; a buffer holding bold and font size is 3 + 4 = 7 bytes long.
        /// </summary>
        public int Length
        {
            get
            {
                if (m_data != null)
                    return m_data.Length;
                else
                    return 0;
            }
        }

        // Copy the data from another SprmBuffer.
        public void CopyFrom(SprmBuffer a)
        {
            // Clearing first means a source with no data leaves this buffer empty rather than
            // keeping its old entries.
            Clear();

            if (a.m_data == null)
            {
                return;
            }

            // A fresh array of the same size keeps the two buffers independent after the copy.
            m_data = new byte[a.Length];
            Array.Copy(a.GetData(), m_data, a.Length);
        }

        /// <summary>
        /// Extract the ModCode type (2 bytes) at offset a.
        /// </summary>
        private UInt16 GetModCode(int a)
        {
            // Code bytes are little-endian: bytes 0x35, 0x08 give 0x0835 (2101).
            return (UInt16)(m_data[a] | Convert.ToUInt16(m_data[a+1]) << 8);
        }

        /// <summary>
        /// Extract a 4-byte integer (goes in the Windows order)
        /// </summary>
        private int GetI4(int a)
        {
            // Assembles four bytes low to high; bytes 0x01, 0x00, 0x68, 0x01 give 0x01680001.
            return m_data[a] | (m_data[a + 1] << 8) | (m_data[a + 2] << 16) | (m_data[a + 3] << 24);
        }

        /// <summary>
        /// Extract a short (2-byte) integer (always little-endian)
        /// </summary>
        private short GetShort(int a)
        {
            // The cast to short keeps the sign: bytes 0x10, 0xFF give 0xFF10, which is -240.
            return (short)(m_data[a] | (Convert.ToUInt16(m_data[a + 1]) << 8));
        }

        /// <summary>
        /// Extract a byte at offset "a"
        /// </summary>
        private Byte GetByte(int a)
        {
            return m_data[a];
        }

        /// <summary>
        /// Extract a variable length string
        /// </summary>
        private String GetVarString(int a)
        {
            // a is the offset of the whole entry, so the count byte is at a+2 and the text starts
            // at a+3. The count is in bytes, so 6 bytes decode as 3 UTF-16 little-endian
            // characters.
            int cb = m_data[a+2];
            Byte[] xst = new Byte[cb];
            Array.Copy(m_data, a+3, xst, 0, cb);
            return System.Text.Encoding.Unicode.GetString(xst);
        }

        // Merge the CHP/CEX data from the argument into the current object.
        public void Merge(SprmBuffer a)
        {
            int i,len;

            // Walks the other buffer's entries in order and re-adds each one here, so an entry
            // with the same code replaces this buffer's value and a new code is inserted in sorted
            // position.
            len = a.Length;
            i = 0;
            while (i < len)
            {
                // The size includes the 2-byte code, so 6, 4 and 3 mean 4-, 2- and 1-byte
                // operands.
                int s = a.GetEntrySize(i);

                switch (s)
                {
                    case 6:
                        AddI4(a.GetModCode(i), a.GetI4(i+2));
                        break;
                    case 4:
                        AddShort(a.GetModCode(i), a.GetShort(i+2));
                        break;
                    case 3:
                        AddByte(a.GetModCode(i), a.GetByte(i+2));
                        break;
                    // Variable-length entries and 3-byte-operand entries (size 5) are not copied;
                    // the loop still steps past them using their size.
                    default:
                        break;
                }

                // Advancing by the entry size keeps i on a code boundary; one wrong size would
                // make every later read misaligned.
                i += s;
            }
        }

        #region set character formatting (some execution)

        /// <summary>
        /// Apply the CHP formatting.
        /// </summary>
        public void ApplyCharFormat(CharacterProperties format)
        {
            if (m_data == null)
                return;
            int i = 0;
            while (i < m_data.Length)
            {
                // Assumes at least two bytes remain at i, which holds as long as every earlier
                // entry's size was right.
                ushort mc =  (UInt16)(m_data[i] + (m_data[i + 1] << 8));
                switch (mc)
                {
                    case sprmCFBold:
                        // Only an operand of exactly 1 reads as true. The 0x80 and 0x81 operands
                        // written by SetBoldStyle, SetItalicStyle and SetStrikeStyle read as false
                        // here.
                        format.bBold = (m_data[i + 2] == 1);
                        break;
                    case sprmCFItalic:
                        format.bItalic = (m_data[i + 2] == 1);
                        break;
                    case sprmCFStrike:
                        format.bStrike = (m_data[i + 2] == 1);
                        break;
                    case sprmCKul:
                        // The underline kind is passed through as the raw byte, with no mapping.
                        format.underlineStyle = m_data[i + 2];
                        break;
                    case sprmCIco2:
                        // The operand is stored as a signed 16-bit value, so the caller decides
                        // what the number stands for.
                        format.textColor = GetShort(i + 2);
                        break;
                    case sprmCHighlight2:
                        format.backColor = GetShort(i + 2);
                        break;
                    case sprmCFVanish:
                        format.bHidden = (m_data[i + 2] == 1);
                        break;
                    case sprmCFRMarkDel:
                        format.bRMarkDel = (m_data[i + 2] == 1);
                        break;
                    case sprmCProtect:
                        format.bProtect = (m_data[i + 2] == 1);
                        break;
                    case sprmCIss:
                        format.supersubscript = m_data[i + 2];
                        break;
                    case sprmCRgFtc0:
                        format.iFontIndex = GetShort(i + 2);
                        break;
                    // The stored value is what SetFontSize wrote, taken over unchanged.
                    case sprmCHps:         //font size in points
                        format.fontSizeH = GetShort(i + 2);
                        break;
                    case sprmCFSpec:
                        format.fSpec = m_data[i + 2];
                        break;
                    case sprmCFCaps:
                        format.bCaps = (m_data[i + 2] == 1);
                        break;
                    case sprmCHpsPos:
                        format.vPosition = GetShort(i + 2);
                        break;
                    case sprmHyperlink:
                        format.hrefIndex = GetShort(i + 2);
                        break;
                }
                // Each case reads only the operand, so the step is computed separately from the
                // code, and unknown codes are skipped the same way.
                int entrySize = GetEntrySize(i);
                if (entrySize < 0)
                {
                    return;
                }
                i += entrySize;
            }
        }
        #endregion

        #region set paragraph formatting (some execution)

        /// <summary>
        /// Apply the PAP sprm's to this paragraph.
        /// </summary>
        public void ApplyParaFormat(ParagraphProperties format)
        {
            if (m_data == null)
                return;
            int i = 0;

            ushort sprm;

            while (i < m_data.Length)
            {
                sprm = (UInt16)(m_data[i] + (m_data[i + 1] << 8));
                switch (sprm)
                {
                    case sprmPJc:		//justification
                        format.Justification = m_data[i + 2];
                        break;
                    case sprmPdyaLine:
                        {
                            // The operand packs the multiple-spacing flag in bit 0 and the spacing
                            // in the high 16 bits. For 0x01680001 the flag is true and dyaLine is
                            // 0x0168 (360).
                            int temp = GetI4(i + 2);
                            // Masking and casting to short keeps negative spacing: -240 was packed
                            // as 0xFF100000, and shifting right then casting gives -240 again.
                            short lineSpace = (short)((temp >> 16) & 0xffff);

                            format.lineSpacing.fMultLinespace = ((temp & 0x1) != 0);
                            format.lineSpacing.dyaLine = lineSpace;
                            break;
                        }
                    case sprmPDxaLeft:
                        format.dxaLeft = GetShort(i + 2);
                        break;
                    case sprmPDxaRight:
                        format.dxaRight = GetShort(i + 2);
                        break;
                    case sprmPDxaLeft1:
                        format.dxaFirst = GetShort(i + 2);
                        break;
                    case sprmPDyaBefore:
                        // SetParaSpaceBefore writes an unsigned value, but it is read back signed
                        // here, so 40000 comes back as -25536.
                        format.dyaBefore = GetShort(i + 2);
                        break;
                    case sprmPDyaAfter:
                        format.dyaAfter = GetShort(i + 2);
                        break;
                    case sprmPChgTabs:
                        // This byte is the entry's count of operand bytes, not the number of tabs;
                        // the bytes after it are copied out and the tab counts are read from
                        // inside them.
                        int delcount = m_data[i + 2];
                        Byte[] chgTabs = new Byte[delcount];

                        Array.Copy(m_data, i + 3, chgTabs, 0, delcount);
                        // Tab changes change the paragraph's existing tab lists rather than
                        // replacing them, so applying the same buffer twice adds its tabs twice.
                        ApplyTabChanges(format, chgTabs);
                        break;
                    case sprmPFWordWrap:
                        format.nowordwrap = m_data[i + 2] != 0;
                        break;
                    case sprmPFBidi:
                        format.righttoleft = m_data[i + 2] != 0;
                        break;
                    case sprmPFWordBreak:
                        format.nowordbreak = m_data[i + 2] != 0;
                        break;
                    case sprmPFOverflowPunct:
                        format.overflowpunc = m_data[i + 2] != 0;
                        break;
					case sprmPLanguage:
						format.language = GetShort(i + 2);
						break;
					case sprmPPn:
						format.m_bulletFormat.IsNumbered = (m_data[i + 2] != 0);
						break;
					case sprmPPnLevel:
						format.m_bulletFormat.pnlevel = GetShort(i + 2);
						break;
					case sprmPPnNumbering:
						// The short is cast straight to the enum, so values with no named member
						// are kept as they are.
						format.m_bulletFormat.pnnumbering = (PnNumberingStyle)GetShort(i + 2);
						break;
					case sprmPPnIndent:
						format.m_bulletFormat.pnindent = GetShort(i + 2);
						break;
					case sprmPPnStart:
						format.m_bulletFormat.pnstart = GetShort(i + 2);
						break;
					case sprmPPnF:			//bullet font index
						format.m_bulletFormat.NumberingCharProps.iFontIndex = GetShort(i + 2);
						break;
					case sprmPPnFs:
						format.m_bulletFormat.NumberingCharProps.fontSizeH = GetShort(i + 2);
						break;
					case sprmPPnTxtb:						//variable lengh strings
						// GetVarString takes the entry offset, not the operand offset, because it
						// finds the count byte itself.
						format.m_bulletFormat.NumberingSuffix = GetVarString(i);
						break;
					case sprmPPnTxta:
						format.m_bulletFormat.pntxta = GetVarString(i);
						break;
					case sprmPPnText:
						format.m_bulletFormat.pntext = GetVarString(i);
						break;
					default:
						break;
				}

                int entrySize = GetEntrySize(i);
                if (entrySize < 0)
                {
                    return;
                }
                i += entrySize;
            }
        }
        #endregion

        #region flag setting

        /// <summary>
        /// Look through the FPAP/FCHP to alter the passed arguments OR'ing the flags in.
        /// Specifically setting the ParaFormatOverride flags indicating the
        /// changes to the format.
        /// </summary>
        public void GetOverrideFlags(ref OverrideFlag a,
                                      ref FormatOverrideFlag b)
        {
            // Bits are only ORed in, never cleared, so a caller can pass the same flags through
            // several buffers and collect every property any of them sets.
            if (m_data == null)
                return;
            int i = 0;

            ushort sprm;

            while (i < m_data.Length)
            {
                sprm = (UInt16)(m_data[i] + (m_data[i + 1] << 8));
                switch (sprm)
                {
                    case sprmCFBold:
                        a |= OverrideFlag.Bold;
                        break;
                    case sprmCFItalic:
                        a |= OverrideFlag.Italic;
                        break;
                    case sprmCFStrike:
                        a |= OverrideFlag.Strike;
                        break;
                    case sprmCFVanish:
                        a |= OverrideFlag.Hidden;
                        break;
                    case sprmCFRMarkDel:
                        a |= OverrideFlag.RevisionMarkDel;
                        break;
                    case sprmCIco2:
                        a |= OverrideFlag.TextColor;
                        break;
                    case sprmCHighlight2:
                        a |= OverrideFlag.BackColor;
                        break;
                    case sprmCRgFtc0:
                        a |= OverrideFlag.FontIndex;
                        break;
                    case sprmCHps:
                        a |= OverrideFlag.FontSize;
                        break;
                    case sprmCFSpec:
                        // FSpec is a character code but is reported in the paragraph-level flag
                        // set.
                        b |= FormatOverrideFlag.FSpec;
                        break;
                    case sprmCFCaps:
                        a |= OverrideFlag.Caps;
                        break;
                    case sprmCKul:
                        a |= OverrideFlag.Underline;
                        break;
                    case sprmCProtect:
                        a |= OverrideFlag.Protected;
                        break;
                    case sprmCIss:
                        a |= OverrideFlag.SuperSubScript;
                        break;
                    case sprmCHpsPos:
                        a |= OverrideFlag.VPosition;
                        break;
                    case sprmPJc:
                        b |= FormatOverrideFlag.Justify;
                        break;
                    case sprmPdyaLine:
                        b |= FormatOverrideFlag.LineSpacing;
                        break;
                    case sprmPDxaLeft:
                        b |= FormatOverrideFlag.LeftIndent;
                        break;
                    case sprmPDxaRight:
                        b |= FormatOverrideFlag.RightIndent;
                        break;
                    case sprmPDxaLeft1:
                        // The first-line indent code is reported as HangIndent, while
                        // ApplyParaFormat stores the same code in dxaFirst.
                        b |= FormatOverrideFlag.HangIndent;
                        break;
                    case sprmPDyaBefore:
                        b |= FormatOverrideFlag.SpaceBefore;
                        break;
                    case sprmPDyaAfter:
                        b |= FormatOverrideFlag.SpaceAfter;
                        break;
                    case sprmPChgTabs:
                        b |= FormatOverrideFlag.Tabs;
                        break;
                    case sprmPFBidi:
                        b |= FormatOverrideFlag.RightToLeft;
                        break;
                    case sprmPFWordWrap:
                        b |= FormatOverrideFlag.WordWrap;
                        break;
                    case sprmPFWordBreak:
                        b |= FormatOverrideFlag.WordBreak;
                        break;
                    case sprmPFOverflowPunct:
                        b |= FormatOverrideFlag.Overflow;
                        break;
					case sprmPLanguage:
						b |= FormatOverrideFlag.Language;
						break;
					case sprmPPn:
						a |= OverrideFlag.Pn;
						break;
					case sprmPPnLevel:
						a |= OverrideFlag.PnLevel;
						break;
					case sprmPPnNumbering:
						a |= OverrideFlag.PnNumbering;
						break;
					case sprmPPnF:
						a |= OverrideFlag.PnF;
						break;
					case sprmPPnFs:
						a |= OverrideFlag.PnFs;
						break;
					case sprmPPnIndent:
						a |= OverrideFlag.PnIndent;
						break;
					case sprmPPnStart:
						a |= OverrideFlag.PnStart;
						break;
					case sprmPPnTxtb:
						a |= OverrideFlag.PnTxtb;
						break;
					case sprmPPnTxta:
						a |= OverrideFlag.PnTxta;
						break;
					case sprmPPnText:
						a |= OverrideFlag.PnText;
						break;
				}

                int entrySize = GetEntrySize(i);
                if (entrySize < 0)
                {
                    return;
                }
                i += entrySize;
            }

            return;
        }
        #endregion

        #region For debugging purposes

        /// <summary>
        /// Appends one readable line per recognised entry to arrList, in buffer order, and skips
        /// unrecognised entries using their size.
        /// </summary>
        public void Dump(StyleSheet2 documentPtr, int paraPropIndex, ArrayList arrList)
        {
            if (m_data == null)
                return;

            int i = 0;

            UInt16 sprm;

            while (i < m_data.Length)
            {
                sprm = (UInt16)(m_data[i] + (m_data[i + 1] << 8));
                switch (sprm)
                {
                    case sprmCFBold:
                        // Like ApplyCharFormat, only an operand of exactly 1 shows as True.
                        bool b = m_data[i + 2] == 1;
                        arrList.Add (String.Format("Bold = {0}", b.ToString()));
                        break;
                    case sprmCFItalic:
                        b = m_data[i + 2] == 1;
                        arrList.Add (String.Format("Italic = {0}", b.ToString()));
                        break;
                    case sprmCFStrike:
                        b = m_data[i + 2] == 1;
                        arrList.Add (String.Format("Strike = {0}", b.ToString()));
                        break;
                    case sprmCFVanish:
                        b = m_data[i + 2] == 1;
                        arrList.Add (String.Format("Hidden = {0}", b.ToString()));
                        break;
                    case sprmCFRMarkDel:
                        b = m_data[i + 2] == 1;
                        arrList.Add (String.Format("RevMarkDel = {0}", b.ToString()));
                        break;
                    case sprmCProtect:
                        b = m_data[i + 2] == 1;
                        arrList.Add (String.Format("Protect = {0}", b.ToString()));
                        break;
                    case sprmCFSpec:
                        int fs = m_data[i + 2];
                        arrList.Add (String.Format("FSpec = {0}", fs.ToString()));
                        break;
                    case sprmCFCaps:
                        b = m_data[i + 2] == 1;
                        arrList.Add (String.Format("Caps = {0}", b.ToString()));
                        break;
                    case sprmPJc:
                        fs = m_data[i + 2];
                        arrList.Add (String.Format("Justify = {0}", fs.ToString()));
                        break;
                    case sprmCKul:
                        fs = m_data[i + 2];
                        arrList.Add (String.Format("Underline = {0}", fs));
                        break;
                    case sprmCIco2:
                        {
                            // The signed short is widened and read as a packed ARGB int, so small
                            // palette-style numbers come out as mostly transparent colours.
                            Color cr = Color.FromArgb(GetShort(i + 2));
                            arrList.Add (String.Format("TextColor = {0}", cr.ToString()));
                            break;
                        }
                    case sprmCHighlight2:
                        {
                            Color cr1 = Color.FromArgb(GetShort(i + 2));
                            arrList.Add (String.Format("BackColor = {0}", cr1.ToString()));
                            break;
                        }
                    case sprmCRgFtc0:
                        fs = GetShort(i + 2);
                        arrList.Add (String.Format("FontIndex = {0}", fs.ToString()));
                        break;
                    case sprmCHps:
                        fs = GetShort(i + 2);
                        // The stored number is doubled before it is printed.
                        arrList.Add (String.Format("FontSize = {0}", 2 * fs));
                        break;
                    case sprmCHpsPos:
                        fs = GetShort(i + 2);
                        arrList.Add (String.Format("VPosition = {0}", fs));
                        break;
                    case sprmCIss:
                        fs = m_data[i + 2];
                        arrList.Add (String.Format("SuperSubScript = {0}", fs.ToString()));
                        break;
                    case sprmPdyaLine:
                        // Uses the same packing as SetLineSpace: flag in bit 0, spacing in the
                        // high 16 bits.
                        int lineSpace = GetI4(i + 2);

                        short operand = (short)((lineSpace >> 16) & 0xffff);
                        if ((lineSpace & 0x1) != 0)
                        {
                            // With the multiple flag set, 240 units make one line, so 360 prints
                            // as 1.5 lines.
                            float nl= (((float)operand) / 240);
                            arrList.Add (string.Format("LineSpacing = {0} Lines", nl.ToString()));
                        }
                        else if (operand == 0)
                        {
                            // A spacing of 0 without the multiple flag is printed as single
                            // spacing.
                            arrList.Add("LineSpacing = Single");
                        }
                        else
                        {
                            // Otherwise the value is in twentieths of a point and the sign picks
                            // the wording: -240 gives "Exactly -12 pt", and 240 gives "At least 12
                            // pt".
                            float points = ((float)operand) / 20;
                            if (points < 0)
                                arrList.Add (string.Format("LineSpacing = Exactly {0} pt", points.ToString()));
                            else
                                arrList.Add (string.Format("LineSpacing = At least {0} pt", points.ToString()));
                            
                        }
                        break;
                    case sprmPDxaLeft:
                        operand = GetShort(i + 2);
                        // 1440 units make an inch, so 720 prints as 0.5.
                        float inches = ((float)operand) / 1440;
                        arrList.Add (string.Format("Left indent= {0}", inches.ToString()));
                        break;
                    case sprmPDxaRight:
                        operand = GetShort(i + 2);
                        inches = ((float)operand) / 1440;
                        arrList.Add (string.Format("Right indent= {0}", inches.ToString()));
                        break;
                    case sprmPDxaLeft1:
                        operand = GetShort(i + 2);
                        inches = ((float)operand) / 1440;
                        arrList.Add (string.Format("First line indent= {0}", inches.ToString()));
                        break;
                    case sprmPDyaBefore:
                        operand = GetShort(i + 2);
                        arrList.Add (string.Format("Space before= {0}", operand.ToString()));
                        break;
                    case sprmPDyaAfter:
                        operand = GetShort(i + 2);
                        arrList.Add (string.Format("Space after= {0}", operand.ToString()));
                        break;
                    case sprmPChgTabs:
                        // The delete count comes after the code and the entry's count byte, at
                        // i+3. The layout then runs: delcount deleted positions, delcount more
                        // shorts, the add count, the added positions, then one descriptor byte per
                        // added tab.
                        int delcount = m_data[i + 3];
                        Byte tbdDex = m_data[i + 4 + (delcount * 4)];
                        short[] delTab = new short[delcount];
                        short[] addDxTab = new short[tbdDex];
                        short[] addTab = new short[delcount];
                        byte[] addDescTab = new byte[tbdDex];

                        int j;
                        // zPos starts on the first deleted position, right after the delete-count
                        // byte.
                        int zPos = i + 4;
                        for (j = 0; j < delcount; j++)
                        {
                            delTab[j] = BitConverter.ToInt16(m_data, zPos + (j * 2));
                        }

                        zPos += delcount * 2;
                        for (j = 0; j < delcount; j++)
                        {
                            addTab[j] = BitConverter.ToInt16(m_data, zPos + (j * 2));
                        }

                        // Skips the second group of delcount shorts plus the one add-count byte,
                        // landing on the first added position.
                        zPos += (delcount * 2) + 1;
                        for (j = 0; j < tbdDex; j++)
                        {
                            addDxTab[j] = BitConverter.ToInt16(m_data, zPos + (j * 2));
                        }

                        // With delcount 1 and tbdDex 2, the descriptors start at i + 4 + 4 + 4 +
                        // 1, right after the two added positions.
                        Array.Copy(m_data, i + 4 + (delcount * 4) + (tbdDex * 2) + 1, addDescTab, 0, tbdDex);

                        StringBuilder builder = new StringBuilder();
                        if (tbdDex != 0)
                        {
                            builder.Append("Add tabs: ");
                            for (j = 0; j < tbdDex; j++)
                            {
                                inches = ((float)addDxTab[j]) / 1440;
                                builder.Append(inches.ToString());
                                builder.Append(string.Format("[{0}]",addDescTab[j]));
                                if (j != (tbdDex - 1))
                                {
                                    builder.Append(", ");
                                }
                            }

                            arrList.Add (builder.ToString());
                        }

                        // With no deleted tabs there is no delete line; an entry with neither adds
                        // nor deletes prints nothing.
                        if (delcount == 0)
                        {
                            break;
                        }

                        builder = new StringBuilder();
                        builder.Append("Delete tabs: ");
                        for (j = 0; j < delcount; j++)
                        {
                            inches = ((float)delTab[j]) / 1440;
                            builder.Append(inches.ToString());
                            if (j != (delcount - 1))
                            {
                                builder.Append(", ");
                            }
                        }

                        arrList.Add (builder.ToString());
                        break;
                    case sprmPFWordWrap:
                        // Prints the raw operand test, so "True" here means the no-wrap setting is
                        // on.
                        arrList.Add (String.Format("Nowordwrap={0}", m_data[i + 2] != 0));
                        break;
                    case sprmPFBidi:
                        arrList.Add (String.Format("Text direction= {0}", (m_data[i + 2] == 0 ? "Left to right" : "Right to left")));
                        break;
                    case sprmPFWordBreak:
                        arrList.Add (String.Format("Nowordbreak={0}", m_data[i + 2] != 0));
                        break;
                    case sprmPFOverflowPunct:
                        arrList.Add (String.Format("Overflow punctuation={0}", m_data[i + 2] != 0));
                        break;
                }

                int entrySize = GetEntrySize(i);
                if (entrySize < 0)
                {
                    return;
                }
                i += entrySize;
            }
        }

        #endregion

        #region Set options

        public void SetBold(bool a)
        {
            // Writes a plain 0 or 1, the form that ApplyCharFormat reads as false or true.
            AddByte(sprmCFBold, (byte)(a ? 0x1 : 0x0));
        }

        public void SetBoldStyle(bool a)
        {
            // Writes 0x80 or 0x81 for the same code; a later SetBold or SetBoldStyle replaces this
            // entry rather than adding a second one.
            AddByte(sprmCFBold, a ? (byte)0x81 : (byte)0x80);
        }

        public void SetItalic(bool a)
        {
            // Convert.ToByte turns a bool into 1 or 0, the same operand values SetBold writes.
            AddByte(sprmCFItalic, System.Convert.ToByte(a));
        }

        public void SetItalicStyle(bool a)
        {
            AddByte(sprmCFItalic, a ? (byte)0x81 : (byte)0x80);
        }

        public void SetCaps(bool a)
        {
            AddByte(sprmCFCaps, System.Convert.ToByte(a));
        }

        public void SetStrike(bool a)
        {
            AddByte(sprmCFStrike, (byte)(a ? 0x1 : 0x0));
        }

        public void SetStrikeStyle(bool a)
        {
            AddByte(sprmCFStrike, a ? (byte)0x81 : (byte)0x80);
        }

        // set kind of underline(single, double, dot, etc)
        public void SetUnderlineStyle(Byte a)
        {
            // The code 0x2A3E has top nibble 0x2, which GetEntrySize treats as a 1-byte operand.
            AddByte(sprmCKul, a);
        }

        // set whether text is hidden
        public void SetHidden(bool a)
        {
            AddByte(sprmCFVanish, (byte)(a ? 0x1 : 0x0));
        }

        // index into fonttable (indicates font name)
        public void SetFontIndex(short a)
        {
            // Each Set call keeps at most one entry per code: a repeat call overwrites the operand
            // in place, and the buffer does not grow.
            AddShort(sprmCRgFtc0, a);
        }

        // text size in half points, need to convert to points
        public void SetFontSize(short a)
        {
            AddShort(sprmCHps, a);
        }

        public void SetTextColor(short a)
        {
            AddShort(sprmCIco2, a);
        }

        // background color if present.
        public void SetBackColor(short a)
        {
            AddShort(sprmCHighlight2, a);
        }

        // is this revision marked deleted?
        public void SetRevDeleted(bool a)
        {
            AddByte(sprmCFRMarkDel, (byte)(a ? 0x1 : 0x0));
        }

        // is text  "protected" (cannot be edited without elevated status)
        public void SetProtect(bool a)
        {
            AddByte(sprmCProtect, (byte)(a ? 0x1 : 0x0));
        }

        // should this text be super/sub-scripted?
        public void SetSupersubscript(Byte a)
        {
            AddByte(sprmCIss, a);
        }

        public void SetFSpec(bool a)
        {
            AddByte(sprmCFSpec, (byte)(a ? 0x1 : 0x0));
        }

        public void SetPicLocation(Int32 a)
        {
            // 27139 is 0x6A03, whose nibble 0x6 gives the 4-byte operand that AddI4 writes.
            AddI4(sprmCPicLocation, a);
        }

        public void SetTableLocation(Int32 a)
        {
            AddI4(sprmCTableLocation, a);
        }

        public void SetVPosition(Int16 a)
        {
            AddShort(sprmCHpsPos, a);
        }

        public void SetHyperlink(Int16 a)
        {
            AddShort(sprmHyperlink, a);
        }

        // Set space before paragraph (in twips)
        public void SetParaSpaceBefore(UInt16 a)
        {
            // The operand is stored unsigned, but readers in this class read it back with GetShort
            // as a signed value.
            AddUShort(sprmPDyaBefore, a);
        }
		
        // Set space after paragraph (in twips)
        public void SetParaSpaceAfter(UInt16 a)
        {
            AddUShort(sprmPDyaAfter, a);
        }
		
        // Justification
        public void SetJustify(Byte a)
        {
            AddByte(sprmPJc, a);
        }
		
        // Indent position (on left side)
        public void SetIndent(Int16 a)
        {
            AddShort(sprmPDxaLeft, a);
        }

        // Sets Right to left directions
        public void SetRightToLeft(bool a)
        {
            AddByte(sprmPFBidi, (byte)(a ? 0x1 : 0x0));
        }
		
        // hanging indent location
        public void SetHangIndent(Int16 a)
        {
            AddShort(sprmPDxaLeft1, a);
        }
		
        // Indent position (on right side)
        public void SetRightIndent(Int16 a)
        {
            AddShort(sprmPDxaRight, a);
        }
		
        // Set word breaking on/off
        public void SetWordBreak(bool a)
        {
            AddByte(sprmPFWordBreak, (byte)(a ? 0x1 : 0x0));
        }
		
        // Set word wrap on/off
        public void SetWordWrap(bool a)
        {
            AddByte(sprmPFWordWrap, (byte)(a ? 0x1 : 0x0));
        }

        // Set overflow punctuation on/off
        public void SetOverflowPunc(bool a)
        {
            AddByte(sprmPFOverflowPunct, (byte)(a ? 0x1 : 0x0));
        }
		
        // Tab information
        public void SetTabChanges(Byte[] a)
        {
            // GetEntrySize reads the byte right after the code as the count of operand bytes that
            // follow it. The array therefore has to start with that count, equal to its own length
            // minus one, or the next entry's position will be wrong.
            AddVarLen(sprmPChgTabs, a);
        }
		
        // Set line spacing information
        public void SetLineSpace(LineSpacing2 lineSpacing)
        {
            // Packs the flag into bit 0 and dyaLine into the high 16 bits; dyaLine 360 with the
            // flag set gives 0x01680001, the form ApplyParaFormat and Dump unpack.
            int packed = (lineSpacing.fMultLinespace ? 1 : 0) + (lineSpacing.dyaLine << 16);
            AddI4(sprmPdyaLine, packed);
        }
		
        // Language code for paragraph
        public void SetLanguage(Int16 a)
        {
            AddShort(sprmPLanguage, a);
        }
		
        // Numbering properties start //////////////////////////

        // Set paragraph having a bullet/number property
        public void SetPnStatus(bool a)
        {
            AddByte(sprmPPn, (byte)(a ? 0x1 : 0x0));
        }
		
        // Set what level the paragraph is
        public void SetPnLevel(Int16 a)
        {
            AddShort(sprmPPnLevel, a);
        }
		
        // Numbering style of bullet/number property
        public void SetPnNumberingStyle(Int16 a)
        {
            AddShort(sprmPPnNumbering, a);
        }
		
        // Indentation (from left) of bullets & numbers
        public void SetPnIndent(Int16 a)
        {
            AddShort(sprmPPnIndent, a);
        }
		
        // Starting value of numbered bullet (ie it's the 3rd element in a numbered list - yes value starts with 1)
        public void SetPnStart(Int16 a)
        {
            AddShort(sprmPPnStart, a);
        }
		
        // Font index of bullet/number
        public void SetPnFontIndex(Int16 a)
        {
            AddShort(sprmPPnF, a);
        }
		
        // Font size of bullet/number
        public void SetPnFontSize(Int16 a)
        {
            AddShort(sprmPPnFs, a);
        }
		
        // Text that goes before the bullet/number (length/byte is in length prefix)
        public void SetPnTextb(Byte[] a)
        {
            // Like SetTabChanges, the array must start with a byte that counts the bytes after it,
            // and ApplyParaFormat decodes those bytes as UTF-16 text.
            AddVarLen(sprmPPnTxtb, a);
        }
		
        // Same as above
        public void SetPnTexta(Byte[] a)
        {
            AddVarLen(sprmPPnTxta, a);
        }
		
        // The actual bullet ##.
        public void SetPnText(Byte[] a)
        {
            AddVarLen(sprmPPnText, a);
        }
		
        ///Numbering properties end /////////////////////////////
        #endregion

        #region Insert functions
        private int FindEntry(UInt16 a, ref bool b)
        {
            // An empty buffer reports "not found" with insert offset 0, so the first Add creates
            // the array starting with its entry.
            if (m_data == null)
            {
                b = false;
                return 0;
            }

            int i = 0;
            int insertOffset = -1;
            while (i < m_data.Length)
            {
                UInt16 j = (UInt16)(m_data[i] | (m_data[i + 1] << 8));

                // Records the first entry with a larger code; inserting there keeps the codes
                // ascending, provided the buffer was already in order.
                if ((insertOffset == -1) && (j > a))
                {
                    insertOffset = i;
                }

                if (j == a)
                {
                    b = true;
                    // A match returns the offset of the existing entry's code, so the caller
                    // overwrites it instead of inserting.
                    return i;
                }

                int entrySize = GetEntrySize(i);
                if (entrySize < 0)
                {
                    return -1;
                }
                i += entrySize;
            }

            b = false;

            // No larger code was seen, so the new entry is appended at the end, which is the
            // array's length.
            if (insertOffset == -1)
            {
                insertOffset = i;
            }

            return insertOffset;
        }

        // Return # of bytes that this sprm takes.
        private int GetEntrySize(int a)  // a = byte offset
        {
            // Reads the code little-endian at the entry offset, the same way as GetModCode.
            int i =  (UInt16)(((UInt32)(Convert.ToUInt16(m_data[a + 1]) << 8)) + m_data[a]);

            // Only the top four bits of the code are compared; 0xC615 masks to 0xC000 and goes to
            // the variable-length branch.
            switch (i & 0xF000)  // size portion of sprm
            {
                case OPERSIZE_3BYTES:
                    // Code plus a 3-byte operand.
                    return 5;
                case OPERSIZE_VAR:
                        switch (i)
                        {
						    case sprmPChgTabs:
                                // The byte after the code is a count of the operand bytes that
                                // follow it.
                                int count = m_data[a+2];

                                // A count of 0xFF means the count is computed from the tab counts
                                // instead. For one deleted and two added tabs, count = 2 + 4 + 6 =
                                // 12.
                                if (count == 0xFF)
                                {
                                    // variable length - need to cound
                                    byte delc = m_data[a+3];
                                    byte ndxc = m_data[a + 4 + (delc * 4)];

                                    count = 2 + (delc * 4) + (ndxc * 3);

                                }

                                // Adds the code and the count byte: a count of 5 gives an entry of
                                // 8 bytes.
                                return 3 + count;

                            case 50769:   // bullet text stuff
                            case 50770:
                            case 50771:
                                 // Bullet text entries are code, count byte and count bytes of
                                 // text; 6 bytes of text make a 9-byte entry.
                                 return 3 + (int)(m_data[a +2]);

						    case sprmTDefTable:
							    return ((4 + (int)( ((UInt32)(Convert.ToUInt32(m_data[a + 3]) << 8)) + m_data[a+2])) - 1);
						    case sprmTDefTable10:
                                return ((4 + (int)(((UInt32)(Convert.ToUInt32(m_data[a + 3]) << 8)) + m_data[a + 2])) - 1);

						    default:
							    // Other variable codes carry a 16-bit little-endian count at a+2,
							    // and the size adds 4 for the code and the count; a count of 10
							    // gives 14.
							    return (4 + (int)(((UInt32)(Convert.ToUInt32(m_data[a + 3]) << 8)) + m_data[a+2]));
                        }
                case OPERSIZE_2BYTESC:
                    return 4;
                case OPERSIZE_2BYTESB:
                    return 4;
                case OPERSIZE_4BYTES:
                    return 6;
                case OPERSIZE_2BYTES:
                    return 4;
                default:
                    break;
            }
            // Any other size nibble, including 0x0000 and 0x2000, means a 1-byte operand, so the
            // entry is 3 bytes.
            return 3;
        }

        // Add an new sprm or replace an old one with only one byte of data
        private void AddByte(UInt16 a, Byte b)
        {
            // Leaves the flag false, so an empty buffer or a missing code leads to an insert.
            bool foundTag = false;

            int i = FindEntry(a, ref foundTag);

            if (!foundTag)
            {
                // Opens a 3-byte gap at the chosen offset. The gap still holds stale bytes, so all
                // three must be written next.
                InsertBytes(i, 3);
            }

            // The code is written even when the entry was found, which is harmless because it has
            // the same value.
            m_data[i] = (Byte)(a & 0xFF);
            m_data[i + 1] = (Byte)((a >> 8) & 0xFF);
            m_data[i + 2] = b;
        }

        // Add an new sprm or replace an old one with two bytes of data
        private void AddShort(UInt16 a, Int16 b)
        {
            // Same pattern as AddByte with a 4-byte entry. An existing entry with this code is
            // assumed to have a 2-byte operand, which holds when its size comes from the code.
            bool foundTag = false;

            int i = FindEntry(a, ref foundTag);

            if (!foundTag)
            {
                InsertBytes(i, 4);
            }

            m_data[i] = (Byte)(a & 0xFF);
            m_data[i + 1] = (Byte)((a >> 8) & 0xFF);
            // Little-endian operand: -240 is written as 0x10, 0xFF, which GetShort reads back as
            // -240.
            m_data[i + 2] = (Byte)(b & 0xFF);
            m_data[i + 3] = (Byte)((b >> 8) & 0xFF);
        }
		
        // Add an new sprm or replace an old one with two bytes of data
        private void AddUShort(UInt16 a, UInt16 b)
        {
            bool foundTag = false;

            int i = FindEntry(a, ref foundTag);

            if (!foundTag)
            {
                InsertBytes(i, 4);
            }

            m_data[i] = (Byte)(a & 0xFF);
            m_data[i + 1] = (Byte)((a >> 8) & 0xFF);
            // Writes the same bytes AddShort would write for the same bit pattern, so 40000 lands
            // as 0x40, 0x9C.
            m_data[i + 2] = (Byte)(b & 0xFF);
            m_data[i + 3] = (Byte)((b >> 8) & 0xFF);
        }
		
        // Add an new sprm or replace an old one with four bytes of data
        private void AddI4(UInt16 a, Int32 b)
        {
            bool foundTag = false;

            int i = FindEntry(a, ref foundTag);

            if (!foundTag)
            {
                // Code plus a 4-byte operand, written low byte first as GetI4 expects.
                InsertBytes(i, 6);
            }

            m_data[i] = (Byte)(a & 0xFF);
            m_data[i + 1] = (Byte)((a >> 8) & 0xFF);

            m_data[i + 2] = (Byte)(b & 0xFF);
            m_data[i + 3] = (Byte)((b >> 8) & 0xFF);
            m_data[i + 4] = (Byte)((b >> 16) & 0xFF);
            m_data[i + 5] = (Byte)((b >> 24) & 0xFF);

        }

        // Add an arbitrary length record: length is recorded in the length byte(0)
        private void AddVarLen(UInt16 a, Byte[] b)
        {
            bool foundTag = false;

            // The new entry takes j + 2 bytes: the code plus the caller's bytes, which already
            // start with their own count byte.
            int j = b.Length;

            int i = FindEntry(a, ref foundTag);

            if (foundTag)
            {
                // The existing entry's size comes from its stored count. The entry is grown or
                // shrunk at its start so it spans exactly j + 2 bytes before it is rewritten. For
                // example, an old size of 5 with j = 6 inserts 3 bytes, and the 8 bytes from i on
                // are then overwritten.
                int size = GetEntrySize(i);
                if (size != j + 2)
                {
                    int requiredPadding = j + 2 - size;
                    if (requiredPadding > 0)
                    {
                        InsertBytes(i, requiredPadding);
                    }
                    else
                    {
                        // A negative difference removes bytes instead: an old size of 10 with j =
                        // 4 deletes 4 bytes at i, leaving 6 to overwrite.
                        DeleteBytes(i, -requiredPadding);
                    }
                }
            }
            else
            {
                 InsertBytes(i, 2 + j);
            }

            m_data[i] = (Byte)(a & 0xFF);
            m_data[i + 1] = (Byte)((a >> 8) & 0xFF);

            // Copies the caller's count byte and payload right after the code, filling the space
            // made above.
            b.CopyTo(m_data, i + 2);
        }

        // Insert part
        private void InsertBytes(int a, int b)
        {
            // Makes room for b bytes at offset a and moves the bytes after a along by b. The new
            // bytes are not cleared, so the caller must write over all of them.
            int oldLength = (m_data == null) ? 0 : m_data.Length;
            int newLength = oldLength + b;

            if (m_data == null)
            {
                // With no array yet, the offset is not used. FindEntry returns 0 for an empty
                // buffer, so the new bytes start at 0.
                m_data = new Byte[b];
            }
            else
            {
                Byte[] fresh = new Byte[newLength];

                Array.Copy(m_data, 0, fresh, 0, m_data.Length);
                m_data = fresh;

                if (a != oldLength)
                {
                    // Array.Copy handles overlapping source and target in the same array, so
                    // shifting the tail up by b does not corrupt it. When inserting at the end
                    // there is nothing to move.
                    Array.Copy(m_data, a, m_data, a + b, oldLength - a);
                }
            }
        }

        // Delete Part
        private void DeleteBytes(int a, int b)
        {
            int oldLength = (m_data == null) ? 0 : m_data.Length;

            // Removing every byte returns the buffer to null, the same empty state Clear gives.
            if (a == 0 && (b == oldLength))
            {
                m_data = null;
                return;
            }

            Byte[] fresh = new Byte[oldLength - b];

            if (a != 0)
            {
                // Keeps the bytes before the removed range, then the bytes after it shifted down
                // by b. For a 10-byte array, deleting 4 at offset 3 keeps 0..2 and moves 7..9 to
                // 3..5.
                Array.Copy(m_data, 0, fresh, 0, a);
            }
            if ((a + b) != oldLength)
            {
                Array.Copy(m_data, a + b, fresh, a, oldLength - a - b);
            }
            m_data = fresh;
        }

        // Enlarge the storage by given size without regard to pre-existing sprms
        private void Grow(int a)
        {
            if (m_data == null)
            {
                m_data = new Byte[a];
            }
            else
            {
                Byte[] fresh = new Byte[m_data.Length + a];
                m_data = fresh;
            }
        }

        /// <summary>
        /// Reads the tab-change operand (without the entry's count byte) and edits the paragraph's
        /// parallel dxTab and tabDesc lists, doing deletions before additions.
        /// </summary>
        private static void ApplyTabChanges(ParagraphProperties paraFormat, Byte[] changes)
        {
            // An empty operand changes nothing.
            if (changes.Length == 0)
            {
                return;
            }

            Byte delcount = changes[0];
            // The add count follows the delete count and its two groups of delcount shorts, so
            // with delcount 1 it is at index 5.
            Byte ndxcount = changes[1 + (delcount * 4)];

            Int16[] delTab = new Int16[delcount];
            Int16[] addDxTab = new Int16[delcount];
            Int16[] addTab = new Int16[ndxcount];
            Byte[] addDescTab = new Byte[ndxcount];

            int i;
            // Positions start at index 1, right after the delete-count byte; shorts are read with
            // BitConverter, which is little-endian on the usual platforms.
            int zPos = 1;
            for (i = 0; i < delcount; i++)
            {
                delTab[i] = BitConverter.ToInt16(changes, zPos + (i * 2));
            }

            zPos += delcount * 2;
            for (i = 0; i < delcount; i++)
            {
                addDxTab[i] = BitConverter.ToInt16(changes, zPos + (i * 2));
            }

            // Skips the second short group and the add-count byte to reach the added positions.
            zPos += (delcount * 2) + 1;
            for (i = 0; i < ndxcount; i++)
            {
                addTab[i] = BitConverter.ToInt16(changes, zPos + (i * 2));
            }

            // The descriptor bytes come after the added positions; with delcount 1 and ndxcount 2
            // they start at index 1 + 4 + 4 + 1 = 10.
            Array.Copy(changes, 1 + (delcount * 4) + (ndxcount * 2) + 1, addDescTab, 0, ndxcount);

            // Stored positions are cast to short before comparing, so they match the 16-bit values
            // in the operand.
            if ((delcount != 0) && (paraFormat.dxTab != null))
            {
                //delete the deleted ones
                for (i = 0; i < paraFormat.dxTab.Count; i++)
                {
                    for (int j = 0; j < delcount; j++)
                    {
                        if (delTab[j] == (short)(paraFormat.dxTab[i]))
                        {
                            paraFormat.dxTab.RemoveAt(i);
                            paraFormat.tabDesc.RemoveAt(i);
                            // Stepping back one index rechecks the element that moved into the
                            // removed slot, so adjacent tabs at deleted positions are both
                            // removed.
                            i--;
                            break;
                        }
                    }
                }
            }

            // Lists are created only when there is something to add, so a paragraph with no tabs
            // stays with null lists after a delete-only change.
            if (ndxcount != 0)
            {
                if (paraFormat.dxTab == null)
                {
                    paraFormat.dxTab = new List<int>();
                }

                if (paraFormat.tabDesc == null)
                {
                    paraFormat.tabDesc = new List<Byte>();
                }

                //add new ones
                for (i = 0; i < ndxcount; i++)
                {
                    // New tabs are appended in operand order without sorting or duplicate checks,
                    // and each position gets the descriptor at the same index.
                    paraFormat.dxTab.Add(addTab[i]);
                    paraFormat.tabDesc.Add(addDescTab[i]);
                }
            }
        }
        #endregion

        /// <summary>
        /// default constructor
        /// </summary>
        public SprmBuffer()
        {	
        }

        /// <summary>
        /// Return a copy of this buffer.
        /// </summary>
        public object Clone()
        {
            // A clone of an empty buffer is also empty, with null data.
            SprmBuffer newBuffer = new SprmBuffer();

            if (m_data != null)
            {
                // Cloning a byte array copies its values, so edits to the clone never reach this
                // buffer.
                newBuffer.m_data = (byte[])m_data.Clone();
            }

            return newBuffer;
        }
    }
    #endregion
}
