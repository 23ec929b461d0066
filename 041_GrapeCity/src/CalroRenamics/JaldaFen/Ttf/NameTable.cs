using System;
using System.Collections;

using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;

namespace CalroRenamics.JaldaFen.Ttf
{
	/// <summary>
	/// Handle FONT_NAME info in free text. Each font has several FontNames corresponding to
	/// different platformID / encodingID / language tuples.
	/// </summary>
	internal class NameTable
	{
		public class NameEntry
		{
			public ushort dataOffset;
			public ushort EncodingID;

			public ushort LangID;
			public ushort Length;

			public ushort NameID;
			public ushort PlatformID;
			public string tag;
		}

		ArrayList names;
		byte[] stringData;

		public NameTable()
		{
			names = null;
			stringData = null;
		}

		public int Count
		{
			get
			{
				if (names != null)
					return names.Count;

				return 0;
			}
		}

		public NameEntry this[int index]
		{
			get
			{
				return (NameEntry) names[index];
			}
		}

		/// <summary>
		/// Read the name table
		/// </summary>
		public void Read(byte[] data, int pos)
		{
			byte[] buffer = data;

			int	i;
			int	nameCount;
			int maxNamesOffset = 0;

			nameCount = Mot.GetUSHORT(buffer, pos + 2);
			Mot.GetUSHORT(buffer, pos + 4);	// Ptr to string data

			pos += 6;

			names = new ArrayList();

			// Read name info
			for (i = 0 ; i < nameCount ; i++)
			{
				NameEntry nameEntry = new NameEntry();

				nameEntry.PlatformID = Mot.GetUSHORT(buffer, pos);
				pos += 2;

				nameEntry.EncodingID = Mot.GetUSHORT(buffer, pos);
				pos += 2;

				nameEntry.LangID = Mot.GetUSHORT(buffer, pos);
				pos += 2;

				nameEntry.NameID = Mot.GetUSHORT(buffer, pos);
				pos += 2;

				nameEntry.Length = Mot.GetUSHORT(buffer, pos);
				pos += 2;

				nameEntry.dataOffset = Mot.GetUSHORT(buffer, pos);
				pos += 2;

				int maxOffset = nameEntry.dataOffset + nameEntry.Length + 1;
				if (maxOffset > maxNamesOffset)
					maxNamesOffset = maxOffset;


				names.Add(nameEntry);
			}

			if (maxNamesOffset == 0)
			{
				stringData = null;
				return;
			}

			// Now pos should point to the start of the name data (stringData)
			stringData = new byte[maxNamesOffset];
			Array.Copy(data, pos, stringData, 0, maxNamesOffset);

		}

		/// <summary>
		/// Find the string that corresponds to the platform/encoding/nameID triple
		/// </summary>
		/// <returns>The requested name data; empty string if the triple is not found</returns>
		public string GetStringData(int platformID, int encodingID, int nameID)
		{
			int count = Count;
			for (int i = 0; i < count; ++i)
			{
				NameEntry entry	=	this[i];
				if (entry.PlatformID == (ushort)platformID &&
					entry.EncodingID == (ushort)encodingID &&
					entry.NameID == (ushort)nameID)
					return GetStringData(i);
			}

			return "";
		}

		public string GetStringData(int index)
		{
			NameEntry nameInfo = this[index];

			switch (nameInfo.PlatformID)
			{
				case 1:     // apple
					if (nameInfo.EncodingID == 0 && nameInfo.LangID == 0)	// roman
					{
						char[] chars = new char[nameInfo.Length];
						for (int i = 0 ; i < nameInfo.Length ; i++)
						{
							chars[i] = MacEncoding.ToUnicode(stringData[nameInfo.dataOffset+i]);
						}

						return new string(chars);
					}
					break;

				case 3:     // Microsoft
					if (nameInfo.EncodingID == 1 || nameInfo.EncodingID == 0)
					{
						int count = nameInfo.Length/2;
						char[] chars = new char[count];
						int pos = nameInfo.dataOffset;
						for (int i = 0 ; i < count ; i++)
						{
							chars[i] = (char)((stringData[pos] << 8) + stringData[pos+1]);
							pos += 2;
						}

						return new string(chars);
					}
					break;
			}

			return "! Unknown encoding platform/encode pair";
		}
	}
}
