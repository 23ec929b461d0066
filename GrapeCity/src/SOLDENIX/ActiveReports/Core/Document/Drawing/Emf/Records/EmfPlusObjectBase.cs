/*
 * Base for EMF+ object payloads such as images. It keeps the object type, the declared data size
 * and the stream offset at which parsing began, and each subclass must implement Render. ToString
 * builds a hex-offset debug line from those three values.
 */
using System;
using System.Globalization;
using GrapeCity.Documents.Metafile.Emf.EmfPlus;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	internal abstract class EmfPlusObjectBase
	{
		#region private fields

		private EmfPlusObjectType objectType;
		private int dataSize;
		/// <summary>
		/// Stream offset captured from reader.BaseStream.Position in the subclass constructor,
		/// before that subclass reads its own fields.
		/// </summary>
		private long position;

		#endregion private fields

		#region ctors

		protected EmfPlusObjectBase(EmfPlusObjectType objectType, int dataSize, long position)
		{
			this.objectType = objectType;
			this.dataSize = dataSize;
			this.position = position;
		}

		#endregion ctors

		#region public properties

		public EmfPlusObjectType ObjectType
		{
			get { return objectType; }
		}

		public int DataSize
		{
			get { return dataSize; }
		}

		public long Position
		{
			get { return position; }
		}
		#endregion public properties

		public abstract void Render(IGraphicsContext renderDevice);

		public override string ToString()
		{
			return BuildDescription();
		}

		#region helpers

		/// <summary>
		/// Returns "Name (DataValue)" string.
		/// </summary>
		/// <returns>Prepared string.</returns>
		protected string BuildDescription()
		{
			// Shows DataSize - 8, so DataSize 40 shows 32.
			return FormatDescription(Convert.ToString(DataSize - 8));
		}

		/// <summary>
		/// Returns "Name (value)" string.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <returns>Prepared string.</returns>
		protected string FormatDescription(string value)
		{
			// Argument 1, Position, comes first in the text as at least four lowercase hex digits.
			// Position 300 gives "0x012c: ", followed by the type name and the value in
			// parentheses.
			return string.Format(CultureInfo.InvariantCulture, "0x{1:x4}: {0} ({2})",
				ObjectType, Position, value);
		}

		#endregion helpers
	}
}
