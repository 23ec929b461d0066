using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	/// <summary>
	/// The standard printer paper sizes (the Windows paper numbers) and their dimensions, as the importers, the
	/// exports and the printer settings ask for them.
	/// </summary>
	public static class PaperSizesProvider
	{
		/// <summary>
		/// A paper size by its Windows paper number; 0 is a size that is no standard paper.
		/// </summary>
		public enum PaperSizes
		{
			Custom = 0,
			Unknown = Custom,
			Default = Custom,
			Undefined = Custom,
			Letter = 1,
			LetterSmall = 2,
			Tabloid = 3,
			Ledger = 4,
			Legal = 5,
			Statement = 6,
			Executive = 7,
			A3 = 8,
			A4 = 9,
			A4Small = 10,
			A5 = 11,
			B4 = 12,
			B5 = 13,
			Folio = 14,
			Quarto = 15,
			Standard10x14 = 16,
			Standard11x17 = 17,
			Note = 18,
			Number9Envelope = 19,
			Number10Envelope = 20,
			Number11Envelope = 21,
			Number12Envelope = 22,
			Number14Envelope = 23,
			CSheet = 24,
			DSheet = 25,
			ESheet = 26,
			DLEnvelope = 27,
			C5Envelope = 28,
			C3Envelope = 29,
			C4Envelope = 30,
			C6Envelope = 31,
			C65Envelope = 32,
			B4Envelope = 33,
			B5Envelope = 34,
			B6Envelope = 35,
			ItalyEnvelope = 36,
			MonarchEnvelope = 37,
			PersonalEnvelope = 38,
			USStandardFanfold = 39,
			GermanStandardFanfold = 40,
			GermanLegalFanfold = 41,
			IsoB4 = 42,
			JapanesePostcard = 43,
			Standard9x11 = 44,
			Standard10x11 = 45,
			Standard15x11 = 46,
			InviteEnvelope = 47,
			LetterExtra = 50,
			LegalExtra = 51,
			TabloidExtra = 52,
			A4Extra = 53,
			LetterTransverse = 54,
			A4Transverse = 55,
			LetterExtraTransverse = 56,
			APlus = 57,
			BPlus = 58,
			LetterPlus = 59,
			A4Plus = 60,
			A5Transverse = 61,
			B5Transverse = 62,
			A3Extra = 63,
			A5Extra = 64,
			B5Extra = 65,
			A2 = 66,
			A3Transverse = 67,
			A3ExtraTransverse = 68,
			JapaneseDoublePostcard = 69,
			A6 = 70,
			JapaneseEnvelopeKakuNumber2 = 71,
			JapaneseEnvelopeKakuNumber3 = 72,
			JapaneseEnvelopeChouNumber3 = 73,
			JapaneseEnvelopeChouNumber4 = 74,
			LetterRotated = 75,
			A3Rotated = 76,
			A4Rotated = 77,
			A5Rotated = 78,
			B4JisRotated = 79,
			B5JisRotated = 80,
			JapanesePostcardRotated = 81,
			JapaneseDoublePostcardRotated = 82,
			A6Rotated = 83,
			JapaneseEnvelopeKakuNumber2Rotated = 84,
			JapaneseEnvelopeKakuNumber3Rotated = 85,
			JapaneseEnvelopeChouNumber3Rotated = 86,
			JapaneseEnvelopeChouNumber4Rotated = 87,
			B6Jis = 88,
			B6JisRotated = 89,
			Standard12x11 = 90,
			JapaneseEnvelopeYouNumber4 = 91,
			JapaneseEnvelopeYouNumber4Rotated = 92,
			Prc16K = 93,
			Prc32K = 94,
			Prc32KBig = 95,
			PrcEnvelopeNumber1 = 96,
			PrcEnvelopeNumber2 = 97,
			PrcEnvelopeNumber3 = 98,
			PrcEnvelopeNumber4 = 99,
			PrcEnvelopeNumber5 = 100,
			PrcEnvelopeNumber6 = 101,
			PrcEnvelopeNumber7 = 102,
			PrcEnvelopeNumber8 = 103,
			PrcEnvelopeNumber9 = 104,
			PrcEnvelopeNumber10 = 105,
			Prc16KRotated = 106,
			Prc32KRotated = 107,
			Prc32KBigRotated = 108,
			PrcEnvelopeNumber1Rotated = 109,
			PrcEnvelopeNumber2Rotated = 110,
			PrcEnvelopeNumber3Rotated = 111,
			PrcEnvelopeNumber4Rotated = 112,
			PrcEnvelopeNumber5Rotated = 113,
			PrcEnvelopeNumber6Rotated = 114,
			PrcEnvelopeNumber7Rotated = 115,
			PrcEnvelopeNumber8Rotated = 116,
			PrcEnvelopeNumber9Rotated = 117,
			PrcEnvelopeNumber10Rotated = 118,
		}

		/// <summary>
		/// A paper size with its width and height.
		/// </summary>
		public struct PaperDescriptor
		{
			public PaperDescriptor(PaperSizes paperSize, Length width, Length height)
			{
				PaperSize = paperSize;
				Width = width;
				Height = height;
			}

			public PaperSizes PaperSize { get; }

			public Length Width { get; }

			public Length Height { get; }
		}

		private const string Sizes = "1:8.5in 11in;2:8.5in 11in;3:11in 17in;4:17in 11in;5:8.5in 14in;6:5.5in 8.5in;7:7.25in 10.5in;8:297mm 420mm;9:210mm 297mm;10:210mm 297mm;11:148mm 210mm;12:250mm 353mm;13:176mm 250mm;14:8.5in 13in;15:215mm 275mm;16:10in 14in;17:11in 17in;18:8.5in 11in;19:3.875in 8.875in;20:4.125in 9.5in;21:4.5in 10.375in;22:4.75in 11in;23:5in 11.5in;24:17in 22in;25:22in 34in;26:34in 44in;27:110mm 220mm;28:162mm 229mm;29:324mm 458mm;30:229mm 324mm;31:114mm 162mm;32:114mm 229mm;33:250mm 353mm;34:176mm 250mm;35:176mm 125mm;36:110mm 230mm;37:3.875in 7.5in;38:3.625in 6.5in;39:14.875in 11in;40:8.5in 12in;41:8.5in 13in;42:250mm 353mm;43:100mm 148mm;44:9in 11in;45:10in 11in;46:15in 11in;47:220mm 220mm;50:9.275in 12in;51:9.275in 15in;52:11.69in 18in;53:236mm 322mm;54:8.275in 11in;55:210mm 297mm;56:9.275in 12in;57:227mm 356mm;58:305mm 487mm;59:8.5in 12.69in;60:210mm 330mm;61:148mm 210mm;62:182mm 257mm;63:322mm 445mm;64:174mm 235mm;65:201mm 276mm;66:420mm 594mm;67:297mm 420mm;68:322mm 445mm;69:200mm 148mm;70:105mm 148mm;71:240mm 332mm;72:216mm 277mm;73:120mm 235mm;74:90mm 205mm;75:11in 8.5in;76:420mm 297mm;77:297mm 210mm;78:210mm 148mm;79:353mm 250mm;80:250mm 176mm;81:148mm 100mm;82:148mm 200mm;83:148mm 105mm;84:332mm 240mm;85:277mm 216mm;86:235mm 120mm;87:205mm 90mm;88:128mm 182mm;89:182mm 128mm;90:12in 11in;91:105mm 235mm;92:235mm 105mm;93:146mm 215mm;94:97mm 151mm;95:97mm 151mm;96:102mm 165mm;97:102mm 176mm;98:125mm 176mm;99:110mm 208mm;100:110mm 220mm;101:120mm 230mm;102:160mm 230mm;103:120mm 309mm;104:229mm 324mm;105:324mm 458mm;106:215mm 146mm;107:151mm 97mm;108:151mm 97mm;109:165mm 102mm;110:176mm 102mm;111:176mm 125mm;112:208mm 110mm;113:220mm 110mm;114:230mm 120mm;115:230mm 160mm;116:309mm 120mm;117:324mm 229mm;118:458mm 324mm";

		private static readonly Dictionary<PaperSizes, PaperDescriptor> _sizes = Sizes.Split(';')
			.Select(s => s.Split(':', ' '))
			.ToDictionary(s => (PaperSizes)int.Parse(s[0]), s => new PaperDescriptor((PaperSizes)int.Parse(s[0]), s[1], s[2]));

		/// <summary>
		/// The dimensions of a standard paper; a number that is no standard paper gives invalid lengths.
		/// </summary>
		public static PaperDescriptor GetActualPaperSize(PaperSizes paperSize)
		{
			return _sizes.TryGetValue(paperSize, out var d) ? d : new PaperDescriptor(paperSize, Length.Empty, Length.Empty);
		}

		/// <summary>
		/// The standard papers of the given width and height (to a hundredth of an inch), in paper number order.
		/// </summary>
		public static IEnumerable<PaperDescriptor> GetAllSizes(Length width, Length height)
		{
			return _sizes.Values.Where(d => Math.Abs(d.Width.ToInches() - width.ToInches()) < 0.01f && Math.Abs(d.Height.ToInches() - height.ToInches()) < 0.01f);
		}

		/// <summary>
		/// The first standard paper of the given width and height, or <see cref="PaperSizes.Custom"/>.
		/// </summary>
		public static PaperSizes GetPaperSize(Length width, Length height)
		{
			return GetAllSizes(width, height).FirstOrDefault().PaperSize;
		}
	}
}
