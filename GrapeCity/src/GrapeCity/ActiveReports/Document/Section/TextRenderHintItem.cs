namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents the SetTextRenderHint render cannvas item.
	/// </summary>
	public sealed class TextRenderHintItem : CanvasItem
	{
		private readonly TextRenderHint _hint;

		internal TextRenderHintItem()
			: this(TextRenderHint.None)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TextRenderHintItem"/> class.
		/// </summary>
		/// <param name="hint">TextRender hint value.</param>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public TextRenderHintItem(TextRenderHint hint)
			: base(CanvasType.TextRenderHint)
		{
			if ((int)hint > 0x0000ffff)
			{
				throw new System.ArgumentException("Hint value exceeds boundaries", "hint");
			}
			_hint = hint;
		}

		/// <summary>
		/// Gets the TextRender hint of the item.
		/// </summary>
		public TextRenderHint Hint
		{
			get { return _hint; }
		}

		/// <summary>
		/// Returns a copy of the <see cref="TextRenderHintItem"/>.
		/// </summary>
		/// <returns>A <see cref="CanvasItem"/> that is a clone of this item.</returns>
		public override CanvasItem Clone()
		{
			return new TextRenderHintItem(_hint);
		}

		#region Serialization

		/// <summary>
		/// Saves data to the document using binary writer.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="fileVersion"></param>
		internal override void Write(System.IO.BinaryWriter writer, short fileVersion)
		{
			WriteCanvasItemType(writer, CanvasType.TextRenderHint, 2);
			writer.Write((ushort)_hint);
		}
		#endregion

		/// <summary>
		/// Returns a string representation of this item;
		/// </summary>
		/// <returns>String representation of this object.</returns>
		public override string ToString()
		{
			return "TextRenderHint: " + string.Join(" | ",
				System.Linq.Enumerable.ToArray(
				   System.Linq.Enumerable.Select(
					  System.Linq.Enumerable.Where(
						 System.Linq.Enumerable.Cast<TextRenderHint>(System.Enum.GetValues(typeof(TextRenderHint))),
						 hint => (_hint & hint) != 0),
					  hint => hint.ToString()
					  )));
		}

		/// <summary>
		/// Creates and loads data from document using binary reader.
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static TextRenderHintItem ReadContents(System.IO.BinaryReader reader)
		{
			return new TextRenderHintItem((TextRenderHint)reader.ReadInt16());
		}
	}
}
