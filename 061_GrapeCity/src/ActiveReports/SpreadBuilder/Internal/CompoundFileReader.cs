/*
 * Parses a compound file from a stream into a CompoundFile. It reads the 512-byte header, then
 * every later sector as a raw byte array indexed by sector number, then the DIFAT chain, the FAT,
 * the directory sectors, the mini FAT and mini stream, and finally each stream's bytes. Read must
 * keep that order, since each later step follows chains through the FatSectors or MiniFatSectors
 * lists built earlier. Every chain walk bounds-checks indices and counts visits, so a bad index or
 * a looping chain ends in FileFormatException rather than a list exception or an endless loop.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.CompoundDocument.GcExcel;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	internal class CompoundFileReader
	{
		private Stream stream;

		/// <summary>
		/// The stream is neither rewound nor disposed here, so reading starts at its current
		/// position.
		/// </summary>
		public CompoundFileReader(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException();

			BaseStream = stream;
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

		public void Read(CompoundFile data)
		{
			// leaveOpen is true so disposing the reader keeps BaseStream open; the encoding does
			// not matter because only bytes and integers are read.
			using (BinaryReader binReader = new BinaryReader(
				this.BaseStream,
				System.Text.Encoding.Unicode,
				true))
			{
				// Header is located at the beginning of the stream.
				this.ReadHeader(binReader, data);

				data.MiniFatSectors = new List<int>();

				// Loads the whole file after the header sector as sectors, so raw index N is the
				// sector at byte (N + 1) * SectorSize. The header fields already read are the same
				// for both sector sizes.
				this.ReadSectors(binReader, data);
			} // binReader dispose.

			// If there were DIFat sectors in the header, then we scan
			// the stream in order to find the others.
			if (data.Header.FirstDiFatSectorLocation > 0)
				this.ReadDiFatSectors(data);

			// Build the FAT from the sectors listed in the DIFAT
			data.FatSectors = this.ReadFat(
				data.FatSectorsRaw,
				data);

			var items = this.ReadDirectoryEntries(
				data.FatSectorsRaw,
				data);

			// Must precede ReadStreams: it fills MiniFatSectors and MiniSectorsRaw, which small
			// streams come from, and sets the root's Stream so ReadStreams skips it.
			this.ReadMiniStream(items, data);
			this.ReadStreams(data, items);
			BuildTree(data, items);
		}

		/// <summary>
		/// The first non-null entry read becomes the root and is handed, with the whole flat list,
		/// to TreeBuilder.AddRange; CompoundFileStorage later walks RootItem.Children.
		/// </summary>
		private static void BuildTree(CompoundFile data, List<DirectoryEntry> items)
		{
			DirectoryEntry root = items[0];
			data.RootItem = root;
			TreeBuilder.AddRange<DirectoryEntry>(
				root,
				items);
		}

		/// <summary>
		/// Entries that already have a Stream are skipped. Sizes below MiniStreamCutoffSize follow
		/// the mini FAT through 64-byte mini sectors, larger ones the FAT through whole sectors:
		/// with a cutoff of 4096, a 4000-byte stream comes from the mini stream and a 4096-byte one
		/// from regular sectors. A StreamSize of zero or less leaves Stream null.
		/// </summary>
		private void ReadStreams(CompoundFile data, List<DirectoryEntry> items)
		{
			// Read other streams:
			foreach (DirectoryEntry item in items)
			{
				if (item.Stream != null)
					continue; // dir item

				if (item.StreamSize > 0)
				{
					if (item.StreamSize < data.Header.MiniStreamCutoffSize)
					{
						// Read from the mini stream (Root stream)
						item.Stream = this.ReadChain(
							item.StartingSectorLocation,
							item.StreamSize,
							data.MiniFatSectors,
							data.MiniSectorsRaw);
					}
					else
					{
						// Read from the ordinary file stream (Fats)
						item.Stream = this.ReadChain(
							item.StartingSectorLocation,
							item.StreamSize,
							data.FatSectors,
							data.FatSectorsRaw);
					}
				} // else empty stream
			} // for
		}

		/// <summary>
		/// The root entry's stream is the mini stream; cutting it into mini sectors makes a
		/// mini-FAT index also an index into MiniSectorsRaw.
		/// </summary>
		private void ReadMiniStream(
			List<DirectoryEntry> items,
			CompoundFile data)
		{
			data.MiniFatSectors = this.ReadMiniFat(data.FatSectorsRaw, data);

			// Read Mini Stream
			items[0].Stream = this.ReadChain(
				items[0].StartingSectorLocation,
				items[0].StreamSize,
				data.FatSectors,
				data.FatSectorsRaw);

			this.ReadMiniSectors(
				items[0].Stream,
				data);
		}

		/// <summary>
		/// Chunks are taken in order, so a 200-byte mini stream gives arrays of 64, 64, 64 and 8
		/// bytes.
		/// </summary>
		private void ReadMiniSectors(byte[] ms, CompoundFile data)
		{
			using (MemoryStream curFatSector = new MemoryStream(ms))
			using (BinaryReader binReader = new BinaryReader(curFatSector))
			{
				data.MiniSectorsRaw = new System.Collections.Generic.List<byte[]>();
				while (curFatSector.Position < curFatSector.Length)
				{
					var fatSecLoc = binReader.ReadBytes(data.MiniSectorSize);
					data.MiniSectorsRaw.Add(fatSecLoc);
				}
			}
		}

		/// <summary>
		/// Uses sectors as a next-index table and stops by byte count, not at an ENDOFCHAIN marker.
		/// Example with 512-byte sectors and streamSize 1000: the first sector is copied whole
		/// (offset 512), the second only for 488 bytes, dropping the padding.
		/// </summary>
		private byte[] ReadChain(
			int startSectorLocation,
			long streamSize,
			List<int> sectors,
			List<byte[]> dataSource)
		{
			using (MemoryStream ms = new MemoryStream())
			using (BinaryWriter bw = new BinaryWriter(ms))
			{
				// Read data from the sectors indices
				int offset = 0;
				int currSecLocation = startSectorLocation;
				int visited = 0;
				while (offset < streamSize)
				{
					// The index must exist in both lists before either is read; more visits than
					// sectors means the chain loops.
					CheckSectorIndex(currSecLocation, Math.Min(dataSource.Count, sectors.Count));
					if (++visited > dataSource.Count)
						throw new System.IO.FileFormatException();

					int sectorEnd = offset
						+ dataSource[currSecLocation].Length;

					if (streamSize > sectorEnd)
					{
						var ssector = dataSource[currSecLocation];
						bw.Write(ssector);
						offset += ssector.Length;
					}
					else // take it partially, only the required data (otherwise - there's a padding)
					{
						int length = (int)streamSize - offset;
						bw.Write(
							dataSource[currSecLocation],
							0,
							length);

						offset += length;
					}
					currSecLocation = sectors[currSecLocation];
				} // while
				bw.Flush();
				return ms.ToArray();
			}
		}

		/// <summary>
		/// Follows the mini FAT chain through the regular FAT until ENDOFCHAIN (-2), reading each
		/// sector as SectorSize / 4 little-endian integers; a first location of -2 yields an empty
		/// list.
		/// </summary>
		private List<int> ReadMiniFat(
			System.Collections.Generic.List<byte[]> fatsRaw,
			CompoundFile data)
		{
			List<int> result = new List<int>();
			int visited = 0;
			for (int sectIndex = data.Header.FirstMiniFatSectorLocation;
					sectIndex != -2; sectIndex = data.FatSectors[sectIndex])
			{
				CheckSectorIndex(sectIndex, Math.Min(fatsRaw.Count, data.FatSectors.Count));
				if (++visited > fatsRaw.Count)
					throw new System.IO.FileFormatException();

				using (MemoryStream curFatSector = new MemoryStream(fatsRaw[sectIndex]))
				using (BinaryReader binReader = new BinaryReader(curFatSector))
				{
					while (curFatSector.Position < data.SectorSize)
					{
						var fatSecLoc = binReader.ReadInt32();
						result.Add(fatSecLoc);
					}
				}
			} // for sectIndex
			return result;
		}

		/// <summary>
		/// Concatenates the FAT sectors in DIFAT order, so entry N is the next-sector value of
		/// sector N: with 512-byte sectors the second listed FAT sector supplies entries 128 to
		/// 255.
		/// </summary>
		private List<int> ReadFat(System.Collections.Generic.List<byte[]> fats, CompoundFile data)
		{
			var result = new List<int>();
			foreach (int sectIndex in data.Header.DiFatSectors)
			{
				CheckSectorIndex(sectIndex, fats.Count);
				using (MemoryStream curFatSector = new MemoryStream(fats[sectIndex]))
				using (BinaryReader binReader = new BinaryReader(curFatSector))
				{
					while (curFatSector.Position < data.SectorSize)
					{
						var fatSecLoc = binReader.ReadInt32();
						result.Add(fatSecLoc);
					}
				}
			} // for sectIndex
			return result;
		}

		/// <summary>
		/// Entries are gathered in chain order across all directory sectors.
		/// </summary>
		private List<DirectoryEntry> ReadDirectoryEntries(
			System.Collections.Generic.List<byte[]> fatsRaw,
			CompoundFile data)
		{
			List<DirectoryEntry> result = new List<DirectoryEntry>();
			int visited = 0;
			// Read from Dir Sector
			for (int sectIndex = data.Header.FirstDirectorySectorLocation;
					 sectIndex != -2;
					 sectIndex = data.FatSectors[sectIndex])
			{
				CheckSectorIndex(sectIndex, Math.Min(fatsRaw.Count, data.FatSectors.Count));
				if (++visited > fatsRaw.Count)
					throw new System.IO.FileFormatException();

				this.ReadDirectorySector(fatsRaw, sectIndex, result);
			} // for sectIndex
			return result;
		}

		/// <summary>
		/// Entries with ObjectType zero are dropped, so list positions match directory entry
		/// numbers only when no such entry comes earlier.
		/// </summary>
		private void ReadDirectorySector(
			System.Collections.Generic.List<byte[]> fatsRaw,
			int sectIndex,
			List<DirectoryEntry> items)
		{
			using (MemoryStream curDSect = new MemoryStream(
				fatsRaw[sectIndex]))
			using (BinaryReader binReader = new BinaryReader(
				curDSect))
			{
				while (curDSect.Position < curDSect.Length)
				{
					var r = new DirectoryEntry();
					r.Read(binReader);

					// Skip null entries!
					if ((byte)r.ObjectType != 0)
						items.Add(r);
				}
			} // end using
		}

		/// <summary>
		/// In each DIFAT sector every value but the last is a FAT sector number, added when
		/// positive; the last links to the next DIFAT sector, and the walk stops once that link is
		/// not positive, such as -2 or -1.
		/// </summary>
		private void ReadDiFatSectors(CompoundFile data)
		{
			int diFatLocation = data.Header.FirstDiFatSectorLocation;
			int visited = 0;
			while (diFatLocation > 0)
			{
				CheckSectorIndex(diFatLocation, data.FatSectorsRaw.Count);
				if (++visited > data.FatSectorsRaw.Count)
					throw new System.IO.FileFormatException();

				int prev = -1;
				using (MemoryStream curFatSector = new MemoryStream(
					data.FatSectorsRaw[diFatLocation]))
				using (BinaryReader binReader = new BinaryReader(
					curFatSector))
				{
					while (curFatSector.Position < data.SectorSize)
					{
						if (prev > 0)
						{
							data.Header.DiFatSectors.Add(prev);
						}
						prev = binReader.ReadInt32();
					}
				}
				diFatLocation = prev;
			}
		}

		/// <summary>
		/// For 4096-byte sectors 3584 bytes of the header sector are skipped, for 512-byte sectors
		/// none. A trailing partial sector is kept as a shorter array.
		/// </summary>
		private void ReadSectors(BinaryReader binReader, CompoundFile data)
		{
			data.FatSectorsRaw =
				new System.Collections.Generic.List<byte[]>();
			System.IO.Stream src = binReader.BaseStream;
			// The 512-byte header fills a whole sector; skip the rest of that sector.
			binReader.ReadBytes(data.SectorSize - 512);
			var rawFatSectors = data.FatSectorsRaw;
			while (src.Position < src.Length)
			{
				rawFatSectors.Add(
					binReader.ReadBytes(data.SectorSize));
			}
		}

		/// <summary>
		/// The signature is checked before any other field, and only 512- or 4096-byte sectors with
		/// 64-byte mini sectors are accepted. Negative header DIFAT slots such as -1 are dropped;
		/// shift 9 gives SectorSize 512.
		/// </summary>
		private void ReadHeader(BinaryReader binReader, CompoundFile data)
		{
			FileHeader header = new FileHeader();
			data.Header = header;

			var sig = binReader.ReadBytes(8);
			header.HeaderSignature = sig;
			this.CheckSignature(sig);
			header.HeaderClsId = binReader.ReadBytes(16);
			header.MinorVersion = binReader.ReadInt16();
			header.MajorVersion = binReader.ReadInt16();
			header.ByteOrder = binReader.ReadInt16();
			header.SectorShift = binReader.ReadInt16();
			header.MiniSectorShift = binReader.ReadInt16();
			if ((header.SectorShift != 9 && header.SectorShift != 12)
				|| header.MiniSectorShift != 6)
			{
				throw new System.IO.FileFormatException();
			}
			header.Reserved = binReader.ReadBytes(6);
			header.NumberOfDirectorySectors =
				binReader.ReadInt32();
			header.NumberOfFatSectors = binReader.ReadInt32();
			header.FirstDirectorySectorLocation =
				binReader.ReadInt32();
			header.TransactionSignatureNumber =
				binReader.ReadInt32();
			header.MiniStreamCutoffSize = binReader.ReadInt32();
			header.FirstMiniFatSectorLocation =
				binReader.ReadInt32();
			header.NumberOfMiniFatSectors =
				binReader.ReadInt32();
			header.FirstDiFatSectorLocation =
				binReader.ReadInt32();
			header.NumberOfDiFatSectors =
				binReader.ReadInt32();
			header.DiFatSectors = new List<int>();
			for (int i = 0; i < 109; ++i)
			{
				var dif = binReader.ReadInt32();
				if (dif >= 0)
					header.DiFatSectors.Add(dif);
			}
			data.SectorSize =
				1 << header.SectorShift;
			data.MiniSectorSize = 1 << header.MiniSectorShift;
		}

		/// <summary>
		/// Valid range is 0 to count - 1, so a negative chain marker met where an index is expected
		/// also fails.
		/// </summary>
		private static void CheckSectorIndex(int index, int count)
		{
			if (index < 0 || index >= count)
				throw new System.IO.FileFormatException();
		}

		/// <summary>
		/// A short read from a truncated stream also fails the comparison.
		/// </summary>
		private void CheckSignature(byte[] headerSignature)
		{
			if (!(CompoundFile.DefaultHeaderSignature).SequenceEqual(
				headerSignature))
			{
				throw new System.IO.FileFormatException();
			}
		}
	} // EOC
} // EON
