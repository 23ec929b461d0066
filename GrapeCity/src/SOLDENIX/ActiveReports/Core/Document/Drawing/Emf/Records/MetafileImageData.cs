/*
 * Parses an EMF+ metafile image payload into its metafile type and embedded bytes. It renders the
 * embedded EMF by running it through EmfRenderer on the same graphics context.
 */
using System;
using System.IO;
using GrapeCity.Documents.Metafile.Emf;
using GrapeCity.Documents.Metafile.Emf.EmfPlus;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class MetafileImageData : ImageDataBase
	{
		#region private fields

		private readonly EmfPlusMetafileDataType metafileDataType;
		private readonly byte[] metafileData;

		#endregion private fields

		public MetafileImageData(BinaryReader reader, EmfPlusImageDataType imageType, int dataSize)
			: base(imageType, dataSize, reader.BaseStream.Position)
		{
			if (imageType != EmfPlusImageDataType.ImageDataTypeMetafile)
				throw new ArgumentOutOfRangeException("imageType");

			metafileDataType = (EmfPlusMetafileDataType)reader.ReadUInt32();
			int metafileDataSize = reader.ReadInt32();

			// Example: with dataSize 120 and a declared size of 100, the check passes, 100 bytes
			// are read and 4 are skipped. A declared size of 200 fails the check, so the reader
			// steps back over the two fields just read, reads 112 bytes and has nothing left to
			// skip.
			int size = 16;
			if (metafileDataSize + size > dataSize
				|| !Enum.IsDefined(typeof(EmfPlusMetafileDataType), metafileDataType))
			{
				metafileDataSize = dataSize - 8;
				reader.BaseStream.Position -= 8;
				size = 8;
			}
			metafileData = reader.ReadBytes(metafileDataSize);

			// Skips any bytes after the metafile data so the reader ends at the end of the
			// declared dataSize.
			int length = dataSize - size - metafileDataSize;
			if (length > 0)
				reader.ReadBytes(length);
		}

		/// <summary>
		/// In Image object: Metafile Type
		/// </summary>
		public EmfPlusMetafileDataType MetafileDataType
		{
			get { return metafileDataType; }
		}

		/// <summary>
		/// Metafile Data
		/// </summary>
		public byte[] MetafileData
		{
			get { return metafileData; }
		}

		/// <summary>
		/// WMF types and undefined types, including an undefined type that triggered the fallback
		/// above, return before anything is drawn.
		/// </summary>
		public override void Render(IGraphicsContext renderDevice)
		{
			// Draw WMF not supported. Typically we don't need to draw WMF inside EMF+.
			if (metafileDataType == EmfPlusMetafileDataType.MetafileDataTypeWmf
				|| metafileDataType == EmfPlusMetafileDataType.MetafileDataTypeWmfPlaceable
				|| !Enum.IsDefined(typeof(EmfPlusMetafileDataType), metafileDataType))
			{
				return;
			}
			BinaryReader metafileReader = new BinaryReader(new MemoryStream(metafileData));

			// The handle table and context are saved before the nested playback and restored after
			// it, in matching order, so the state that the embedded records change can be put
			// back. Keep each save paired with its restore.
			renderDevice.SaveHandleTable();
			renderDevice.SaveContext();
			EmfRenderer.Render(metafileReader, renderDevice, null, true);
			renderDevice.RestoreHandleTable();
			renderDevice.RestoreContext(-1);
		}
	}
}
