using System;
using GrapeCity.CompoundDocument.DorviNix;
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	internal class DirectoryEntry : TreeNode<DirectoryEntry>, IComparable<DirectoryEntry>
	{
		private string _Name;
		private FatObjectType _ObjectType;
		private byte[] _ClsID;
		private int _StateBits;
		private long _CreationTime;
		private long _ModifiedTime;
		private int _StartingSectorLocation;
		private long _StreamSize;
		private byte[] _Stream;

		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				_Name = value;
			}
		}

		/// <summary>
		/// The fat object type for this entry.
		/// </summary>
		public FatObjectType ObjectType
		{
			get
			{
				return _ObjectType;
			}
			set
			{
				_ObjectType = value;
			}
		}

		/// <summary>
		/// A 16-byte class id of this entry.
		/// </summary>
		public byte[] ClsID
		{
			get
			{
				return _ClsID;
			}
			set
			{
				_ClsID = value;
			}
		}

		/// <summary>
		/// A four-byte field of user flags.
		/// </summary>
		public int StateBits
		{
			get
			{
				return _StateBits;
			}
			set
			{
				_StateBits = value;
			}
		}

		/// <summary>
		/// Timestamp - creation time.
		/// </summary>
		public long CreationTime
		{
			get
			{
				return _CreationTime;
			}
			set
			{
				_CreationTime = value;
			}
		}

		/// <summary>
		/// And modified time.
		/// </summary>
		public long ModifiedTime
		{
			get
			{
				return _ModifiedTime;
			}
			set
			{
				_ModifiedTime = value;
			}
		}

		/// <summary>
		/// Sector where the stream begins.
		/// </summary>
		public int StartingSectorLocation
		{
			get
			{
				return _StartingSectorLocation;
			}
			set
			{
				_StartingSectorLocation = value;
			}
		}

		/// <summary>
		/// The stream or storage size in bytes. 
		/// </summary>
		public long StreamSize
		{
			get
			{
				return _StreamSize;
			}
			set
			{
				_StreamSize = value;
			}
		}

		public byte[] Stream
		{
			get
			{
				return _Stream;
			}
			set
			{
				_Stream = value;
			}
		}

		/// <summary>
		/// Fields are read in the same order that Write emits them. Reordering either method would
		/// break the round trip.
		/// </summary>
		public void Read(BinaryReader br)
		{
			ReadName(br);
			// Read the object type of this entry.
			this.ObjectType = (FatObjectType)br.ReadByte();
			// Read the red/black node color.
			this.TreeNodeColor = (RedBlackColor)br.ReadByte();
			// Read the index of the siblings.
			this.LeftSibling = br.ReadInt32();
			this.RightSibling = br.ReadInt32();
			// Read the position where this entry is in the list.
			this.Index = br.ReadInt32();
			// Read the ClassID - only used for storage entries.
			this.ClsID = br.ReadBytes(16);
			// Read user flags.
			this.StateBits = br.ReadInt32();
			// Read timestamps.
			this.CreationTime = br.ReadInt64();
			this.ModifiedTime = br.ReadInt64();
			// Read the starting sector.
			this.StartingSectorLocation = br.ReadInt32();
			// Read the size of the stream.
			this.StreamSize = br.ReadInt64();
		}

		public void Write(BinaryWriter bw)
		{
			WriteName(bw);
			// Write the object type of this entry.
			bw.Write((byte)this.ObjectType);
			// Write the red/black node color of this entry.
			bw.Write((byte)this.TreeNodeColor);
			// Write the index of the siblings of this entry.
			bw.Write(this.LeftSibling);
			bw.Write(this.RightSibling);
			// Write the position where this entry is in the list.
			bw.Write(this.Index);
			// Write the ClassID - only used for storage entries.
			WriteClsID(bw);
			// Write user flags.
			bw.Write(this.StateBits);
			// Write the timestamps.
			bw.Write(this.CreationTime);
			bw.Write(this.ModifiedTime);
			// Write the starting sector.
			bw.Write(this.StartingSectorLocation);
			// Write the size of the stream.
			bw.Write(this.StreamSize);
		}

		/// <summary>
		/// Read the DirEntryName (64 bytes).
		/// </summary>
		/// <param name="br">BinaryReader pointing to the beginning of a new entry.</param>
		private void ReadName(BinaryReader br)
		{
			// Name is Unicode (2 bytes/char) and ends with 2 bytes of \0.
			byte[] name = br.ReadBytes(MaxNameLength);
			// Name length (should be 2 bytes for each char in the name + 2 bytes for terminating
			// \0 character.
			Int16 nameLength = br.ReadInt16();

			// A length of 0 or less is taken to mean an unused entry with an empty name.
			if (nameLength > 0)
			{
				// nameLength is 2 bytes longer than the # of characters in it since it
				// also includes the termination character.
				int numberOfNamecharacters = nameLength - 2;
				// The length may not exceed the 64-byte name field. This keeps GetString inside
				// the buffer that was read.
				if (numberOfNamecharacters < 0 || nameLength > MaxNameLength)
				{
					throw new InvalidDataException();
				}
				this.Name = Encoding.Unicode.GetString(name, 0, numberOfNamecharacters);
			}
			else
			{
				this.Name = string.Empty;
			}
		}

		private void WriteName(BinaryWriter bw)
		{
			string name = this.Name;
			byte[] rawBytes = Encoding.Unicode.GetBytes(name);

			//write the name (up to 64 bytes)
			int size = Math.Min(MaxNameLength, rawBytes.Length);

			bw.Write(rawBytes, 0, size);

			//pad the remaining bytes with 0
			for (int i = MaxNameLength - size; i > 0; i--)
			{
				bw.Write((byte)0);
			}

			//write the size of the name (2 bytes per character plus 2 byte termination character)
			size = Math.Min(MaxNameLength, rawBytes.Length + 2);
			bw.Write((Int16)size);
		}

		/// <summary>
		/// Write the ClassID to the passed in stream.  If the the class id is not 16 bytes
		/// long, 16 bytes of 0 are written to 'writer'.
		/// </summary>
		/// <param name="writer"></param>
		private void WriteClsID(BinaryWriter writer)
		{
			// This keeps the entry at a fixed size: 16 zero bytes are written whenever the class
			// id is missing or the wrong length.
			if (ClsID == null || ClsID.Length != 16)
			{
				for (int i = 0; i < 4; ++i)
				{
					writer.Write((int)0);
				}
			}
			else
			{
				writer.Write(ClsID);
			}
		}

		/// <summary>
		/// Returns a string that represents the data currently stored in this entry.
		/// </summary>
		/// <returns>Returns a <c>string</c> that represents the data currently stored 
		/// in this entry.</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Name: ").AppendLine(this.Name);
			sb.Append("Size: ").Append(this.StreamSize).AppendLine(" bytes");
			sb.Append("Date created: ").Append(DateTime.FromFileTimeUtc(this.CreationTime)).AppendLine();
			sb.Append("Date modified: ").Append(DateTime.FromFileTimeUtc(this.ModifiedTime)).AppendLine();
			return sb.ToString();
		}

		#region IComparable<DirectoryEntry> Members
		public int CompareTo(DirectoryEntry other)
		{
			// Names are compared by length first, so shorter names sort first no matter what
			// characters they contain. Names of equal length are then compared ordinally, ignoring
			// case.
			int comparison = CompareByNameLength(this.Name, other.Name);

			if (comparison != 0)
			{
				return NormalizeComparison(comparison);
			}

			return string.Compare(this.Name, other.Name, StringComparison.OrdinalIgnoreCase);
		}

		private static int NormalizeComparison(int comparison)
		{
			if (comparison <= 0)
			{
				return -1;
			}
			else
			{
				return 1;
			}
		}

		/// <summary>
		/// Have to override the way strings are typically compared.  Length is compared first.
		/// *Then* we can compare by character.
		/// </summary>
		/// <param name="first">The first name.</param>
		/// <param name="second">The second name.</param>
		/// <returns>Returns zero if the two names have the same length.  A positive number if 
		/// first is longer than second.  A negative number if first is shorter than 
		/// second.</returns>
		private int CompareByNameLength(string first, string second)
		{
			return this.GetLength(first) - this.GetLength(second);
		}

		private int GetLength(string s)
		{
			// A null name counts as length 0, the same as an empty name.
			if (s == null)
			{
				return 0;
			}
			else
			{
				return s.Length;
			}
		}
		#endregion

		#region Constants
		const int MaxNameLength = 64;
		#endregion
	}
}
