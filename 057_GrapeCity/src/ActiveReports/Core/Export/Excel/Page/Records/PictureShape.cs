/*
 * Adds its image bytes to a shared ImageTable on construction and keeps the returned index. Clone
 * shares the table and the index without adding the image again, so the picture's RefCount is not
 * raised.
 */
using Cells = GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class PictureShape : DrawingShape
	{
		private readonly ImageTable table;
		private readonly int imageIndex;

		public PictureShape(byte[] imageData, ImageTable table, bool autoSize = true)
		{
			PictureData image = new PictureData(imageData, autoSize);
			imageIndex = table.Add(image);
			ShapeType = Cells.ShapeType.Image;
			this.table = table;
		}

		private PictureShape(PictureShape that)
		{
			ShapeId = that.ShapeId;
			ShapeType = that.ShapeType;
			table = that.table;
			imageIndex = that.imageIndex;
		}

		public int ImageIndex => imageIndex;

	    public override object Clone()
		{
			return new PictureShape(this);
		}
	}
}
