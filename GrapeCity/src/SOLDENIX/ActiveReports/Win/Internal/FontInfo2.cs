/*
 * Plain font description fields; Clone returns a shallow memberwise copy that shares the immutable
 * face-name string.
 */
using System;
namespace GrapeCity.ActiveReports.Win.Internal
{
	internal sealed class FontInfo2 : ICloneable
	{
		internal int charSet;

		internal int fontfamily;

		internal string m_faceName;

		internal int Id;

		internal int pitch;

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
