using System.IO;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents the InputFieldTabIndex render cannvas item.
	/// </summary>
	public sealed class InputFieldTabIndexItem : CanvasItem
	{
		private InputFieldTabIndexItem()
			: base(CanvasType.InputFieldTabIndex)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="InputFieldTabIndexItem"/> class.
		/// </summary>
		/// <param name="tabIndex">Tab index of this field.</param>
		public InputFieldTabIndexItem(int tabIndex)
			: base(CanvasType.InputFieldTabIndex)
		{
			TabIndex = tabIndex;
		}

		/// <summary>
		/// Returns a copy of the <see cref="InputFieldTabIndexItem"/>.
		/// </summary>
		/// <returns>A <see cref="CanvasItem"/> that is a clone of this item.</returns>
		public override CanvasItem Clone()
		{
			return new InputFieldTabIndexItem(TabIndex);
		}

		internal override void Read(BinaryReader reader, short fileVersion)
		{
			TabIndex = reader.ReadInt32();
		}

		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);
			writer.Write(TabIndex);
		}

		internal static CanvasItem CreateRead(BinaryReader reader, short fileVersion)
		{
			var item = new InputFieldTabIndexItem();
			item.Read(reader, fileVersion);
			return item;
		}

		/// <summary>
		/// Gets the tab index.
		/// </summary>
		public int TabIndex { get; private set; }
	}
}
