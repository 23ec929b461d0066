using System;

using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;

namespace CalroRenamics.JaldaFen.Ttf
{
	/// <summary>
	/// Memory requirements (memory limits) for a font.  We actually only need to know the
	/// numGlyphs from this table, but it doesn't hurt to fill it all in and it is future 
	/// compatible!
	/// </summary>
	internal class MaxpTable
	{
        public ushort maxComponentDepth;
        public ushort maxComponentElements;
        public ushort maxCompositeContours;
        public ushort maxCompositePoints;

        public ushort maxContours;
        public ushort maxFunctionDefs;
        public ushort maxInstructionDefs;

        public ushort maxPoints;
        public ushort maxSizeOfInstructions;
        public ushort maxStackElements;
        public ushort maxStorage;
        public ushort maxTwilightPoints;
        public ushort maxZones;
		
        public ushort numGlyphs;

        public uint version;

        public MaxpTable()
		{
			// Fill in default information
			version = (uint)20480; // 0.5 version
			numGlyphs = 0;
		}

		public void Read(byte[] data, int offset)
		{
			version	=	Mot.GetULONG(data, offset);				offset += 4;
			numGlyphs	=	Mot.GetUSHORT(data, offset);				offset += 2;
			
			if (version == (uint)65536) // 1.0 release of font
			{
				maxPoints = Mot.GetUSHORT(data, offset);					offset += 2; 
				maxContours					=	Mot.GetUSHORT(data, offset);					offset += 2;
				maxCompositePoints			=	Mot.GetUSHORT(data, offset);					offset += 2;
				maxCompositeContours		=	Mot.GetUSHORT(data, offset);					offset += 2;
				maxZones					=	Mot.GetUSHORT(data, offset);					offset += 2;
				maxTwilightPoints			=	Mot.GetUSHORT(data, offset);					offset += 2;
				maxStorage					=	Mot.GetUSHORT(data, offset);					offset += 2;
				maxFunctionDefs				=	Mot.GetUSHORT(data, offset);					offset += 2;
				maxInstructionDefs			=	Mot.GetUSHORT(data, offset);					offset += 2;
				maxStackElements			=	Mot.GetUSHORT(data, offset);					offset += 2;
				maxSizeOfInstructions		=	Mot.GetUSHORT(data, offset);					offset += 2;
				maxComponentElements		=	Mot.GetUSHORT(data, offset);					offset += 2;
				maxComponentDepth			=	Mot.GetUSHORT(data, offset);
			}
		}
	}
}
