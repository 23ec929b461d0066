namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents the SetPadding render cannvas item.
	/// </summary>
	public class SetPadding : CanvasItem
	{
		private PaddingEx _padding = PaddingEx.Empty;
		internal SetPadding(PaddingEx padding)
			: base(CanvasType.SetPadding)
		{
			_padding = padding;
		}

		#region CanvasItem implementation
		/// <summary>
		///  Returns a copy of the <see cref="SetPadding"/>.
		/// </summary>
		/// <returns> A <see cref="CanvasItem"/> that is a clone of itself.</returns>
		public override CanvasItem Clone()
		{
			return new SetPadding(_padding);
		}

		/// <summary>
		/// Returns a string representation of this item.
		/// </summary>
		/// <returns>String representation of this item.</returns>
		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "SetPadding: {0}", _padding);
		}

		/// <summary>
		/// Gets the value of padding.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public PaddingEx Padding
		{
			get { return _padding; }
			set { _padding = value; }
		}
		#endregion CanvasItem implementation

		#region Serialization

		/// <summary>
		/// Creates and loads data from document using binary reader.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="fileVersion"></param>
		/// <returns></returns>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static SetPadding CreateRead(System.IO.BinaryReader reader, short fileVersion)
		{
			var point = new SetPadding(PaddingEx.Empty);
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
			var left = reader.ReadInt32();
			var top = reader.ReadInt32();
			var right = reader.ReadInt32();
			var bottom = reader.ReadInt32();
			_padding = new PaddingEx(left, top, right, bottom);
		}

		/// <summary>
		/// Saves data to the document using binary writer.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="fileVersion"></param>
		internal override void Write(System.IO.BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);

			writer.Write(_padding.Left);
			writer.Write(_padding.Top);
			writer.Write(_padding.Right);
			writer.Write(_padding.Bottom);
		}
		#endregion Serialization
	}
}
