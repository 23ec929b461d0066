namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents a TextBounds render canvas item.
	/// </summary>
	public class TextBoundsRange : CanvasItem
	{
		internal TextBoundsRange(float startPos = 0, float endPos = 0)
			: base(CanvasType.TextBoundsRange)
		{
			StartPosition = startPos;
			EndPosition = endPos;
		}

		#region Public

		/// <summary>
		/// Returns a copy of the <see cref="TextBoundsRange"/>.
		/// </summary>
		/// <returns>A <see cref="CanvasItem"/> that is a clone of this item.</returns>
		public override CanvasItem Clone()
		{
			return new TextBoundsRange(StartPosition, EndPosition);
		}

		/// <summary>
		/// Returns a string representation of this item.
		/// </summary>
		/// <returns>String representation of this item.</returns>
		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Top: {0}, Bottom: {1}", StartPosition, EndPosition);
		}

		/// <summary>
		/// Gets or sets value of top position.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public float StartPosition { get; set; }

		/// <summary>
		/// Gets or sets value of bottom position.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public float EndPosition { get; set; }

		#endregion Public

		#region Serialization

		/// <summary>
		/// Creates and loads data from document using binary reader.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="fileVersion"></param>
		/// <returns></returns>
		public static TextBoundsRange CreateRead(System.IO.BinaryReader reader, short fileVersion)
		{
			var point = new TextBoundsRange(0, 0);
			point.Read(reader, fileVersion);
			return point;
		}

		/// <summary>
		/// Loads data from document using binary reader.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="fileVersion"></param>
		internal override void Read(System.IO.BinaryReader reader, short fileVersion)
		{
			if (fileVersion < 12)
				return;
			StartPosition = reader.ReadSingle();
			EndPosition = reader.ReadSingle();
		}

		/// <summary>
		/// Saves data to the document using binary writer.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="fileVersion"></param>
		internal override void Write(System.IO.BinaryWriter writer, short fileVersion)
		{
			if (fileVersion < 12)
				return;
			base.Write(writer, fileVersion);
			writer.Write(StartPosition);
			writer.Write(EndPosition);
		}
		#endregion Serialization
	}
}
