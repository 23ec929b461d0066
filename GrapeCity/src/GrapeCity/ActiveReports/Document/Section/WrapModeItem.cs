using System;
using System.ComponentModel;
using System.IO;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents the WrapMode render canvas item.
	/// </summary>
	public sealed class WrapModeItem : CanvasItem
	{
		private readonly WrapMode _mode;
		private readonly bool _kinsoku;
		private const int KinsokuMask = 0x8000;

		/// <summary>
		/// Initializes a new instance of the <see cref="WrapModeItem"/> class.
		/// </summary>
		/// <param name="mode">Mode value.</param>
		/// <param name="enableKinsoku"><see langword="true"/> if kinsoku functionality required.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public WrapModeItem(WrapMode mode, bool enableKinsoku)
			: base(CanvasType.WrapMode)
		{
			if ((int)mode >= KinsokuMask)
			{
				throw new ArgumentException("WrapMode value exceeds boundaries", "mode");
			}
			_mode = mode;
			_kinsoku = enableKinsoku;
		}

		/// <summary>
		/// Gets the WrapMode of the item.
		/// </summary>
		public WrapMode Mode
		{
			get { return _mode; }
		}

		/// <summary>
		/// Indicates if Kinsoku functionality is enabled or not.
		/// </summary>
		public bool Kinsoku
		{
			get { return _kinsoku; }
		}

		/// <summary>
		/// Returns a copy of the <see cref="WrapModeItem"/>.
		/// </summary>
		/// <returns>A <see cref="CanvasItem"/> that is a clone of this item.</returns>
		public override CanvasItem Clone()
		{
			return new WrapModeItem(_mode, _kinsoku);
		}

		#region Serialization

		/// <summary>
		/// Saves data to the document using binary writer.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="fileVersion"></param>
		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			WriteCanvasItemType(writer, CanvasType.WrapMode, 2);

			var mode = (int)_mode | (_kinsoku ? KinsokuMask : 0);
			writer.Write((ushort)mode);
		}
		#endregion

		/// <summary>
		/// Returns a string representation of this object;
		/// </summary>
		/// <returns>String representation of this object.</returns>
		public override string ToString()
		{
			return string.Format("WrapMode: {0}, Kinsoku: {1}", _mode.ToString(), _kinsoku);
		}

		/// <summary>
		/// Creates and loads data from document using binary reader.
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static WrapModeItem ReadContents(BinaryReader reader)
		{
			var mode = reader.ReadUInt16();
			var kinsoku = (mode & KinsokuMask) != 0;
			return new WrapModeItem((WrapMode)(mode & ~KinsokuMask), kinsoku);
		}
	}
}
