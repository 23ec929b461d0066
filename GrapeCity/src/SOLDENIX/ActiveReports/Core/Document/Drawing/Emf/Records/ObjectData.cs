/*
 * Holds the raw bytes of any EMF+ object that is not an image, so the stream moves past it. It
 * draws nothing.
 */
using System.IO;
using GrapeCity.Documents.Metafile.Emf.EmfPlus;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// Other Objects.
	/// </summary>
	internal sealed class ObjectData : EmfPlusObjectBase
	{
		#region private fields

		private readonly byte[] data;

		#endregion private fields

		/// <summary>
		/// Unlike the image data classes, this reads the full dataSize, because no header fields
		/// are read before it beyond ObjectRecord's own. A dataSize of 0 or less leaves Data null.
		/// </summary>
		public ObjectData(BinaryReader reader, EmfPlusObjectType objectType, int dataSize)
			: base(objectType, dataSize, reader.BaseStream.Position)
		{
			// Other Objects. Not supported now.
			if (dataSize > 0)
				data = reader.ReadBytes(dataSize);
		}

		/// <summary>
		/// Data
		/// </summary>
		public byte[] Data
		{
			get { return data; }
		}

		public override void Render(IGraphicsContext renderDevice)
		{
		}
	}
}
