using System;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
	/// <summary>
	/// Tagged item file format utility functions
	/// </summary>
	/// <remarks>
	/// A large set of unique item types will limit the max size of the record. When writing a tagged item,
	/// its type must be defined as unsigned 16-bit number greater than or equal to 64. If length of the Item
	/// record is below or equal to 255 bytes (thus, can be stored in 8 bits), a single 16-bit tag holds both
	/// the length and type of the record. For large types, where the tag byte has a special value (127),
	/// the actual tag is stored as 2 bytes following the original tag. When the length of the record large,
	/// 16 more bits are used to store the high part. It brings total invariability of all tag types to
	/// 65470 types, as first 64 values can't be used. Maximal length of a record can be 2^24 bytes.
	/// ##### Notes on how to write a Tagged Item
	///
	/// When the tagged item type is large (127 or more), two additional bytes with actual tag type value are
	/// written after the main tag. When the length is large (256 or more), additional bytes (two maximum) are
	/// also written. When length is passed, it's used to calculate the additional bytes only and compression
	/// is performed based on it. No consistency checks are done.
	/// ##### Notes on how to read a Tagged Item
	///
	/// Besides the type, also the length of the record is written down. The caller has to take care about
	/// positioning the reader at the desired position. It's not done in this routine.
	/// </remarks>
	internal static class TaggedItemCodec
	{
		/// <summary>
		/// Writes Item type and its length if it's passed
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="itemType">Item type. Should be greater or equal to 64</param>
		/// <param name="recordLength">Length of the item record</param>
		public static void WriteTaggedItem(BinaryWriter writer, uint itemType, int recordLength)
		{
			// A uint is never below zero, so only values above 16 bits are rejected here.
			if (itemType < 0 || itemType > 0xFFFF)
			{
				throw new ArgumentException("Invalid item identifier, expected 64 or above", nameof(itemType));
			}

			if (recordLength < 0 || recordLength >= 0x1000000)
			{
				throw new ArgumentException("Invalid length", "length");
			}

			// Types below 64 carry no length, so the length byte is written as 0.
			int length = ((itemType >= 64) ? recordLength : 0);
			bool lengthHighPartFlag = length > 0xFF;
			bool longTypeFlag = itemType >= 127;
			uint itemTag = ((!longTypeFlag) ? itemType : 0x7F);
			var itemTypeHighPartFlag = lengthHighPartFlag ? 0x80 : 0;
			// Low byte: 7-bit type (127 marks a long type), with bit 7 set when the length needs
			// more bytes. High byte: the low 8 bits of the length. For example type 70 with length
			// 300 gives 0x2CC6, followed by 0x0001.
			long itag = (itemTag & (uint)0x7F) | itemTypeHighPartFlag | (length & 0xFF) << 8;

			writer.Write((ushort)itag);

			if (longTypeFlag)
			{
				writer.Write((ushort)itemType);
			}

			if (lengthHighPartFlag)
			{
				// Writes length bits 8 to 23. With the limit of 0xFFFFFF checked above, this fits
				// in 16 bits.
				writer.Write((ushort)(length >> 8));
			}
		}

		/// <summary>
		/// Reads Tagged Item type and length. When no length record was detected, length is set to -1.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="taggedItemType">Detected recording type</param>
		/// <param name="length">Length of the tagged record</param>
		public static void ReadTaggedItemType(BinaryReader reader, out uint taggedItemType, out int length)
		{
			var itag = reader.ReadUInt16();
			taggedItemType = (uint)(itag & 0x7F);
			// Types below 64 have no length, and -1 tells the caller no length was stored.
			if (taggedItemType < 64)
			{
				length = -1;

				return;
			}

			bool isHighPart = (itag & 0x80) > 0;
			length = (itag & 0xFF00) >> 8;

			if (taggedItemType == 0x7F)
			{
				// Type 127 is an escape. The real type follows in the next 16 bits.
				taggedItemType = reader.ReadUInt16();
			}

			if (isHighPart)
			{
				// Adds the high part written after the type, so a length of 300 is read back as 44
				// + (1 << 8).
				length += reader.ReadUInt16() << 8;
			}
		}
	}
}
