using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace CalroRenamics.JaldaFen.PdfEngine
{
	/// <summary>
	/// Maps a Unicode character to its CID in the Adobe character collection of a CJK code page (932 Japan1,
	/// 936 GB1, 949 Korea1, 950 CNS1), as the Uni*-UCS2-H CMap that PdfFonts names in /Encoding does; the /W
	/// widths of a non-embedded CJK font are keyed by these CIDs. Written for this tree from its caller
	/// (TrueTypeNoEmbed.WriteDescriptor). The mapping is not held here: it is read from Adobe's CMap resource files
	/// (Debian package poppler-data: /usr/share/poppler/cMap/Adobe-Japan1/UniJIS-UCS2-H, ...), or from a CMap folder
	/// set in <see cref="CMapFolder"/>. A character the CMap lacks, or a missing file, gives CID 0.
	/// </summary>
	internal static class AdobeCmap
	{
		private static readonly Dictionary<int, Dictionary<ushort, int>> Maps = new Dictionary<int, Dictionary<ushort, int>>();

		/// <summary>
		/// The folder that holds one sub-folder per collection (Adobe-Japan1, ...) with the CMap files.
		/// </summary>
		public static string CMapFolder { get; set; } = "/usr/share/poppler/cMap";

		public static int GetCode(ushort unicode, int codePage)
		{
			Dictionary<ushort, int> map;
			lock (Maps)
			{
				if (!Maps.TryGetValue(codePage, out map))
				{
					map = new Dictionary<ushort, int>();
					GetCMap(codePage, out var collection, out var cmapName);
					Load(Path.Combine(CMapFolder, collection), cmapName, map, 0);
					Maps.Add(codePage, map);
				}
			}
			return map.TryGetValue(unicode, out var cid) ? cid : 0;
		}

		/// <summary>The same choice as the /Encoding PdfFonts writes: an unknown code page takes Japanese.</summary>
		private static void GetCMap(int codePage, out string collection, out string cmapName)
		{
			switch (codePage)
			{
				case 936:
					collection = "Adobe-GB1";
					cmapName = "UniGB-UCS2-H";
					break;
				case 949:
					collection = "Adobe-Korea1";
					cmapName = "UniKS-UCS2-H";
					break;
				case 950:
					collection = "Adobe-CNS1";
					cmapName = "UniCNS-UCS2-H";
					break;
				default:
					collection = "Adobe-Japan1";
					cmapName = "UniJIS-UCS2-H";
					break;
			}
		}

		/// <summary>
		/// Reads the cidrange and cidchar blocks of a CMap file (after the CMap it names with usecmap, if any).
		/// </summary>
		private static void Load(string folder, string cmapName, Dictionary<ushort, int> map, int depth)
		{
			var file = Path.Combine(folder, cmapName);
			if (depth > 4 || !File.Exists(file))
				return;

			string block = null;
			foreach (var rawLine in File.ReadLines(file))
			{
				var line = rawLine.Trim();
				if (line.Length == 0 || line[0] == '%')
					continue;
				if (line.EndsWith("usecmap", StringComparison.Ordinal))
				{
					var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length == 2 && parts[0].StartsWith("/", StringComparison.Ordinal))
						Load(folder, parts[0].Substring(1), map, depth + 1);
				}
				if (line.EndsWith("begincidrange", StringComparison.Ordinal) || line.EndsWith("begincidchar", StringComparison.Ordinal))
				{
					block = line.Substring(line.LastIndexOf(' ') + 1);
					continue;
				}
				if (line.StartsWith("endcid", StringComparison.Ordinal))
				{
					block = null;
					continue;
				}
				if (block == null || line[0] != '<')
					continue;

				var items = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (block == "begincidrange" && items.Length >= 3)
				{
					int low = ParseHex(items[0]), high = ParseHex(items[1]);
					int cid = int.Parse(items[2], CultureInfo.InvariantCulture);
					for (int code = low; code <= high && code <= 0xFFFF; code++)
						map[(ushort)code] = cid + code - low;
				}
				else if (block == "begincidchar" && items.Length >= 2)
				{
					int code = ParseHex(items[0]);
					if (code <= 0xFFFF)
						map[(ushort)code] = int.Parse(items[1], CultureInfo.InvariantCulture);
				}
			}
		}

		private static int ParseHex(string item)
		{
			return int.Parse(item.Trim('<', '>'), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
		}
	}
}
