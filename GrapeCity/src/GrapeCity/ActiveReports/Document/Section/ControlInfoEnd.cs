using System.IO;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents the ControlInfoEnd render canvas item. Marks the end of a group created by <see cref="ControlInfo"/>.
	/// </summary>
	public class ControlInfoEnd : CanvasItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ControlInfoEnd"/> class.
		/// </summary>
		public ControlInfoEnd() : base(CanvasType.ControlInfoEnd)
		{
		}

		/// <summary>
		/// Returns a copy of the <see cref="ControlInfoEnd"/>.
		/// </summary>
		/// <returns>A <see cref="CanvasItem"/> that is a clone of this item.</returns>
		public override CanvasItem Clone()
		{
			return new ControlInfoEnd();
		}

		/// <summary>
		/// Returns a string representation of this object;
		/// </summary>
		/// <returns>String representation of this item.</returns>
		public override string ToString()
		{
			return string.Format("{0}", base.ToString());
		}

		#region Serialization

		/// <summary>
		/// Creates and loads data from document using binary reader.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="fileVersion"></param>
		/// <returns></returns>
		internal static ControlInfoEnd CreateRead(BinaryReader reader, short fileVersion)
		{
			var item = new ControlInfoEnd();
			return item;
		}

		/// <summary>
		/// Saves data to the document using binary writer.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="fileVersion"></param>
		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);
		}

		#endregion Serialization
	}
}
