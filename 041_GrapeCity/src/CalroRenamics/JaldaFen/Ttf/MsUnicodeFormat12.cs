using System;
using System.Collections.Generic;

namespace CalroRenamics.JaldaFen.Ttf
{
	/// <summary>
	/// Type 12 Encoding table: used for UCS-4 variable length encodings
	/// (reserved fields) and supplementary planes.  
	/// </summary>
	internal class MsUnicodeFormat12 : MsUnicodeFormat4
	{
        /// NOTE: Using 32-bit list here because we need to use binary search
        public readonly List<uint> EndCount32;
		public readonly uint[]		StartCharCode;
		public readonly uint[]		StartGlyphCode;
		
		public MsUnicodeFormat12(int groupCount)
		{	
			EndCount32		=	new List<uint>(groupCount);
			StartCharCode	=	new uint[groupCount];
			StartGlyphCode	=	new uint[groupCount]; 
		}

        public override int GetGlyphIndex(uint ch)
        {
            int index = EndCount32.BinarySearch(ch);
            if (index < 0) index = ~index;
            if (index == EndCount32.Count) return -1;
            if (StartCharCode[index] > ch ||
                EndCount32[index] < ch) return -1;

            return (int)StartGlyphCode[index] + (int)(ch - StartCharCode[index]);
        }

        public override int GetGlyphIndex(uint ch, ref int posSeg)
        {
            posSeg = 0;
            return GetGlyphIndex(ch);
        }
    }
}
