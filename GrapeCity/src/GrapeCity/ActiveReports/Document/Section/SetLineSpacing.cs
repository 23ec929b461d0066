namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents the SetLineSpacing render canvas item.
	/// </summary>
	public class SetLineSpacing : CanvasItem
	{
		private float _lineSpacing;
		internal SetLineSpacing(float lineSpacing)
			: base(CanvasType.SetLineSpacing)
		{
			_lineSpacing = lineSpacing;
		}

		#region CanvasItem implementation

		/// <summary>
		///  Returns a copy of the <see cref="SetLineSpacing"/>.
		/// </summary>
		/// <returns> A <see cref="CanvasItem"/> that is a clone of itself.</returns>
		public override CanvasItem Clone()
		{
			return new SetLineSpacing(_lineSpacing);
		}

		/// <summary>
		/// Returns a string representation of the item.
		/// </summary>
		/// <returns>String representation of the item.</returns>
		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "LineSpacing: {0}", _lineSpacing);
		}

		/// <summary>
		/// Gets the value of line spacing.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public float LineSpacing
		{
			get { return _lineSpacing; }
			set { _lineSpacing = value; }
		}
		#endregion CanvasItem implementation

		#region Serialization

		/// <summary>
		/// Creates and loads data from document using binary reader.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="fileVersion"></param>
		/// <returns></returns>
		public static SetLineSpacing CreateRead(System.IO.BinaryReader reader, short fileVersion)
		{
			var point = new SetLineSpacing(0);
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
			_lineSpacing = reader.ReadSingle();
		}

		/// <summary>
		/// Saves data to the document using binary writer.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="fileVersion"></param>
		internal override void Write(System.IO.BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);

			writer.Write(_lineSpacing);
		}
		#endregion Serialization
	}
}
