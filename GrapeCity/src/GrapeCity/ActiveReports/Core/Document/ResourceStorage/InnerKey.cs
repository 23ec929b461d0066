/*
 * Wraps an int id as a value-type key compared by id alone, reserving -1 as the Empty marker,
 * which ToString renders as the word Empty.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Document.ResourceStorage
{
	internal struct InnerKey: IEquatable<InnerKey>
	{
		public static readonly InnerKey Empty = new InnerKey(-1);

		public readonly int Id;

		public InnerKey(int id)
		{
			Id = id;
		}

		public bool IsEmpty => Id == -1;

		public bool Equals(InnerKey other)
		{
			return Id == other.Id;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is InnerKey))
				return false;
			var key = (InnerKey)obj;
			return Id == key.Id;
		}

		public override string ToString()
		{
			return IsEmpty ? "Empty" : Id.ToString();
		}
	}
}
