/*
 * Serializes a CompoundFile whose directory tree hangs off RootItem. Write zero-fills the header
 * and the fixed FAT, directory and mini FAT sectors placed by CreateAndInitialize, packs small
 * streams into the mini stream, reserves and marks extra FAT and DIFAT sectors, appends the mini
 * FAT remainder and large streams, writes the directory, fills unused header DIFAT slots and
 * writes the header last. Two cursors carry state between helpers: fatPosition is the byte offset
 * of the next FAT entry, diFatPosition that of the next DIFAT slot. FAT entries are written in
 * sector order, matching the sectors appended.
 */
using System;
using System.IO;
using System.Collections.Generic;
using GrapeCity.CompoundDocument.GcExcel;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	internal class CompoundFileWriter
	{
		private int diFatPosition;
		private int fatPosition;
		private Stream stream;

		public CompoundFileWriter(Stream baseStream)
		{
			if (baseStream == null)
				throw new ArgumentNullException();

			BaseStream = baseStream;
		}

		/// <summary>
		/// Gets or sets the stream of the current document.
		/// </summary>
		/// <value>The stream.</value>
		public Stream BaseStream
		{
			get
			{
				return stream;
			}
			private set
			{
				stream = value;
			}
		}

		public void Write(CompoundFile data)
		{
			BinaryWriter bw = new BinaryWriter(BaseStream);

			// HEADER is 512 bytes by default!
			this.diFatPosition = 0x4c;
			this.fatPosition = data.SectorSize;
			// With 512-byte sectors these 2048 bytes cover the header and sectors 0, 1 and 2, so
			// later seeks to those fixed sectors land inside the file.
			bw.Write(new byte[2048]);

			// write the location of the first fat sector
			this.diFatPosition = WriteValue(
				bw,
				0x0,
				this.diFatPosition);

			// write fat header
			int[] fatStart = {
				-3, -2, -2
			};
			// Marks sector 0 as a FAT sector (-3) and ends the one-sector directory and mini FAT
			// chains (-2); fatPosition then points at the entry for sector 3.
			this.fatPosition = this.WriteValues(
				bw,
				fatStart,
				this.fatPosition);

			// The first item is treated as the root entry by BuildMiniStream and the directory
			// writers.
			var itemsList = this.GetItems(data.RootItem);

			this.WriteStreams(
				bw,
				itemsList,
				data);

			// fill the rest of the header DIFAT
			this.FillDiFat(bw, data);

			// The header comes last because the FAT, mini FAT and DIFAT counts and locations are
			// only known now.
			this.WriteHeader(bw, data);
		}

		private System.Collections.Generic.List<DirectoryEntry> GetItems(DirectoryEntry rootItem)
		{
			return TreeBuilder.DescendantsAndSelf<DirectoryEntry>(rootItem);
		}

		/// <summary>
		/// Slots before byte 512 get FREESECT (-1); bytes beyond, present only with 4096-byte
		/// sectors, get zero. Nothing is written once the slot pointer has left the header sector.
		/// </summary>
		private void FillDiFat(BinaryWriter bw, CompoundFile data)
		{
			if (this.diFatPosition >= data.SectorSize)
				return;

			bw.Seek(this.diFatPosition, SeekOrigin.Begin);
			while (this.diFatPosition < data.SectorSize)
			{
				if (this.diFatPosition < 0x200) // 512
					bw.Write(-1);
				else
					bw.Write(0);

				this.diFatPosition += 4;
			}
		}


		/// <summary>
		/// Restores the write cursor after patching and returns the offset after the value, so
		/// callers keep a running slot pointer.
		/// </summary>
		private static int WriteValue(BinaryWriter bw, int value, int position)
		{
			int oldposition = (int)bw.BaseStream.Position;
			bw.Seek(position, SeekOrigin.Begin);
			bw.Write(value);
			position += 4;
			bw.Seek(oldposition, SeekOrigin.Begin);
			return position;
		}

		private int WriteValues(
			BinaryWriter bw,
			int[] values,
			int position)
		{
			int oldposition = (int)bw.BaseStream.Position;
			bw.Seek(position, SeekOrigin.Begin);
			foreach (int i in values)
			{
				bw.Write(i);
				position += 4;
			}
			bw.Seek(oldposition, SeekOrigin.Begin);
			return position;
		}

		/// <summary>
		/// The mini stream is built first because it sets the root entry's size and content; FAT
		/// sectors are reserved from those sizes before any stream data is appended; the directory
		/// comes last because StartingSectorLocation is only set here.
		/// </summary>
		private void WriteStreams(
			BinaryWriter bw,
			System.Collections.Generic.List<DirectoryEntry> itemsList,
			CompoundFile data)
		{
			byte[] miniFat = this.BuildMiniStream(itemsList, data);

			this.ReserveFatSectors(bw, miniFat.Length, itemsList, data);
			this.WriteMiniFat(bw, miniFat, data);
			// Write streams and calculate its sector locations
			foreach (DirectoryEntry item in itemsList)
			{
				if (item.ObjectType == FatObjectType.RootStorageObject
					|| item.StreamSize >= data.Header.MiniStreamCutoffSize)
				{
					item.StartingSectorLocation = this.WriteStream(
						bw,
						item.Stream,
						data);
				}
			}

			this.WriteDirectory(bw, itemsList, data);
		}

		private void WriteDirectory(
			BinaryWriter bw,
			System.Collections.Generic.List<DirectoryEntry> itemsList,
			CompoundFile data)
		{
			if (itemsList.Count <= 0)
				return;

			// The fixed first directory sector takes SectorSize / 128 entries, 4 with 512-byte
			// sectors.
			WriteFirstDirectorySector(
				bw,
				itemsList,
				data);

			// Write dir stream (only when the entries do not fit in the first directory sector)
			if (itemsList.Count > data.SectorSize / 128)
				this.WriteRemainingDirectoryEntries(
				bw,
				itemsList,
				data);
		}

		/// <summary>
		/// Appends entries from index 4 on, patches the FAT entry of sector 1 (at SectorSize + 4)
		/// to the new sector and chains the rest: 10 entries give 6 × 128 = 768 bytes, two sectors.
		/// </summary>
		private int WriteRemainingDirectoryEntries(
			BinaryWriter bw,
			System.Collections.Generic.List<DirectoryEntry> remainingItems,
			CompoundFile data)
		{
			bw.Seek(0, SeekOrigin.End);
			// The header takes the first SectorSize bytes, so with 512-byte sectors a file ending
			// at byte 2560 continues in sector 4.
			int dirLoc = (int)bw.BaseStream.Position / data.SectorSize - 1;

			// Link the first directory sector to the next one
			int position = data.SectorSize + 4;
			WriteValue(bw, dirLoc, position);

			int endOfLastSector = 0;
			for (int i = 4; i < remainingItems.Count; i++)
			{
				remainingItems[i].Write(bw);
				endOfLastSector += 0x80;
			}

			Align(bw, data.SectorSize);

			this.UpdateFat(bw, dirLoc, endOfLastSector, data);
			return dirLoc;
		}

		private static void WriteFirstDirectorySector(
			BinaryWriter bw,
			System.Collections.Generic.List<DirectoryEntry> itemsList,
			CompoundFile data)
		{
			// Write first directory sector (+1 made for the header)
			int offset = (data.Header.FirstDirectorySectorLocation + 1) * data.SectorSize;

			bw.Seek(offset, SeekOrigin.Begin);

			for (int i = 0; i < System.Math.Min(data.SectorSize / 128, itemsList.Count); ++i)
			{
				itemsList[i].Write(bw);
			}
		}

		/// <summary>
		/// The mini FAT bytes are already padded to whole sectors: the first goes into the fixed
		/// mini FAT sector, the rest is appended and chained. An empty mini FAT writes nothing.
		/// </summary>
		private void WriteMiniFat(
			BinaryWriter bw,
			byte[] miniFat,
			CompoundFile data)
		{
			if (miniFat.Length < data.SectorSize)
				return;

			int offset = (data.Header.FirstMiniFatSectorLocation + 1) * data.SectorSize;
			bw.Seek(offset, SeekOrigin.Begin);

			// Write first mini FAT sector
			bw.Write(miniFat, 0, data.SectorSize);
			bw.Seek(0, SeekOrigin.End);

			// Copy remaining bytes, if any, in to new sectors
			// and update the FAT
			if (miniFat.Length > data.SectorSize)
			{
				// Write more sectors in miniFAT
				this.LinkMiniFatSector(bw, data);
				this.WriteMiniFatRemainder(bw, miniFat, data);
			}
			// A padded length gives whole sectors, e.g. 1024 bytes give 1025 / 512 = 2.
			data.Header.NumberOfMiniFatSectors = (miniFat.Length + 1)
				/ data.SectorSize;
		}

		/// <summary>
		/// Entry 2 of the first FAT sector sits at SectorSize + 8 and is pointed at the sector
		/// where the remainder is about to be appended.
		/// </summary>
		private void LinkMiniFatSector(
			BinaryWriter bw,
			CompoundFile data)
		{
			int fileSectorsCount =
				(int)bw.BaseStream.Position / data.SectorSize - 1;
			int sectorPredecessorPos = data.SectorSize + 8;
			WriteValue(
				bw,
				fileSectorsCount,
				sectorPredecessorPos);
		}

		private void WriteMiniFatRemainder(
			BinaryWriter bw,
			byte[] miniFat,
			CompoundFile data)
		{
			byte[] remainder = new byte[
				miniFat.Length - data.SectorSize];
			Array.Copy(
				miniFat,
				data.SectorSize,
				remainder,
				0,
				remainder.Length);

			// Write remainder and update remaining sectors
			this.WriteStream(
				bw,
				remainder,
				data);
		}

		/// <summary>
		/// Returns the first sector of the appended, sector-padded stream: with 512-byte sectors a
		/// file ending at byte 4096 starts it in sector 7.
		/// </summary>
		private int WriteStream(
			BinaryWriter bw,
			byte[] stream,
			CompoundFile data)
		{
			// An empty stream (the root when there are no mini streams) takes no sector and no FAT
			// entry, so it starts at ENDOFCHAIN.
			if (stream.Length == 0)
				return -2;

			bw.Seek(0, SeekOrigin.End);

			int endPosition =
				(int)bw.BaseStream.Position / data.SectorSize - 1;

			// Write stream to end of the file
			bw.Write(stream);

			// Align with SectorSize
			Align(bw, data.SectorSize);

			// Update Fat:
			this.UpdateFat(
				bw,
				endPosition,
				stream.Length,
				data);

			return endPosition;
		}

		/// <summary>
		/// Writes one next-sector entry per extra sector, then ENDOFCHAIN. Example with 512-byte
		/// sectors, endPosition 3 and 1300 bytes: entries 4 and 5, then -2, so the chain is 3, 4,
		/// 5, end.
		/// </summary>
		private void UpdateFat(
			BinaryWriter bw,
			int endPosition,
			long addLength,
			CompoundFile data)
		{
			bw.Seek(this.fatPosition, SeekOrigin.Begin);

			// Update all sector positions that belong to the current stream
			int length = data.SectorSize;
			while (addLength > length)
			{
				bw.Write(++endPosition);

				// Update sector position
				length += data.SectorSize;
				this.CheckFatSectorEnd(bw, data);
			}

			// End of chain
			bw.Write(-2);
			this.CheckFatSectorEnd(bw, data);
			this.fatPosition = (int)bw.BaseStream.Position;
			// Save writing position
			bw.Seek(0, SeekOrigin.End);
		}

		/// <summary>
		/// A cursor on a sector boundary means the FAT sector just written is full.
		/// </summary>
		private void CheckFatSectorEnd(
			BinaryWriter bw,
			CompoundFile data)
		{
			if (bw.BaseStream.Position % data.SectorSize != 0)
				return;

			this.AddFatSector(bw, data);
		}

		/// <summary>
		/// If a DIFAT sector was just placed, diFatPosition still sits on a sector boundary and the
		/// cursor skips 0x200 bytes over it; at the end of sector 0 it jumps past the fixed
		/// directory and mini FAT sectors, so leaving byte 1024 for byte 2048 gives value 3.
		/// </summary>
		private void AddFatSector(
			BinaryWriter bw,
			CompoundFile data)
		{
			if (this.diFatPosition % data.SectorSize == 0)
				bw.Seek(0x200, SeekOrigin.Current); // 512
			else if (bw.BaseStream.Position == data.SectorSize * 2)
				bw.Seek(4 * data.SectorSize, SeekOrigin.Begin);

			int value = (int)(bw.BaseStream.Position
				/ data.SectorSize - 1);

			// Save fat sector pointer for future update
			this.diFatPosition = WriteValue(
				bw,
				value,
				this.diFatPosition);

			data.Header.NumberOfFatSectors++;

			// A DIFAT sector is added when the 109 header slots are used up, which ends the slot
			// pointer at byte 512 with 512-byte sectors, or when only a DIFAT sector's last slot,
			// the link to the next one, remains.
			bool saveFatSectorPos = this.diFatPosition == data.SectorSize;
			bool reservedSpaceForDiFat = ((this.diFatPosition + 4) % data.SectorSize) == 0;
			bool diFatIsAlreadyHere = this.diFatPosition > data.SectorSize;
			bool extraDiFatSectorNeeded = reservedSpaceForDiFat & diFatIsAlreadyHere;

			if (saveFatSectorPos | extraDiFatSectorNeeded)
				this.AddDiFatSector(bw, data, value);
		}

		/// <summary>
		/// Zero-fills the new FAT sector at the cursor, puts the new DIFAT sector right after it
		/// filled with -1, links it from the header or the previous DIFAT's last slot as position +
		/// 1, then returns to the FAT sector's start.
		/// </summary>
		private void AddDiFatSector(
			BinaryWriter bw,
			CompoundFile data,
			int position)
		{
			// Write extra Fat sector for DiFatSectors
			bw.Write(new byte[data.SectorSize]);

			// Update precedessor
			if (this.diFatPosition > data.SectorSize)
			{
				this.diFatPosition = WriteValue(
					bw,
					position + 1,
					this.diFatPosition);
			}
			else
			{
				data.Header.FirstDiFatSectorLocation = position + 1;
			}

			this.diFatPosition = (int)bw.BaseStream.Position;
			for (int x = 0; x < data.SectorSize; x++)
				bw.Write((sbyte)-1);

			// Return to the previous Fat position
			bw.Seek(-(data.SectorSize * 2), SeekOrigin.Current);
		}

		/// <summary>
		/// Room for the estimated FAT sectors is reserved and marked before any stream is appended,
		/// so stream sectors follow it.
		/// </summary>
		private void ReserveFatSectors(
			BinaryWriter bw,
			int streamSize,
			System.Collections.Generic.List<DirectoryEntry> items,
			CompoundFile data)
		{
			int offset = this.CalculateFatSectorCount(
				streamSize,
				items,
				data);

			// Write sectors for DiFats and Fats
			this.ReserveSectors(
				bw,
				data,
				offset);

			// Write first DiFAT
			this.WriteFatHeaderEntries(
				bw,
				data,
				offset);
		}

		private void WriteFatHeaderEntries(
			BinaryWriter bw,
			CompoundFile data,
			int offset)
		{
			// Go to current Fats position
			bw.Seek(this.fatPosition, SeekOrigin.Begin);

			// Write DIFATs references
			int curFatSectorNumber = this.MarkFatSectors(
				bw,
				data,
				offset);

			this.MarkDiFatSectors(
				bw,
				data,
				offset,
				curFatSectorNumber);

			// Return to the end of file
			bw.Seek(0, SeekOrigin.End);
		}

		/// <summary>
		/// Example: 14 data sectors need one FAT sector and no DIFAT, giving 15 sectors and a
		/// result of 1.
		/// </summary>
		private int CalculateFatSectorCount(
			int streamSize,
			System.Collections.Generic.List<DirectoryEntry> items,
			CompoundFile data)
		{
			long sectorsNumber = CountStreamSectors(
				streamSize,
				items,
				data);

			sectorsNumber = this.AddDirectorySectors(items, data, sectorsNumber);
			sectorsNumber = this.AddFatAndDiFatSectors(data, sectorsNumber);

			return this.GetTotalFatSectors(data, sectorsNumber);
		}

		/// <summary>
		/// Each DIFAT sector is marked -4 (DIFSECT) and followed by up to SectorSize / 4 - 1
		/// entries of -3, stopping once the count reaches offset; with no DIFAT sectors nothing is
		/// written.
		/// </summary>
		private int MarkDiFatSectors(
			BinaryWriter bw,
			CompoundFile data,
			int offset,
			int curFatSectorNumber)
		{
			if (data.Header.NumberOfDiFatSectors > 0) // more than 109 FatSectors
				data.Header.FirstDiFatSectorLocation = curFatSectorNumber + 1;

			for (int i = 0; i < data.Header.NumberOfDiFatSectors; i++)
			{
				// Write DIFAT sector location:
				this.WriteFatEntry(
					bw,
					-4,
					data);

				for (int x = 0; x < (data.SectorSize / 4) - 1; x++)
				{
					this.WriteFatEntry(
						bw,
						-3,
						data);

					if (++curFatSectorNumber >= offset)
						break;
				}
				if (curFatSectorNumber > offset)
					break;
			}
			return curFatSectorNumber;
		}

		/// <summary>
		/// Counts from 1 because sector 0 is already marked. Example: offset 3 without DIFAT writes
		/// -3, -3, -2 and returns 3; offset 1 writes only -2.
		/// </summary>
		private int MarkFatSectors(
			BinaryWriter bw,
			CompoundFile data,
			int offset)
		{
			int curFatSectorNumber = 1;
			for (int i = 1; i < 109; ++i)
			{
				if (i < (offset + data.Header.NumberOfDiFatSectors))
				{
					// Write sector location:
					this.WriteFatEntry(
						bw,
						-3,
						data);

					++curFatSectorNumber;
				}
				else
				{
					// Write subsequent DIFAT sectors locations:
					this.WriteFatEntry(
						bw,
						-2,
						data);
					break;
				}
			}
			return curFatSectorNumber;
		}

		/// <summary>
		/// Example: offset 5 without DIFAT reserves 5 × 512 = 2560 bytes.
		/// </summary>
		private void ReserveSectors(
			BinaryWriter bw,
			CompoundFile data,
			int offset)
		{
			data.Header.NumberOfDiFatSectors = this.GetDiFatSectorCount(offset, data);
			bw.Write(new byte[(offset + (
				(data.Header.NumberOfDiFatSectors > 0)
					? data.Header.NumberOfDiFatSectors - 1
					: 0)) * data.SectorSize]);
		}

		private int GetTotalFatSectors(
			CompoundFile data,
			long sectorsNumber)
		{
			return this.DivideRoundUp(
				(int)sectorsNumber,
				data.SectorSize / 4) + data.Header.NumberOfDiFatSectors;
		}

		private long AddFatAndDiFatSectors(
			CompoundFile data,
			long sectorsNumber)
		{
			int fatsPerDiFat = this.DivideRoundUp(
				(int)sectorsNumber,
				data.SectorSize / 4);

			data.Header.NumberOfDiFatSectors = this.GetDiFatSectorCount(fatsPerDiFat, data);
			sectorsNumber += (fatsPerDiFat + data.Header.NumberOfDiFatSectors);
			return sectorsNumber;
		}

		/// <summary>
		/// Only sectors beyond the fixed first one count: 10 entries at 4 per sector need 3, adding
		/// 2.
		/// </summary>
		private long AddDirectorySectors(
			System.Collections.Generic.List<DirectoryEntry> items,
			CompoundFile data,
			long sectorsNumber)
		{
			int itemsPerSector = data.SectorSize / 128;
			if (items.Count > itemsPerSector)
			{
				int dirSectorsNum = this.DivideRoundUp(items.Count, itemsPerSector);
				sectorsNumber += dirSectorsNum - 1;
			}
			return sectorsNumber;
		}

		/// <summary>
		/// Starts from the mini FAT bytes beyond its fixed sector and rounds each large stream and
		/// the root up to whole sectors: a 1024-byte mini FAT, a 5000-byte stream and a 300-byte
		/// root give 512 + 5120 + 512 = 6144 bytes, 12 sectors.
		/// </summary>
		private static long CountStreamSectors(
			int streamSize,
			System.Collections.Generic.List<DirectoryEntry> items,
			CompoundFile data)
		{
			long fatSectorNumber = (long)streamSize - data.SectorSize;

			foreach (DirectoryEntry item in items)
			{
				if (item.ObjectType == FatObjectType.RootStorageObject
					|| item.StreamSize >= data.Header.MiniStreamCutoffSize)
				{
					long dif = data.SectorSize - ((item.StreamSize) % data.SectorSize);
					fatSectorNumber += (item.StreamSize);
					if (dif > 0 && dif < data.SectorSize)
						fatSectorNumber += dif;
				}
			}
			return fatSectorNumber / data.SectorSize;
		}

		/// <summary>
		/// The header holds 109 FAT sector numbers; each DIFAT sector adds SectorSize / 4 - 1, so
		/// 300 FAT sectors need ceil(191 / 127) = 2.
		/// </summary>
		private int GetDiFatSectorCount(
			int fatsPerDiFat,
			CompoundFile data)
		{
			if (fatsPerDiFat > 109)
				return this.DivideRoundUp(fatsPerDiFat - 109, data.SectorSize / 4 - 1);

			return 0;
		}

		/// <summary>
		/// Advancing fatPosition here keeps it on the next free entry, in a new FAT sector when
		/// this one fills.
		/// </summary>
		private void WriteFatEntry(BinaryWriter bw, int value, CompoundFile data)
		{
			bw.Write(value);
			this.CheckFatSectorEnd(bw, data);
			this.fatPosition = (int)bw.BaseStream.Position;
		}

		/// <summary>
		/// Rounds up for positive values: 10 and 4 give 3, 8 and 4 give 2.
		/// </summary>
		private int DivideRoundUp(int value, int number)
		{
			if (value % number == 0)
				return value / number;
			else
				return (value / number) + 1;
		}

		/// <summary>
		/// Each small non-root stream is padded to 64 bytes, so mini sector numbers match offsets
		/// in the root stream. The returned mini FAT is padded to a whole sector, or empty when no
		/// stream is small.
		/// </summary>
		private byte[] BuildMiniStream(System.Collections.Generic.List<DirectoryEntry> items, CompoundFile data)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);

			MemoryStream miniFatMs = new MemoryStream();
			BinaryWriter miniBw = new BinaryWriter(miniFatMs);

			int sectorPosition = 0;

			foreach (DirectoryEntry item in items)
			{
				if (item.ObjectType != FatObjectType.RootStorageObject
					&& item.StreamSize > 0
					&& item.StreamSize < data.Header.MiniStreamCutoffSize)
				{
					sectorPosition = this.AppendMiniStream(
						data,
						bw,
						miniBw,
						sectorPosition,
						item);
				}
			}

			// Configure root entry stream size
			items[0].StreamSize = ms.Length;
			items[0].Stream = ms.ToArray();

			Align(miniBw, data.SectorSize); // Pad

			return miniFatMs.ToArray();
		}

		/// <summary>
		/// Example: 150 bytes starting at mini sector 0 write entries 1, 2 and -2, returning 3 as
		/// the next free mini sector.
		/// </summary>
		private int AppendMiniStream(
			CompoundFile data,
			BinaryWriter bw,
			BinaryWriter miniBw,
			int sectorPosition,
			DirectoryEntry item)
		{
			bw.Write(item.Stream);
			Align(
				bw,
				64); // mini sector alignment!!

			int offset = data.MiniSectorSize;
			item.StartingSectorLocation = sectorPosition;
			for (; item.StreamSize > offset; offset += data.MiniSectorSize)
			{
				sectorPosition++;
				miniBw.Write(sectorPosition);
			}
			miniBw.Write(-2);
			sectorPosition++;

			return sectorPosition;
		}

		/// <summary>
		/// When the length is already a multiple, delta equals sectorSize and nothing is written.
		/// </summary>
		private static void Align(
			BinaryWriter bw,
			int sectorSize)
		{
			long delta = sectorSize - (bw.BaseStream.Length % sectorSize);
			if (delta > 0 && delta < sectorSize)
				bw.Write(new byte[delta]);
		}

		/// <summary>
		/// Fields go in the order ReadHeader reads them; the DIFAT array after them was written
		/// earlier.
		/// </summary>
		private void WriteHeader(
			BinaryWriter bw,
			CompoundFile data)
		{
			bw.Seek(0, SeekOrigin.Begin);

			// Write header:
			FileHeader header = data.Header;

			bw.Write(header.HeaderSignature);
			bw.Write(header.HeaderClsId);
			bw.Write(header.MinorVersion);
			bw.Write(header.MajorVersion);
			bw.Write(header.ByteOrder);
			bw.Write(header.SectorShift);
			bw.Write(header.MiniSectorShift);
			bw.Write(header.Reserved);

			bw.Write(header.NumberOfDirectorySectors);
			bw.Write(header.NumberOfFatSectors);
			bw.Write(header.FirstDirectorySectorLocation);

			bw.Write(header.TransactionSignatureNumber);
			bw.Write(header.MiniStreamCutoffSize);
			bw.Write(header.FirstMiniFatSectorLocation);

			bw.Write(header.NumberOfMiniFatSectors);
			bw.Write(header.FirstDiFatSectorLocation);
			bw.Write(header.NumberOfDiFatSectors);
		}
	} // EOC
} // EON
