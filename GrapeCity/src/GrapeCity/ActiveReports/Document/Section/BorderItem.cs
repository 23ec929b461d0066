using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Document.Section
{
    /// <summary>
    /// This CanvasItem specifies a Border
    /// </summary>
    public class BorderItem : CanvasItem
    {
        /// <summary>
        /// Created on demand by ToString, Read and Write, so an item built without a border still
        /// serialises.
        /// </summary>
        GrapeCity.ActiveReports.Border _border = null;
        /// <summary>
        /// The four side widths exist only in files after version 4 and stay zero for older files.
        /// </summary>
        float _bWidthT;
        float _bWidthL;
        float _bWidthB;
        float _bWidthR;
        private RectangleF _bounds = RectangleF.Empty;

        /// <summary>
        /// Read Constructor
        /// </summary>
        private BorderItem() : base(CanvasType.Border) {}

        /// <summary>
        /// Write Constructor
        /// </summary>
        /// <param name="border">Border</param>
        /// <param name="left">Bounding rectangle X position in inches</param>
        /// <param name="top">Bounding rectangle Y position in inches</param>
        /// <param name="width">Bounding rectangle width in inches</param>
        /// <param name="height">Bounding rectangle height in inches</param>
        internal BorderItem(Border border, float left, float top, float width, float height) : base(CanvasType.Border)
        {
            _border = border;
            _bounds.X = left;
            _bounds.Y = top;
            _bounds.Width = width;
            _bounds.Height = height;
        }

		/// <summary>
		/// Write Constructor
		/// </summary>
		/// <param name="border">Border</param>
		/// <param name="left">Bounding rectangle X position in inches</param>
		/// <param name="top">Bounding rectangle Y position in inches</param>
		/// <param name="width">Bounding rectangle width in inches</param>
		/// <param name="height">Bounding rectangle height in inches</param>
		/// <param name="bWidthT">Top border width</param>
		/// <param name="bWidthL">Left border width</param>
		/// <param name="bWidthB">Bottom border width</param>
		/// <param name="bWidthR">Right border width</param>
		internal BorderItem(Border border, float left, float top, float width, float height, float bWidthT, float bWidthL, float bWidthB, float bWidthR)
			: this (border, left, top, width, height)
        {
			_bWidthT = bWidthT;
			_bWidthL = bWidthL;
			_bWidthB = bWidthB;
			_bWidthR = bWidthR;
        }

		/// <summary>
		/// The side widths are passed on, so a clone keeps them.
		/// </summary>
		public override CanvasItem Clone()
        {
            return new BorderItem(_border, _bounds.Left, _bounds.Top, _bounds.Width, _bounds.Height, _bWidthT, _bWidthL, _bWidthB, _bWidthR);
        }

		public override string ToString()
        {
            if (_border == null)
                _border = new Border();

            string b = _border.ToString().Replace("\n", "").Replace("\r", "");

            return String.Format(CultureInfo.InvariantCulture, "BorderItem {0} Top: {1:0.0000} Left: {2:0.0000} Width: {3:0.0000} Height: {4:0.0000}",
                b, _bounds.Top, _bounds.Left, _bounds.Width, _bounds.Height);
        }

        /// <summary>
        /// Factory method to create a new CanvasItem by reading its data from a stream
        /// </summary>
        /// <param name="reader">BinaryReader set to an item of this type. It is positioned just after the type code</param>
        /// <param name="fileVersion">The version of the document containing reader</param>
        /// <returns>A new CanvasItem initialized from the stream</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static BorderItem CreateRead(BinaryReader reader, short fileVersion)
        {
            BorderItem ci = new BorderItem();
            ci.Read(reader, fileVersion);
            return ci;
        }

        internal override void Read(BinaryReader reader, short fileVersion)
        {
            // Created first so it can read its own fields, which come before the bounds.
            if (_border == null)
                _border = new Border();

            _border.Read(reader, fileVersion);

            // The old format stores left, top, right and bottom in twips; width and height are the
            // differences. Example: left 1440 and right 4320 twips give 1 inch and 3 inches, so
            // width is 2 inches.
            if (fileVersion < 3)
            {
                // Every value here goes through the X conversion, vertical ones included.
                _bounds.X = Globals.TwipsToInchesX(reader.ReadInt32());
                _bounds.Y = Globals.TwipsToInchesX(reader.ReadInt32());
                _bounds.Width = Globals.TwipsToInchesX(reader.ReadInt32()) - _bounds.X;
                _bounds.Height = Globals.TwipsToInchesX(reader.ReadInt32()) - _bounds.Y;
            }
            else
            {
                _bounds.X = reader.ReadSingle();
                _bounds.Y = reader.ReadSingle();
                _bounds.Width = reader.ReadSingle();
                _bounds.Height = reader.ReadSingle();
                // Side widths are present only in files after version 4; Write checks the same
                // condition.
                if (fileVersion > 4)
                {
                    _bWidthT = reader.ReadSingle();
                    _bWidthL = reader.ReadSingle();
                    _bWidthB = reader.ReadSingle();
                    _bWidthR = reader.ReadSingle();
                }
            }
        }

        internal override void Write(BinaryWriter writer, short fileVersion)
        {
            base.Write(writer, fileVersion);

            if (_border == null)
                _border = new Border();

            _border.Write(writer, fileVersion);

            // Right and Bottom are written so Read can recover the size by subtraction.
            if (fileVersion < 3)
            {
                writer.Write(Globals.InchesToTwipsX(_bounds.X));
                writer.Write(Globals.InchesToTwipsY(_bounds.Y));
                writer.Write(Globals.InchesToTwipsX(_bounds.Right));
                writer.Write(Globals.InchesToTwipsY(_bounds.Bottom));
            }
            else
            {
                writer.Write(_bounds.X);
                writer.Write(_bounds.Y);
                writer.Write(_bounds.Width);
                writer.Write(_bounds.Height);
                if (fileVersion > 4)
                {
                    writer.Write(_bWidthT);
                    writer.Write(_bWidthL);
                    writer.Write(_bWidthB);
                    writer.Write(_bWidthR);
                }
            }
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Border InternalBorder { get { return _border; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public RectangleF Bounds { get { return _bounds; } set { _bounds = value; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public float TopBorderWidth { get { return _bWidthT; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public float LeftBorderWidth { get { return _bWidthL; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public float BottomBorderWidth { get { return _bWidthB; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public float RightBorderWidth { get { return _bWidthR; } }
    }
}

namespace GrapeCity.ActiveReports.Core.Document.Support
{
	/// <summary>
	/// This is a placeholder for Extensions type CanvasItems (we have no knowledge of what the Extension is).
	/// </summary>
	internal class ExtensionItem : GrapeCity.ActiveReports.Document.Section.CanvasItem
	{
		private ushort _extensionCode = 0;

		internal ExtensionItem() : base(GrapeCity.ActiveReports.Document.Section.CanvasType.Extension) {}

		public override GrapeCity.ActiveReports.Document.Section.CanvasItem Clone()
		{
			// The clone starts again with code 0 and does not copy the stored code.
			return new ExtensionItem();
		}

		public override string ToString()
		{
			return string.Format("Extension");
		}

		/// <summary>
		/// Factory method to create a new CanvasItem by reading its data from a stream
		/// </summary>
		/// <param name="reader">BinaryReader set to an item of this type. It is positioned just after the type code</param>
		/// <param name="fileVersion">The version of the document containing reader</param>
		/// <returns>A new CanvasItem initialized from the stream</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static ExtensionItem CreateRead(BinaryReader reader, short fileVersion)
		{
			ExtensionItem ci = new ExtensionItem();
			ci.Read(reader, fileVersion);
			return ci;
		}

		internal override void Read(BinaryReader reader, short fileVersion)
		{
			this._extensionCode = reader.ReadUInt16();
		}

		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);

			writer.Write(this._extensionCode);
		}
	}
}
