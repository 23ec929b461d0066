namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using DocumentFormat.OpenXml.Packaging;
	using DocumentFormat.OpenXml.Wordprocessing;
	using GrapeCity.ActiveReports.Drawing;

	/// <summary>
	/// Embeds the fonts the document uses in its font table. Word keeps an embedded font obfuscated (ECMA-376 part 1,
	/// 17.8.1): the first 32 bytes of the font file are XORed with the bytes of a GUID key, taken from the key's last
	/// byte backwards; the font table names the key.
	/// </summary>
	internal static class FontEmbedder
	{
		private const string ObfuscatedFont = "application/vnd.openxmlformats-officedocument.obfuscatedFont";

		public static void Write(WordprocessingDocument document, IEnumerable<FontInfo> fonts, Func<FontInfo, IFontData> resolve)
		{
			var tablePart = PartEnsurer.EnsurePart(document.MainDocumentPart, m => m.FontTablePart);
			var table = tablePart.Fonts ?? (tablePart.Fonts = new Fonts());
			foreach (var family in fonts.GroupBy(f => f.Family))
			{
				var font = new Font { Name = family.Key };
				foreach (var info in family)
				{
					var data = resolve(info);
					if (data == null)
						continue;
					var key = Guid.NewGuid();
					var part = tablePart.AddNewPart<FontPart>(ObfuscatedFont, null);
					using (var source = data.OpenStream())
					using (var obfuscated = new MemoryStream(Obfuscate(source, key)))
						part.FeedData(obfuscated);
					var id = tablePart.GetIdOfPart(part);
					var fontKey = key.ToString("B").ToUpperInvariant();
					var bold = (int)info.Weight >= 600;
					var italic = info.Style == FontStyle.Italic;
					if (bold && italic) font.AppendChild(new EmbedBoldItalicFont { Id = id, FontKey = fontKey });
					else if (bold) font.AppendChild(new EmbedBoldFont { Id = id, FontKey = fontKey });
					else if (italic) font.AppendChild(new EmbedItalicFont { Id = id, FontKey = fontKey });
					else font.AppendChild(new EmbedRegularFont { Id = id, FontKey = fontKey });
				}
				if (font.HasChildren)
					table.AppendChild(font);
			}
		}

		private static byte[] Obfuscate(Stream source, Guid key)
		{
			var bytes = new MemoryStream();
			source.CopyTo(bytes);
			var data = bytes.ToArray();
			var hex = key.ToString("N");
			var keyBytes = new byte[16];
			for (int i = 0; i < 16; i++)
				keyBytes[i] = Convert.ToByte(hex.Substring(30 - i * 2, 2), 16);
			for (int i = 0; i < 32 && i < data.Length; i++)
				data[i] ^= keyBytes[i % 16];
			return data;
		}
	}
}
