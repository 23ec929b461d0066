/*
 * Holds a link's position, name, description and URL for serialization, either in its own fields
 * or by reading through to an attached SourcePosition owner. Position values come from any owner.
 * Name, description and URL come from the owner only when it is a LinkTarget. FixupReferences
 * attaches an owner and pushes the stored text values into it, while Load copies the owner's
 * current values back into the fields.
 */
using VelneNo.Common;
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class LinkInfo : ISerializationInfo
	{
		private SourcePosition owner;

		private int line;

		private int pos;

		private int index;

		private string name = string.Empty;

		private string description = string.Empty;

		private string url = string.Empty;

		public string Name
		{
			get
			{
				if (!((object)owner is LinkTarget))
				{
					return name;
				}
				return ((LinkTarget)(object)owner).Name;
			}
			set
			{
				name = value;
				if ((object)owner is LinkTarget)
				{
					((LinkTarget)(object)owner).Name = value;
				}
			}
		}

		public string Description
		{
			get
			{
				if (!((object)owner is LinkTarget))
				{
					return description;
				}
				return ((LinkTarget)(object)owner).Description;
			}
			set
			{
				description = value;
				if ((object)owner is LinkTarget)
				{
					((LinkTarget)(object)owner).Description = value;
				}
			}
		}

		public string Url
		{
			get
			{
				if (!((object)owner is LinkTarget))
				{
					return url;
				}
				return ((LinkTarget)(object)owner).Url;
			}
			set
			{
				url = value;
				if ((object)owner is LinkTarget)
				{
					((LinkTarget)(object)owner).Url = value;
				}
			}
		}

		public int Line
		{
			get
			{
				// The Line, Pos and Index setters only update the field, so while an owner is
				// attached the getter keeps reporting the owner's value.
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

		public LinkInfo()
		{
		}

		public LinkInfo(SourcePosition owner)
			: this()
		{
			this.owner = owner;
		}

		public virtual void FixupReferences(object data)
		{
			// The owner must be set first. The self-assignments then copy the owner's position
			// into the fields, while Name, Description and Url write the stored fields into a
			// LinkTarget owner.
			owner = (SourcePosition)data;
			Line = Line;
			Pos = Pos;
			Index = Index;
			Name = name;
			Description = description;
			Url = url;
		}

		public virtual void Load()
		{
			if (owner != null)
			{
				line = Line;
				pos = Pos;
				index = Index;
				name = Name;
				description = Description;
				url = Url;
			}
		}
	}
}
