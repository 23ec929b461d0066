/*
 * Extends the binary canvas serializer with group start and end items. Each is written as its
 * one-byte type code, the start item followed by its group id string, and ReadSvgMeta reads them
 * back in that order. All other items use the base format.
 */
using System.Collections.Generic;
using System.IO;
using GrapeCity.ActiveReports.Drawing.Serialization;
using static GrapeCity.ActiveReports.Drawing.Serialization.MetaCanvas;

namespace GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation
{
	internal class SvgMetaSerializer : FilteredBinaryCanvasSerializer
	{
		private enum SvgCanvasItems
		{
			SvgGroupStart = 26,
			SvgGroupEnd = 27
		}
		public SvgMetaSerializer(Stream stream) : base(stream)
		{
		}

		public override void WriteItem(CanvasItem item)
		{
			switch (item)
			{
				case SvgGroupStartItem filteredItem:
					this.Writer.Write((byte)SvgCanvasItems.SvgGroupStart);
					Writer.Write(filteredItem.GroupId);
					break;
				case SvgGroupEndItem _:
					this.Writer.Write((byte)SvgCanvasItems.SvgGroupEnd);
					break;
				default:
					base.WriteItem(item);
					break;
			}
		}

		public static IEnumerable<CanvasItem> ReadSvgMeta(BinaryReader reader)
		{
			return ReadItems(reader, (readContext, type) =>
			{
				// Any type code other than the two group codes yields null from this callback.
				var itemType = (SvgCanvasItems) type;
				switch (itemType)
				{
					case SvgCanvasItems.SvgGroupStart:
						return new SvgGroupStartItem(reader.ReadString());
					case SvgCanvasItems.SvgGroupEnd:
						return new SvgGroupEndItem();
				}

				return null;
			});
		}
	}
}
