using System.ComponentModel;
using System.IO;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents the SectionInfo render canvas item. Marks the start of a group of rendering commands that form a specific section.
	/// </summary>
	public class SectionInfo : CanvasItem
	{
		private string name = string.Empty;
		private SectionType type = SectionType.Detail;

		internal SectionInfo() : base(CanvasType.SectionInfo)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SectionInfo"/> class.
		/// </summary>
		/// <param name="type">Type of section.</param>
		/// <param name="name">Name of section.</param>
		public SectionInfo(SectionType type, string name) : base(CanvasType.SectionInfo)
		{
			this.type = type;
			this.name = name;
		}

		/// <summary>
		/// Gets the type of item.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SectionType SectionType
		{
			get { return type; }
		}

		/// <summary>
		/// Gets the name of item.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Returns a copy of the <see cref="SectionInfo"/>.
		/// </summary>
		/// <returns>A <see cref="CanvasItem"/> that is a clone of this item.</returns>
		public override CanvasItem Clone()
		{
			return new SectionInfo(type, name);
		}

		/// <summary>
		/// Returns a string representation of this item...
		/// </summary>
		/// <returns>String representation of this item.</returns>
		public override string ToString()
		{
			return string.Format("{0} Section Type: {1}", base.ToString(), type.ToString());
		}

		#region Serialization

		/// <summary>
		/// Creates and loads data from document using binary reader.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="fileVersion"></param>
		/// <returns></returns>
		internal static SectionInfo CreateRead(BinaryReader reader, short fileVersion)
		{
			var info = new SectionInfo();
			info.Read(reader, fileVersion);
			return info;
		}

		/// <summary>
		/// Loads data from document using binary reader.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="fileVersion"></param>
		internal override void Read(BinaryReader reader, short fileVersion)
		{
			type = (SectionType)reader.ReadInt16();
		}

		/// <summary>
		/// Saves data to the document using binary writer.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="fileVersion"></param>
		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);
			writer.Write((short)type);
		}

		#endregion Serialization
	}
}
