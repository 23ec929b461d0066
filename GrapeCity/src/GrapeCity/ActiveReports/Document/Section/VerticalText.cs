using GrapeCity.ActiveReports.Core.Document;
using System.ComponentModel;
using System.IO;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	///	This class specifies vertical text
	/// </summary>
	public class VerticalText : CanvasItem
	{
		/// <summary>
		/// Carried as a single boolean byte in every file version.
		/// </summary>
		private bool _verticalText;
		/// <summary>
		///	Create item for reading
		/// </summary>
		private VerticalText() : base(CanvasType.VerticalText) {}
		/// <summary>
		///	Create new vertical string item
		/// </summary>
		internal VerticalText(bool verticalText) : base(CanvasType.VerticalText)
		{
			_verticalText = verticalText;
		}
		/// <summary>
		///	Return a copy of this object
		/// </summary>
		public override CanvasItem Clone()
		{
			return new VerticalText(_verticalText);
		}

		public override string ToString()
		{
			// The text does not say whether vertical text is on or off.
			return string.Format("VerticalText");
		}

		/// <summary>
		/// Factory method to create a new CanvasItem by reading its data from a stream
		/// </summary>
		/// <param name="reader">BinaryReader set to an item of this type. It is positioned just after the type code</param>
		/// <param name="fileVersion">The version of the document containing reader</param>
		/// <returns>A new CanvasItem initialized from the stream</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static VerticalText CreateRead(BinaryReader reader, short fileVersion)
		{
			VerticalText ci = new VerticalText();
			ci.Read(reader, fileVersion);
			return ci;
		}
		/// <summary>
		///	Read from Binary format
		/// </summary>
		internal override void Read(BinaryReader reader, short fileVersion)
		{
			// Reads one byte through ReadBoolean, matching the bool written by Write.
			_verticalText = reader.ReadBoolean();
		}
		/// <summary>
		///	Write to Binary format
		/// </summary>
		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);
			writer.Write(_verticalText);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsVerticalText { get { return _verticalText; } }
	}
}
