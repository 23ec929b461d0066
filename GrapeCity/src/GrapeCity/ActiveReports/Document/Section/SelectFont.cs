using System.IO;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	///	This class selects a font by its index
	/// </summary>
	public class SelectFont : CanvasItem
	{
		/// <summary>
		/// Index into a font table kept elsewhere in the document; it is written unchanged in every
		/// format version.
		/// </summary>
		private short _fontIndex = (short) 0;

		/// <summary>
		///	Create integer FontIdx item from BinaryReader
		/// </summary>
		SelectFont() : base(CanvasType.SelectFont) {}
		internal SelectFont(short fontIndex) : base(CanvasType.SelectFont)
		{
			_fontIndex = fontIndex;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public short FontIndex
		{
			get { return _fontIndex;}
			set { _fontIndex = value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override CanvasItem Clone()
		{
			return new SelectFont(_fontIndex);
		}

		public override string ToString()
		{
			return string.Format("SelectFont FontIndex: {0}", _fontIndex);
		}

		/// <summary>
		/// Factory method to create a new CanvasItem by reading its data from a stream
		/// </summary>
		/// <param name="reader">BinaryReader set to an item of this type. It is positioned just after the type code</param>
		/// <param name="fileVersion">The version of the document containing reader</param>
		/// <returns>A new CanvasItem initialized from the stream</returns>
		 [EditorBrowsable(EditorBrowsableState.Never)]
		public static SelectFont CreateRead(BinaryReader reader, short fileVersion)
		{
			SelectFont ci = new SelectFont();
			ci.Read(reader, fileVersion);
			return ci;
		}
		/// <summary>
		/// Read the data for this item from a BinaryReader. The BinaryReader is positioned after the item type code
		/// </summary>
		internal override void Read(BinaryReader reader, short fileVersion)
		{
			// One Int16 in every file version.
			_fontIndex = reader.ReadInt16();
		}
		/// <summary>
		///	Write to Binary format
		/// </summary>
		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);
			writer.Write(_fontIndex);
		}
	}
}
