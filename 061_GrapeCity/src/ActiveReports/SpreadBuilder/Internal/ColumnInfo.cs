using GrapeCity.SpreadBuilder;
using System;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	using Resources = GrapeCity.SpreadBuilder.Resources;
	/// <summary>
	/// Represents a COLINFO record.
	/// </summary>
	internal class ColumnInfo
	{
		#region (u)short bitfield
		private ushort _opts;

		/// <summary>
		/// the 2-byte bitfield returned by the getter only
		/// </summary>
		internal ushort Flags { get { return _opts; } }



		/// <summary>
		/// bit 0; 1 = col is hidden.
		/// </summary>
		internal bool Hidden
		{
			set
			{
				if (value)
				{
					_opts |= 1;
				}
				else
				{
					// The mask 0xFFF0 clears bits 1-3 as well as bit 0, not just the hidden bit.
					_opts &= 0xFFF0;
				}
			}
			get
			{
				return (_opts & 0x0001) != 0;
			}
		}

		/// <summary>
		/// Bitfield bits 1-7 [254] reserved.
		/// </summary>
		internal byte Reserved1
		{
			get
			{
				return (byte)((_opts >> 1) & 0x7F);
			}
			set
			{
				if (value > 0x7F)
				{
					throw new ArgumentOutOfRangeException("reserved1", value, Resources.ValueMustFit7);
				}
				// This setter only ORs bits in and never clears the old value, so lowering the
				// value needs a fresh instance. OutlineLevel and ReservedHigh behave the same way.
				_opts |= (ushort)(value << 1);
			}
		}

		/// <summary>
		/// Bitfield bits 8-10 [1792] Outline level (0 through 7)
		/// </summary>
		internal byte OutlineLevel
		{
			get
			{
				return (byte)((_opts >> 8) & 0x07);
			}
			set
			{
				if (value > 0x07)
				{
					throw new ArgumentOutOfRangeException("outlineLevel", value, Resources.ValueMustFit3);
				}
				_opts |= (ushort)(value << 8);
			}
		}

		/// <summary>
		/// Bit 11 [2048]; 1 = Outline group is collapsed.
		/// </summary>
		internal bool Collapsed
		{
			set
			{
				if (value)
				{
					_opts |= 0x0800;
				}
				else
				{
					_opts &= unchecked((ushort)~0x0800);
				}
			}
			get
			{
				return (_opts & 0x0800) != 0;
			}
		}

		/// <summary>
		/// Bit 12 [4096]
		/// </summary>
		internal bool Bit12Flag
		{
			set
			{
				if (value)
				{
					_opts |= 0x01000;
				}
				else
				{
					_opts &= unchecked((ushort)~0x01000);
				}
			}
			get
			{
				return (_opts & 0x01000) != 0;
			}
		}

		/// <summary>
		/// Bitfield bits from 12 up; reserved
		/// </summary>
		internal byte ReservedHigh
		{
			get
			{
				// Bits 12 and up are returned, so this overlaps with Bit12Flag.
				return (byte)(_opts >> 12);
			}
			set
			{
				if (value > 0x07)
				{
					throw new ArgumentOutOfRangeException("reserved3", value, Resources.ValueMustFit3);
				}
				_opts |= (ushort)(value << 12);
			}
		}
		#endregion (u)short bitfield

		#region fields

		internal short firstColumn;	// start of column range
		internal short lastColumn;	// end of column range
		internal ushort width;
		internal ushort xfIndex;

		#endregion fields

	}
}
