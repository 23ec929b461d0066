/*
 * Holds a text marker's position, range and priority for serialization, reading through to an
 * attached TextMarker when there is one. FixupReferences attaches the marker and pushes the stored
 * range and priority into it. Load snapshots the marker's current values into the fields.
 */
using VelneNo.Common;
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class MarkerInfo : ISerializationInfo
	{
		private TextMarker owner;

		private int line;

		private int pos;

		private int index;

		private TextRange range;

		private int priority;

		public int Line
		{
			get
			{
				if (owner == null)
				{
					return line;
				}
				return owner.Line;
			}
			set
			{
				line = value;
			}
		}

		public int Pos
		{
			get
			{
				if (owner == null)
				{
					return pos;
				}
				return owner.Pos;
			}
			set
			{
				pos = value;
			}
		}

		public int Index
		{
			get
			{
				if (owner == null)
				{
					return index;
				}
				return owner.Index;
			}
			set
			{
				index = value;
			}
		}

		public TextRange Range
		{
			get
			{
				// Returns a new TextRange built from the owner's start and end points, or null
				// when the owner has no range.
				if (owner != null)
				{
					ITextRange range = owner.Range;
					if (range == null)
					{
						return null;
					}
					return new TextRange(range.StartPoint, range.EndPoint);
				}
				return this.range;
			}
			set
			{
				range = value;
				if (owner != null)
				{
					owner.Range = value;
				}
			}
		}

		public int Priority
		{
			get
			{
				if (owner == null)
				{
					return priority;
				}
				return owner.Priority;
			}
			set
			{
				priority = value;
				if (owner != null)
				{
					owner.Priority = value;
				}
			}
		}

		public MarkerInfo()
		{
		}

		public MarkerInfo(TextMarker owner)
			: this()
		{
			this.owner = owner;
		}

		public virtual void FixupReferences(object data)
		{
			owner = (TextMarker)data;
			Line = Line;
			Pos = Pos;
			Index = Index;
			// Position values are copied from the new owner into the fields, but range and
			// priority flow the other way, from the stored fields into the owner.
			Range = range;
			Priority = priority;
		}

		public virtual void Load()
		{
			if (owner != null)
			{
				line = Line;
				pos = Pos;
				index = Index;
				range = Range;
				priority = Priority;
			}
		}
	}
}
