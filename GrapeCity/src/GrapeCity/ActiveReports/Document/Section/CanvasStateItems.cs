/*
 * Defines small canvas items that change drawing state rather than draw: a context reset, markers
 * that open and close an evaluation span, character spacing and horizontal scale. Each item is
 * built either by an internal constructor or by CreateRead, which expects the reader to sit just
 * after the type code. Every Write calls base.Write before writing any payload. The reset and
 * evaluation items carry no payload, while the spacing and scale items each carry one four-byte
 * float.
 */
using System.IO;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Document.Support;
using GrapeCity.ActiveReports.Core.Document;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Document.Section
{
    public class ResetContext : CanvasItem
	{
		internal ResetContext() : base(CanvasType.ResetContext) {}

		public override CanvasItem Clone()
		{
			return new ResetContext();
		}

		public override string ToString()
		{
			return string.Format("ResetContext");
		}

		/// <summary>
		/// Factory method to create a new CanvasItem by reading its data from a stream
		/// </summary>
		/// <param name="reader">BinaryReader set to an item of this type. It is positioned just after the type code</param>
		/// <param name="fileVersion">The version of the document containing reader</param>
		/// <returns>A new CanvasItem initialized from the stream</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static ResetContext CreateRead(BinaryReader reader, short fileVersion)
		{
            ResetContext ci = new ResetContext();
			ci.Read(reader, fileVersion);
			return ci;
		}

		/// <summary>
		/// Nothing follows the type code for this item, so reading consumes no bytes.
		/// </summary>
		internal override void Read(BinaryReader reader, short fileVersion)
		{
		}

		internal override void Write(BinaryWriter writer, short fileVersion)
		{
			base.Write(writer, fileVersion);
		}
	}

    public class EvaluationStart : CanvasItem
    {
        internal EvaluationStart() : base(CanvasType.EvaluationStart)
        {
        }

        public override CanvasItem Clone()
        {
            return new EvaluationStart();
        }

        /// <summary>
        /// An empty string is returned, so this marker prints as nothing.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Read is not called; the marker has no payload, so the stream stays where the caller left
        /// it.
        /// </summary>
        internal static EvaluationStart CreateRead(BinaryReader reader, short fileVersion)
        {
            EvaluationStart ci = new EvaluationStart();
            return ci;
        }

        internal override void Write(BinaryWriter writer, short fileVersion)
        {
            base.Write(writer, fileVersion);
        }
    }

    public class EvaluationEnd : CanvasItem
    {
        internal EvaluationEnd() : base(CanvasType.EvaluationEnd)
        {
        }

        public override CanvasItem Clone()
        {
            return new EvaluationEnd();
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Mirrors EvaluationStart.CreateRead, so no bytes are consumed.
        /// </summary>
        internal static EvaluationEnd CreateRead(BinaryReader reader, short fileVersion)
        {
            EvaluationEnd ci = new EvaluationEnd();
            return ci;
        }

        internal override void Write(BinaryWriter writer, short fileVersion)
        {
            base.Write(writer, fileVersion);
        }
    }

    public class SetCharacterSpacing : CanvasItem
    {
        /// <summary>
        /// The spacing is kept exactly as given; the float is written and read verbatim, so any
        /// value, including a negative one, round-trips.
        /// </summary>
        private float _characterSpacing;

        internal SetCharacterSpacing(float characterSpacing) : base(CanvasType.SetCharacterSpacing)
        {
            _characterSpacing = characterSpacing;
        }

        public override CanvasItem Clone()
        {
            return new SetCharacterSpacing(_characterSpacing);
        }

        public override string ToString()
        {
            // InvariantCulture keeps the decimal separator a period whatever the current culture
            // is.
            return string.Format(CultureInfo.InvariantCulture, "CharacterSpacing: {0}", _characterSpacing);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public float CharacterSpacing
        {
            get { return _characterSpacing; }
            set { _characterSpacing = value; }
        }

        public static SetCharacterSpacing CreateRead(BinaryReader reader, short fileVersion)
        {
            // The zero is a placeholder that Read overwrites.
            SetCharacterSpacing ci = new SetCharacterSpacing(0);
            ci.Read(reader, fileVersion);
            return ci;
        }

        internal override void Read(BinaryReader reader, short fileVersion)
        {
            _characterSpacing = reader.ReadSingle();
        }

        internal override void Write(BinaryWriter writer, short fileVersion)
        {
            base.Write(writer, fileVersion);
            // Four bytes follow the type code, matching the single ReadSingle in Read.
            writer.Write(_characterSpacing);
        }
    }

    public class SetScaleX : CanvasItem
    {
        /// <summary>
        /// Defaults to 1, the identity scale factor.
        /// </summary>
        private float _scaleX = 1;

        internal SetScaleX(float scaleX) : base(CanvasType.SetScaleX)
        {
            _scaleX = scaleX;
        }

        public override CanvasItem Clone()
        {
            return new SetScaleX(_scaleX);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "ScaleX: {0}", _scaleX);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public float ScaleX
        {
            get { return _scaleX; }
            set { _scaleX = value; }
        }

        public static SetScaleX CreateRead(BinaryReader reader, short fileVersion)
        {
            // The 1 is replaced at once by the value Read takes from the stream.
            SetScaleX ci = new SetScaleX(1);
            ci.Read(reader, fileVersion);
            return ci;
        }

        internal override void Read(BinaryReader reader, short fileVersion)
        {
            // There is no version check; every file version stores the scale as one float, the
            // same way Write emits it.
            _scaleX = reader.ReadSingle();
        }

        internal override void Write(BinaryWriter writer, short fileVersion)
        {
            base.Write(writer, fileVersion);
            writer.Write(_scaleX);
        }
    }
}
