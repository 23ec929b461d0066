using System;
using System.IO;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.ActiveReports.PageReportModel;
using System.Dynamic;

namespace GrapeCity.ActiveReports.Rdl.Tools
{
	public static class ReportItemExtensions
	{
		public static string GetReportItemTypeName(this ReportItem item)
		{
			var customReportItem = item as CustomReportItem;
			if (customReportItem == null)
				return item.GetType().Name;
			return customReportItem.Type;
		}

		/// <summary>
		/// Lines and containers never count as overlapping. An item with negative width or height
		/// is normalized, so left stays below right and top below bottom. For example, Left 100 and
		/// Width -40 gives the span 60 to 100. Edges that only touch do not overlap, because the
		/// comparisons are strict.
		/// </summary>
		internal static bool AreItemsOverlapped(this ReportItem firstItem, ReportItem secondItem)
		{
			if (firstItem is Line || firstItem is Container || secondItem is Line || secondItem is Container)
				return false;
			float firstItemTop, firstItemLeft, firstItemBottom, firstItemRight, secondItemTop, secondItemLeft, secondItemBottom, secondItemRight;
			var firstItemWidth = firstItem.Width.ToTwips();
			var firstItemHeight = firstItem.Height.ToTwips();
			firstItemLeft = firstItemWidth > 0 ? firstItem.Left.ToTwips() : firstItem.Left.ToTwips() + firstItemWidth;
			firstItemTop = firstItemHeight > 0 ? firstItem.Top.ToTwips() : firstItem.Top.ToTwips() + firstItemHeight;
			firstItemRight = firstItemWidth > 0 ? firstItem.Left.ToTwips() + firstItemWidth : firstItem.Left.ToTwips();
			firstItemBottom = firstItemHeight > 0 ? firstItem.Top.ToTwips() + firstItemHeight : firstItem.Top.ToTwips();
			var secondItemWidth = secondItem.Width.ToTwips();
			var secondItemHeight = secondItem.Height.ToTwips();
			secondItemLeft = secondItemWidth > 0 ? secondItem.Left.ToTwips() : secondItem.Left.ToTwips() + secondItemWidth;
			secondItemTop = secondItemHeight > 0 ? secondItem.Top.ToTwips() : secondItem.Top.ToTwips() + secondItemHeight;
			secondItemRight = secondItemWidth > 0 ? secondItem.Left.ToTwips() + secondItemWidth : secondItem.Left.ToTwips();
			secondItemBottom = secondItemHeight > 0 ? secondItem.Top.ToTwips() + secondItemHeight : secondItem.Top.ToTwips();
			return firstItemRight > secondItemLeft && firstItemLeft < secondItemRight &&
				firstItemBottom > secondItemTop && firstItemTop < secondItemBottom;
		}

		/// <summary>
		/// Returns a copy of given report item.
		/// </summary>
		/// <remarks>
		/// Written after poor performance of <see cref="Copy"/> became the source of performance issue
		/// causing slow ribbon behavior in designer. It was implemented
		/// as an extension of a report item because item instance can be saved via surrogate serializer.
		/// It was rewritten without index usage to XmlReader, but it can still be treated with suspicion.
		/// You should examine the performance of those methods carefully if you need to modify this one.
		/// </remarks>
		public static TItem Clone<TItem>(this TItem item) where TItem : IReportComponent
		{
			// Items that implement ICloneable skip the serialization round trip.
			if (item is ICloneable cloneable)
			{
				return (TItem)cloneable.Clone();
			}

			RdlSerializationContext manager = new RdlSerializationContext();
			ObjectSerializer surrogate = manager.Surrogates.GetSurrogate(item.GetType());
			if (surrogate == null)
			{
				// Thrown when no surrogate is registered for the item's runtime type.
				throw new Exception("Surrogate not found for the: " + typeof(TItem).Name);
			}

			var ms = new MemoryStream();
			// Disposing the writer flushes it, so the bytes copied by ToArray are complete.
			using (XmlWriter xr = System.Xml.XmlWriter.Create(ms))
			{
				surrogate.Write(item, xr);
			}
			return surrogate.ReadObject<TItem>(new MemoryStream(ms.ToArray()));
		}

		private static T ReadObject<T>(this ObjectSerializer surrogate, Stream masterFile)
		{
			var manager = surrogate.Manager2;
			var schemas = manager.GetSchemas();
			var reader = new RdlXmlReader(new XmlTextReader(masterFile), manager, schemas);
			// Two reads are needed here. The first reaches the XML declaration, which
			// XmlWriter.Create writes by default, and the second reaches the item's element.
			reader.Read();
			reader.Read();
			return (T)surrogate.Read(reader);
		}
	}
}
