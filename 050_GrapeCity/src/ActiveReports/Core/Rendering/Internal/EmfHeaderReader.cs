using System;
using System.IO;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class EmfHeaderReader
	{
		/// <summary>
		/// Reads the fixed header fields in file order, little-endian, starting from offset 0
		/// whatever the current stream position is. A stream shorter than the header throws
		/// EndOfStreamException.
		/// </summary>
		public static EMFPlusHeader ReadEMFPlusHeader(BinaryReader reader)
		{
			// The first 88 bytes of EMF is the Base Structure (EMR_HEADER structure) that appears at
			// the beginning of all EMFs. The EMFPlusHeader Structure begins on the 89th byte of an EMF+.
			reader.BaseStream.Position = 0;

			// The field order must match the EMR_HEADER layout exactly: 88 bytes, from Type
			// through Millimeters. Reordering these reads shifts every later value.
			EmfHeader header = new EmfHeader
			{
				Type = reader.ReadUInt32(),
				Size = reader.ReadUInt32(),
				Bounds = new Rect2
				{
					Left = reader.ReadInt32(),
					Top = reader.ReadInt32(),
					Right = reader.ReadInt32(),
					Bottom = reader.ReadInt32()
				},
				Frame = new Rect2
				{
					Left = reader.ReadInt32(),
					Top = reader.ReadInt32(),
					Right = reader.ReadInt32(),
					Bottom = reader.ReadInt32()
				},
				Signature = reader.ReadUInt32(),
				Version = reader.ReadUInt32(),
				Bytes = reader.ReadUInt32(),
				Records = reader.ReadUInt32(),
				Handles = reader.ReadUInt16(),
				Reserved = reader.ReadUInt16(),
				nDescription = reader.ReadUInt32(),
				offDescription = reader.ReadUInt32(),
				PalEntries = reader.ReadUInt32(),
				Device = new SIZE
				{
					Width = reader.ReadInt32(),
					Height = reader.ReadInt32()
				},
				Millimeters = new SIZE
				{
					Width = reader.ReadInt32(),
					Height = reader.ReadInt32()
				}
			};

			// These five values are taken from the bytes right after the 88-byte base header. The
			// reader does not check them against the EMF+ signature, so for a plain EMF they are
			// whatever bytes follow.
			EMFPlusHeader emfPlusHeader = new EMFPlusHeader
			{
				BaseHeader = header,
				EMFPlusFlags = reader.ReadUInt32(),
				EMFPlusDataSize = reader.ReadUInt32(),
				EMFPlusRecords = reader.ReadUInt32(),
				EMFPlusDescription = reader.ReadUInt32(),
				EMFPlusDescriptionOffset = reader.ReadUInt32()
			};

			return emfPlusHeader;
		}

		/// <summary>
		/// Pack = 1 keeps the field layout identical to the on-disk byte layout, with no padding
		/// inserted.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct EMFPlusHeader
		{
			public EmfHeader BaseHeader;
			public uint EMFPlusFlags;
			public uint EMFPlusDataSize;
			public uint EMFPlusRecords;
			public uint EMFPlusDescription;
			public uint EMFPlusDescriptionOffset;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct SIZE
		{
			public Int32 Width;
			public Int32 Height;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct Rect2
		{
			public Int32 Left;
			public Int32 Top;
			public Int32 Right;
			public Int32 Bottom;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct EmfHeader
		{
			public UInt32 Type; // Record type EMR_HEADER.
			public UInt32 Size; // Record size in bytes
			public Rect2 Bounds; // Inclusive-inclusive bounds in device units
			public Rect2 Frame; // Inclusive-inclusive Picture Frame in .01 mm units
			public UInt32 Signature; // Signature.  Must be ENHMETA_SIGNATURE.
			public UInt32 Version;
			public UInt32 Bytes; // Size of the metafile in bytes
			public UInt32 Records; // Number of records in the metafile
			public UInt16 Handles; // Number of handles in the handle table. Index zero is reserved.
			public UInt16 Reserved;
			public UInt32 nDescription; // Number of chars in the unicode description string
			public UInt32 offDescription; // Offset to the metafile description record.
			public UInt32 PalEntries; // Number of entries in the palette.
			public SIZE Device; // Size of the reference device in pels
			public SIZE Millimeters; // Size of the reference device in millimeters
		}
	}
}
