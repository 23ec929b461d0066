/*
 * Maps a collection through a converter into a new collection. A null or empty source returns an
 * empty one, and every null the converter returns is dropped.
 */
namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
	using GrapeCity.ActiveReports.Rdl.Tools;
	using System;
	using System.Collections.ObjectModel;
	using System.Linq;

	internal static class CollectionConverter
	{
		public static Collection<TTarget> Convert<TSource, TTarget>(this Collection<TSource> source, Func<TSource, TTarget> converter)
		{
			Collection<TTarget> result = new Collection<TTarget>();
			if (source != null)
			{
				if (source.Count > 0)
				{
					result.AddRange(source.Select(converter).Where(x => x != null));
				}
			}

			return result;
		}
	}
}
