using System.IO;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class WmfDimensionReader
	{
		public static (int width, int height, float horizontalRes, float verticalRes) GetWmfDimensions(BinaryReader reader)
		{
			// Always rewinds to offset 0, so the reader may be positioned anywhere when it is
			// passed in.
			reader.BaseStream.Position = 0;
			var width = 0;
			var height = 0;
			var horizontalRes = 0f;
			var verticalRes = 0f;
			var id = reader.ReadUInt32();
			// Magic key of the placeable metafile header. Only this form gives a resolution;
			// otherwise both resolutions stay 0.
			if (id == 0x9AC6CDD7)
			{
				var placeableMetaHeader = new WmfPlaceableHeader
				{
					Key = id,
					Handle = reader.ReadUInt16(),
					Left = reader.ReadInt16(),
					Top = reader.ReadInt16(),
					Right = reader.ReadInt16(),
					Bottom = reader.ReadInt16(),
					Inch = reader.ReadUInt16(),
					Reserved = reader.ReadUInt32(),
					Checksum = reader.ReadUInt16()
				};

				// Sizes are in logical units. For example, Left 0, Right 1440 with Inch 1440 gives
				// width 1440, which is one inch.
				width = placeableMetaHeader.Right - placeableMetaHeader.Left;
				height = placeableMetaHeader.Bottom - placeableMetaHeader.Top;

				horizontalRes = placeableMetaHeader.Inch;
				verticalRes = placeableMetaHeader.Inch;
			}
			else
			{
				// With no placeable header, the whole file is read again from the start as a
				// standard 18-byte header, so the four key bytes are read again.
				reader.BaseStream.Seek(0, SeekOrigin.Begin);
				// Read in the header
				WmfHeader mtHead = new WmfHeader();
				mtHead.Type = reader.ReadUInt16(); // Type of metafile (0=memory, 1=disk)
				mtHead.HeaderSize = reader.ReadUInt16(); // Size of header in WORDS (always 9)
				mtHead.Version = reader.ReadUInt16(); // Version of Windows used
				mtHead.SizeLow = reader.ReadUInt16(); // Total size of the metafile (low word)
				mtHead.SizeHight = reader.ReadUInt16(); // Total size of the metafile (high word)
				mtHead.NumberOfObjects = reader.ReadUInt16(); // Number of objects in the file
				mtHead.MaxRecord = reader.ReadUInt32(); // The size of largest record in WORDs
				mtHead.NumberOfMembers = reader.ReadUInt16(); // Not Used (always 0)

				// Read the records
				while (reader.BaseStream.Position < reader.BaseStream.Length)
				{
					// Record size is counted in 16-bit WORDs and includes the 6 bytes of size and
					// type.
					uint recordSize = reader.ReadUInt32();
					// A record is at least 3 WORDs long (size and type); anything shorter cannot be walked
					if (recordSize < 3)
						break;
					// Record 524 is SetWindowExt, whose parameters are stored y first, then x, so
					// height is read before width. A later 524 record overwrites an earlier one.
					switch (reader.ReadUInt16()) // Get record type
					{
						case 524:
							height = reader.ReadInt16();
							width = reader.ReadInt16();
							break;
						case 1040:
						case 2368:
						case 2881:
						default:
							//Go ahead and skip over the GDI command
							reader.BaseStream.Seek((recordSize * 2) - 6, SeekOrigin.Current);
							break;
					}
				}
			}
			return (width, height, horizontalRes, verticalRes);
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		struct WmfHeader
		{
			public ushort Type;
			public ushort HeaderSize;
			public ushort Version;
			public ushort SizeLow;
			public ushort SizeHight;
			public ushort NumberOfObjects;
			public uint MaxRecord;
			public ushort NumberOfMembers;
		};

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		struct WmfPlaceableHeader
		{
			public uint Key;
			public ushort Handle;
			public short Left;
			public short Top;
			public short Right;
			public short Bottom;
			public ushort Inch;
			public uint Reserved;
			public ushort Checksum;
		};
	}
}
