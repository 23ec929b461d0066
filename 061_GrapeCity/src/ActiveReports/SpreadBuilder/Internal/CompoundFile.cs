using GrapeCity.CompoundDocument.GcExcel;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	/// <summary>
	/// In-memory model of a compound file: header, FAT and mini FAT chains, raw sectors and the
	/// directory tree rooted at RootItem.
	/// </summary>
	internal class CompoundFile
	{
		public static readonly byte[] DefaultHeaderSignature =
			{
				(byte)0xD0, 0xCF, 0x11, 0xE0,
				(byte)0xA1, 0xB1, 0x1A, (byte)0xE1,
			};
		public const int MiniFatSectorSize = 64;
		public const int FatSectorSizeV3 = 512;
		public const int FatSectorSizeV4 = 4096;

		private FileHeader header; // Header
		private System.Collections.Generic.List<int> fatSectors;
		private System.Collections.Generic.List<int> miniFatSectors;
		private System.Collections.Generic.List<byte[]> fatSectorsRaw;
		private System.Collections.Generic.List<byte[]> miniSectorsRaw;
		private int sectorSize;
		private int miniSectorSize;
		private DirectoryEntry rootItem;

		public FileHeader Header
		{
			get
			{
				return header;
			}
			set
			{
				header = value;
			}
		}

		public System.Collections.Generic.List<int> FatSectors
		{
			get
			{
				return fatSectors;
			}
			set
			{
				fatSectors = value;
			}
		}

		public System.Collections.Generic.List<int> MiniFatSectors
		{
			get
			{
				return miniFatSectors;
			}
			set
			{
				miniFatSectors = value;
			}
		}

		public System.Collections.Generic.List<byte[]> FatSectorsRaw
		{
			get
			{
				return fatSectorsRaw;
			}
			set
			{
				fatSectorsRaw = value;
			}
		}

		public System.Collections.Generic.List<byte[]> MiniSectorsRaw
		{
			get
			{
				return miniSectorsRaw;
			}
			set
			{
				miniSectorsRaw = value;
			}
		}

		public int SectorSize
		{
			get
			{
				return sectorSize;
			}
			set
			{
				sectorSize = value;
			}
		}

		public int MiniSectorSize
		{
			get
			{
				return miniSectorSize;
			}
			set
			{
				miniSectorSize = value;
			}
		}

		public DirectoryEntry RootItem
		{
			get
			{
				return rootItem;
			}
			set
			{
				rootItem = value;
			}
		}

		public static CompoundFile CreateAndInitialize()
		{
			CompoundFile result = new CompoundFile();
			result.RootItem = new DirectoryEntry()
			{
				Name = "Root Entry",
				ObjectType = FatObjectType.RootStorageObject
			};
			// Header for a version 3 file: 512-byte sectors (shift 9) and 64-byte mini sectors
			// (shift 6), so SectorSize is 512 and MiniSectorSize is 64.
			FileHeader h = new FileHeader();
			result.Header = h;
			h.HeaderSignature = DefaultHeaderSignature;

			h.HeaderClsId = new byte[16];
			h.MinorVersion = 0x3e;
			h.MajorVersion = 0x3;
			h.ByteOrder = unchecked((short)0xFFFE);
			h.SectorShift = 0x9;
			h.MiniSectorShift = 0x6;
			h.Reserved = new byte[6];
			// The writer puts the first directory sector at sector 1, right after sector 0, which
			// holds the first FAT sector.
			h.FirstDirectorySectorLocation = 0x1;
			// a field that MUST be set to 0x00001000.
			// For this field, this value defines the minimum size (in bytes)
			// of a user-defined data stream that is allocated in the regular FAT
			// (as opposed to in the mini-FAT).
			h.MiniStreamCutoffSize = CompoundFile.FatSectorSizeV4;

			// The writer puts the first mini FAT sector at sector 2, after the directory sector.
			h.FirstMiniFatSectorLocation = 0x2;
			// A value of -2 (ENDOFCHAIN)
			// for this field indicates that no sectors are being used to
			// store extra DIFAT sectors.
			h.FirstDiFatSectorLocation = unchecked((int)0xFFFFFFFE);
			// Counts the FAT sector at sector 0; the writer increments this each time it adds a
			// FAT sector.
			h.NumberOfFatSectors = 0x1;
			// Derived from the shifts: 1 << 9 = 512, 1 << 6 = 64.
			result.SectorSize = 1 << result.Header.SectorShift;
			result.MiniSectorSize = 1 << result.Header.MiniSectorShift;
			return result;
		}
	} // EOC
} // EON
