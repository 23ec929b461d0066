using System;
using System.IO;
using System.Drawing;
using GrapeCity.Documents.Metafile.Emf;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal sealed class EmfHeaderRecord : EmfRecord
	{
		const uint EnhMetaSignature = 0x20454D46;
		const uint EnhMetaSignatureMac = 0x464D4520; // MacOS EMF Signature

		public const uint Key = 0x00000001;
		//Use DrawBox instead of System.Drawing.Rectangle below because 
		//it is no need to concern width/height semanteme. The definition contains
		//left/top/right/bottom, that is what we want. 
		readonly DrawBox m_boundsBox;
		readonly DrawBox m_frameBox;
		readonly int m_recordSignature;
		readonly int m_version;
		readonly int m_lengthOfFile;
		readonly int m_countOfHandles;
		readonly short m_reserved1;
		readonly short m_reserved2;
		readonly int m_descriptionStringOffset;
		readonly int m_descriptionSStringLength;
		readonly int m_flags;
		readonly Size m_sizeDevice; // Size of the reference device in pixels
		readonly Size m_sizeMillimeters; // Size of the reference device in millimeters
		readonly int m_unknowOne;
		readonly int m_unknowTwo;
		readonly bool m_unknowThree;
		readonly Size m_sizeMicrometers; // Size of the reference device in micrometers
		readonly byte[] m_padding;

		const double MMPERINCH = 25.4;

		public EmfHeaderRecord(BinaryReader reader, EmfRecordType recordType, int recordSize)
			: base(recordType, recordSize, reader.BaseStream.Position)
		{
			if (recordType != EmfRecordType.EmfHeader)
			{
				throw new ArgumentException("recordType");
			}

			long initialPosition = reader.BaseStream.Position;

			this.m_boundsBox = DrawBox.Read(reader);
			this.m_frameBox = DrawBox.Read(reader);
			this.m_recordSignature = reader.ReadInt32(); // Must be ENHMETA_SIGNATURE
			this.m_version = reader.ReadInt32();
			this.m_lengthOfFile = reader.ReadInt32();
			this.m_countOfHandles = reader.ReadInt32();
			this.m_reserved1 = reader.ReadInt16();
			this.m_reserved2 = reader.ReadInt16();
			this.m_descriptionStringOffset = reader.ReadInt32();
			this.m_descriptionSStringLength = reader.ReadInt32();
			this.m_flags = reader.ReadInt32();
			this.m_sizeDevice = EmfReader.ReadSize(reader);
			this.m_sizeMillimeters = EmfReader.ReadSize(reader);

			//Make sure not to read past the end of record because some files do not have those fields
			if (RecordSize >= 92)
			{
				this.m_unknowOne = reader.ReadInt32();
				this.m_unknowTwo = reader.ReadInt32();

				if (this.RecordSize >= 100)
				{
					this.m_unknowThree = reader.ReadInt32() != 0;

					if (this.RecordSize >= 104)
					{
						this.m_sizeMicrometers = EmfReader.ReadSize(reader);
					}
				}
			}

			long currentPosition = reader.BaseStream.Position;
			int recordCount = (int)(this.RecordSize - (currentPosition - initialPosition));

			// Write out any left-over padding in the header:

			// header has at least enough bytes to contain SizeDescription and OffDescription:
			recordCount -= 8;
			if (recordCount > 0)
			{
				this.m_padding = reader.ReadBytes(recordCount);
			}
		}

		/// <summary>
		/// Device frame in logical units (.01 mm units)
		/// </summary>
		public DrawBox Frame
		{
			get { return this.m_frameBox; }
		}

		/// <summary>
		/// The size of the reference device in pixels
		/// </summary>
		public Size SizeDevice
		{
			get { return this.m_sizeDevice; }
		}

		/// <summary>
		/// CalcDeviceDpiX = (SizeDevice.Width / SizeMillimeters.Width * MMPERINCH)
		/// </summary>
		public double CalcDeviceDpiX()
		{
			return (((double)(this.m_sizeDevice.Width) /
					 (double)this.m_sizeMillimeters.Width) * MMPERINCH);
		}

		public double CalcDeviceDpiY()
		{
			return (((double)(this.m_sizeDevice.Height) /
					 (double)this.m_sizeMillimeters.Height) * MMPERINCH);
		}

		/// <summary>
		/// CalcDeviceDpm = (SizeDevice.Width / SizeMillimeters.Width)
		/// </summary>
		public double CalcDeviceDpmX()
		{
			return (((double)(this.m_sizeDevice.Width)) /
					 ((double)this.m_sizeMillimeters.Width));
		}

		public double CalcDeviceDpmY()
		{
			return (((double)(this.m_sizeDevice.Height)) /
					 ((double)this.m_sizeMillimeters.Height));
		}

		public override void Render(IGraphicsContext renderDevice)
		{
			renderDevice.HandleTable.Clear();
			// index[0] is handle to metafile, index[1] is first object, index[2] second object, etc
			for (int i = 0; i < this.m_reserved1; i++)
				renderDevice.HandleTable.Add(null);
		}

		public override String ToString()
		{
			return String.Format(System.Globalization.CultureInfo.InvariantCulture,
				"bounds.size({0},{1}) dpix={2}",
				this.m_boundsBox.Right - this.m_boundsBox.Left,
				this.m_boundsBox.Bottom - this.m_boundsBox.Top,
				CalcDeviceDpiX());
		}
	}
}
