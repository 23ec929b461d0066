/*
 * Value type describing a paper by name, custom flag, unit and size. CompareTo converts between
 * metric and non-metric units with 25.4. It returns 0 only when both dimensions match, -1 when
 * either is smaller, and 1 otherwise. Equality also compares the name, so papers of the same size
 * with different names are not equal.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.Viewer.Common.Model.PageSetup
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public struct PaperSize : IComparable<PaperSize>
	{
		public PaperSize(string name, bool isCustom, PaperSizeUnit unit, Size size) : this()
		{
			// A null or empty name becomes the resource text for custom paper.
			this.Name = (string.IsNullOrEmpty(name) ? PaperSize.CustomPaperName : name);
			this.IsCustom = isCustom;
			this.Units = unit;
			this.Size = size;
		}
		public string Name { get; private set; }
		public bool IsCustom { get; private set; }

		public PaperSizeUnit Units { get; private set; }

		public Size Size { get; private set; }
		public bool IsEmpty
		{
			get
			{
				// Constructed values always get a name, so this mainly recognizes
				// default(PaperSize), for example from FirstOrDefault with no match.
				return string.IsNullOrEmpty(this.Name) && this.Size == Size.Empty;
			}
		}
		public Size GetSizeIn()
		{
			if (this.Units == PaperSizeUnit.Metric)
			{
				// Millimetres to inches (1/25.4): 210 mm gives about 8.27 in.
				return this.Size * 0.03937007874015748;
			}
			return this.Size;
		}

		public int CompareTo(PaperSize other)
		{
			Size size;
			if (this.Units == other.Units)
			{
				size = other.Size;
			}
			else if (other.Units != PaperSizeUnit.Metric)
			{
				// This side is metric and the other is not, so the other is scaled up by 25.4 into
				// millimetres.
				size = other.Size * 25.4;
			}
			else
			{
				size = other.Size * 0.03937007874015748;
			}
			int widthOrder = this.Size.Width.CompareTo(size.Width);
			int heightOrder = this.Size.Height.CompareTo(size.Height);
			if (heightOrder != 0 || widthOrder != 0)
			{
				// A smaller value in either dimension gives -1. Because of this, comparing 210 by
				// 297 with 297 by 210 gives -1 in both directions.
				if (heightOrder < 0 || widthOrder < 0)
				{
					return -1;
				}
				return 1;
			}
			return 0;
		}
		public override bool Equals(object obj)
		{
			return obj != null && !(obj.GetType() != typeof(PaperSize)) && this.Equals((PaperSize)obj);
		}

		public bool Equals(PaperSize other)
		{
			return object.Equals(other.Name, this.Name) && other.IsCustom == this.IsCustom && object.Equals(other.Units, this.Units) && other.Size.Equals(this.Size);
		}
		public override int GetHashCode()
		{
			// IsCustom is left out of the hash, which still agrees with Equals because equal
			// values have equal hashes.
			return ((((this.Name != null) ? this.Name.GetHashCode() : 0) * 397 ^ this.Units.GetHashCode()) * 397) ^ this.Size.GetHashCode();
		}
		public override string ToString()
		{
			return this.Name;
		}
		internal static readonly string CustomPaperName = ActiveReports.Viewer.Common.Properties.Resources.CustomPaperName;
	}
}
