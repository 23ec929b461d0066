/*
 * Reads the header record at the start of an EMF stream, plus the five 32-bit values after it,
 * into plain structs. ReadEMFPlusHeader rewinds the reader's stream to offset 0 and fills every
 * field in declaration order with little-endian BinaryReader reads. That is 88 bytes for the base
 * header and 20 more, leaving the stream at offset 108. It checks no type, signature or size, so
 * any bytes are accepted, and a stream shorter than 108 bytes throws EndOfStreamException.
 */
using System.Runtime.InteropServices;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
	internal class EmfPlusHeaderReader
	{
		/// <summary>
		/// The sequential, Pack = 1 layout matches the byte order read below, but the reader does
		/// not use it, since it assigns each field itself.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct EmfHeader
		{
			public uint Type; // emr_type
			public uint Size;
			public EmfRectangle Bounds; // rclBounds
			public EmfRectangle Frame; // rclFrame
			public uint Signature; // DWORD dSignature
			public uint Version;
			public uint Bytes;
			public uint Records; // Records
			public ushort Handles;
			public ushort Reserved;
			public uint nDescription;
			public uint offDescription;
			public uint PalEntries; // Number of palette entries
			public SIZE Device;
			public SIZE Millimeters;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct EmfRectangle
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct EMFPlusHeader
		{
			public EmfHeader BaseHeader; //EMR
			public uint EMFPlusFlags;
			public uint EMFPlusDataSize;
			public uint EMFPlusRecords;
			public uint EMFPlusDescription;
			public uint EMFPlusDescriptionOffset;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct SIZE
		{
			public int Width;
			public int Height;
		}

		public static EMFPlusHeader ReadEMFPlusHeader(BinaryReader reader)
		{
			// Setting Position needs a seekable stream (NotSupportedException otherwise), and it
			// discards any earlier position the caller had.
			reader.BaseStream.Position = 0L;
			EmfHeader header = new EmfHeader();
			header.Type = reader.ReadUInt32();
			header.Size = reader.ReadUInt32();
			EmfRectangle bounds = new EmfRectangle();
			bounds.Left = reader.ReadInt32();
			bounds.Top = reader.ReadInt32();
			bounds.Right = reader.ReadInt32();
			bounds.Bottom = reader.ReadInt32();
			header.Bounds = bounds;
			EmfRectangle frame = new EmfRectangle();
			frame.Left = reader.ReadInt32();
			frame.Top = reader.ReadInt32();
			frame.Right = reader.ReadInt32();
			frame.Bottom = reader.ReadInt32();
			header.Frame = frame;
			header.Signature = reader.ReadUInt32();
			header.Version = reader.ReadUInt32();
			header.Bytes = reader.ReadUInt32();
			header.Records = reader.ReadUInt32();
			// Handles and Reserved are the only 16-bit fields; every other read is 32 bits.
			header.Handles = reader.ReadUInt16();
			header.Reserved = reader.ReadUInt16();
			header.nDescription = reader.ReadUInt32();
			header.offDescription = reader.ReadUInt32();
			header.PalEntries = reader.ReadUInt32();
			SIZE device = new SIZE();
			device.Width = reader.ReadInt32();
			device.Height = reader.ReadInt32();
			header.Device = device;
			SIZE millimeters = new SIZE();
			millimeters.Width = reader.ReadInt32();
			millimeters.Height = reader.ReadInt32();
			header.Millimeters = millimeters;
			EMFPlusHeader result = new EMFPlusHeader();
			result.BaseHeader = header;
			// The five extra fields are read straight after Millimeters at offset 88, with no
			// check of what they hold.
			result.EMFPlusFlags = reader.ReadUInt32();
			result.EMFPlusDataSize = reader.ReadUInt32();
			result.EMFPlusRecords = reader.ReadUInt32();
			result.EMFPlusDescription = reader.ReadUInt32();
			result.EMFPlusDescriptionOffset = reader.ReadUInt32();
			return result;
		}
	}
}
