using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (DrawingGroupRecord, Workbook3.Options): the MSODRAWINGGROUP data of a
	/// read workbook, an Escher DggContainer, split around its blip store so the writer can put the
	/// workbook's own pictures in its place. PreBlipData runs from the container header to the blip store,
	/// PostBlipData from after the blip store to the end, and DggSizePosition is where the container's
	/// length field sits, counted from the start of PreBlipData.
	/// </summary>
	internal sealed class DrawingGroup
	{
		private const int HeaderSize = 8;
		private const int DggContainer = 0xF000;
		private const int Dgg = 0xF006;
		private const int BStoreContainer = 0xF001;
		private const int Bse = 0xF007;
		// BSE body before the blip name: btWin32, btMacOS, rgbUid[16], tag, size, cRef, foDelay,
		// usage, cbName, unused2, unused3.
		private const int BseFixedSize = 36;

		private readonly List<PictureData> uniqueImages = new List<PictureData>();

		public DrawingGroup(byte[] data)
		{
			DggSizePosition = 4;
			int end = data.Length;
			int preEnd = end;
			int postStart = end;
			if (data.Length >= HeaderSize && ReadType(data, 0) == DggContainer)
			{
				end = Math.Min(data.Length, HeaderSize + (int)BitConverter.ToUInt32(data, 4));
				int offset = HeaderSize;
				int dggEnd = -1;
				while (offset + HeaderSize <= end)
				{
					int type = ReadType(data, offset);
					int next = Math.Min(end, offset + HeaderSize + (int)BitConverter.ToUInt32(data, offset + 4));
					if (type == BStoreContainer)
					{
						preEnd = offset;
						postStart = next;
						ReadBlipStore(data, offset + HeaderSize, next);
						break;
					}
					if (type == Dgg)
					{
						dggEnd = next;
					}
					offset = next;
				}
				// Without a blip store the pictures go straight after the DGG record.
				if (preEnd == data.Length && dggEnd > 0)
				{
					preEnd = dggEnd;
					postStart = dggEnd;
				}
			}
			PreBlipData = Slice(data, 0, preEnd);
			PostBlipData = Slice(data, postStart, data.Length);
		}

		public long DggSizePosition { get; }

		public byte[] PreBlipData { get; }

		public byte[] PostBlipData { get; }

		public IList<PictureData> UniqueImages => uniqueImages;

		private void ReadBlipStore(byte[] data, int offset, int end)
		{
			while (offset + HeaderSize <= end)
			{
				int type = ReadType(data, offset);
				int next = Math.Min(end, offset + HeaderSize + (int)BitConverter.ToUInt32(data, offset + 4));
				if (type == Bse && offset + HeaderSize + BseFixedSize <= next)
				{
					int body = offset + HeaderSize;
					int refCount = (int)BitConverter.ToUInt32(data, body + 22);
					int nameLength = data[body + 33];
					int blip = body + BseFixedSize + nameLength;
					PictureData picture = ReadBlip(data, blip, next);
					if (picture != null)
					{
						picture.RefCount = refCount;
						uniqueImages.Add(picture);
					}
				}
				offset = next;
			}
		}

		/// <summary>
		/// The picture bytes of an embedded blip record: bitmaps (JPEG, PNG, DIB) keep them after
		/// one or two 16-byte ids and a tag byte; metafiles (EMF, WMF, PICT) after the ids and a
		/// 34-byte metafile header.
		/// </summary>
		private static PictureData ReadBlip(byte[] data, int offset, int end)
		{
			if (offset + HeaderSize > end)
			{
				return null;
			}
			int instance = BitConverter.ToUInt16(data, offset) >> 4;
			int blipEnd = Math.Min(end, offset + HeaderSize + (int)BitConverter.ToUInt32(data, offset + 4));
			int start = offset + HeaderSize;
			PictureData.PictureType type;
			int header;
			switch (instance & ~1)
			{
				case 0x46A: type = PictureData.PictureType.Jpg; header = 1; break;
				case 0x6E0: type = PictureData.PictureType.Png; header = 1; break;
				case 0x7A8: type = PictureData.PictureType.Bmp; header = 1; break;
				case 0x3D4: type = PictureData.PictureType.Emf; header = 34; break;
				default: type = PictureData.PictureType.Emf; header = 34; break;
			}
			start += 16 + ((instance & 1) != 0 ? 16 : 0) + header;
			if (start > blipEnd)
			{
				return null;
			}
			return new PictureData(Slice(data, start, blipEnd)) { Type = type };
		}

		private static int ReadType(byte[] data, int offset)
		{
			return BitConverter.ToUInt16(data, offset + 2);
		}

		private static byte[] Slice(byte[] data, int start, int end)
		{
			byte[] result = new byte[Math.Max(0, end - start)];
			Array.Copy(data, start, result, 0, result.Length);
			return result;
		}
	}
}
