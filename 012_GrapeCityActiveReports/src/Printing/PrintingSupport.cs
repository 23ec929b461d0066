using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Represents a collection of paper sources.
    /// </summary>
    public sealed class PaperSourceCollection : ICollection
    {
        /// <summary>
        /// The array is stored by reference, not copied, so later changes to it show through the
        /// collection.
        /// </summary>
        private readonly PaperSource[] _array;

        /// <summary>
        /// Initializes a new instance of the <see cref="PaperSourceCollection"/> class.
        /// </summary>
        public PaperSourceCollection(PaperSource[] array) => _array = array;

        /// <summary>
        /// Gets the paper source.
        /// </summary>
        public PaperSource this[int index] => _array[index];

        /// <summary>
        /// Copies the elements of a collection to the specified array.
        /// </summary>
        public void CopyTo(Array array, int index) => Array.Copy(_array, 0, array, index, _array.Length);

        /// <summary>
        /// Gets the number of elements contained in the collection.
        /// </summary>
        public int Count => _array.Length;

        /// <summary>
        /// Syncro root.
        /// </summary>
        public object SyncRoot => this;

        /// <summary>
        /// Gets a value indicating whether access to the collection is synchronized (thread safe).
        /// </summary>
        public bool IsSynchronized => false;

        /// <summary>
        /// Ges the enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => _array.GetEnumerator();
    }

    /// <summary>
    /// Represents a collection of printer resolutions.
    /// </summary>
    public sealed class PrinterResolutionCollection : ICollection
    {
        /// <summary>
        /// Stored by reference like the paper source array; an empty array gives Count zero.
        /// </summary>
        private readonly PrinterResolution[] _array;

        /// <summary>
        /// Gets the number of elements contained in the collection.
        /// </summary>
        public int Count => _array.Length;

        /// <summary>
        /// Gets the printer resolution.
        /// </summary>
        public PrinterResolution this[int index] => _array[index];

        /// <summary>
        /// Gets a value indicating whether access to the <see cref="PrinterResolutionCollection"/> is synchronized (thread-safe).
        /// </summary>
        public bool IsSynchronized => false;

        /// <summary>
        /// Gets an object that can be used to synchronize access to the <see cref="PrinterResolutionCollection"/>.
        /// </summary>
        public object SyncRoot => this;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrinterResolutionCollection"/> class.
        /// </summary>
        /// <param name="array"></param>
        public PrinterResolutionCollection(PrinterResolution[] array) => _array = array;

        /// <summary>
        /// Ges the enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => _array.GetEnumerator();

        /// <summary>
        /// Copies the elements of a collection to the specified array.
        /// </summary>
        public void CopyTo(Array array, int index) => Array.Copy(_array, 0, array, index, _array.Length);
    }

    /// <summary>
    /// Specifies the size of a piece of paper.
    /// </summary>
    public class PaperSize
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PaperSize"/> class.
        /// </summary>
        /// <param name="kind">A <see cref="PaperKind"/> that represents one of the predefined paper sizes.</param>
        /// <param name="name">The name of the paper size.</param>
        /// <param name="width">The width of the paper, in hundredths of an inch.</param>
        /// <param name="height">The height of the paper, in hundredths of an inch.</param>
        public PaperSize(PaperKind kind, string name, int width, int height)
        {
            Kind = kind;
            PaperName = name;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PaperSize"/> class.
        /// </summary>
        /// <param name="name">The name of the paper size.</param>
        /// <param name="width">The width of the paper, in hundredths of an inch.</param>
        /// <param name="height">The height of the paper, in hundredths of an inch.</param>
        public PaperSize(string name, int width, int height)
        {
            // Kind is fixed to Custom whatever the width and height.
            Kind = PaperKind.Custom;
            PaperName = name;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Gets or sets the width of the paper, in hundredths of an inch.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets the height of the paper, in hundredths of an inch.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Gets the type of paper.
        /// </summary>
        public PaperKind Kind { get; private set; }

        /// <summary>
        /// Gets or sets the <see cref="Kind"/>
        /// </summary>
        public int RawKind { get => (int)Kind; set => Kind = (PaperKind)value; }

        /// <summary>
        /// Gets or sets the name of the paper size.
        /// </summary>
        public string PaperName { get; set; }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string representation of the current <see cref="PaperSize" />.</returns>
        public override string ToString()
        {
            // Height and width use the invariant culture, so the text does not change with locale.
            return "[PaperSize " + PaperName +
                   " Kind=" + Kind.ToString() +
                   " Height=" + Height.ToString(CultureInfo.InvariantCulture) +
                   " Width=" + Width.ToString(CultureInfo.InvariantCulture) +
                   "]";
        }

        /// <summary>
        /// Indicates whether this instance is equal to the specified object.
        /// </summary>
        /// <param name="obj">An object  to compare to this instance.</param>
        /// <returns>true if  obj  is equal to this instance; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // Compares value fields, not identity; the name comparison treats two null names as
            // equal.
            if (obj is PaperSize ps)
            {
                if (Equals(PaperName, ps.PaperName) &&
                    Width == ps.Width && Height == ps.Height && Kind == ps.Kind)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // Height is moved up 16 bits so that swapping width and height changes the hash; for
            // example 850 by 1100 and 1100 by 850 hash differently. Equal sizes always hash equal.
            return (PaperName?.GetHashCode() ?? 0) ^ Width.GetHashCode() ^
                    (Height << sizeof(short) * 8).GetHashCode() ^ RawKind.GetHashCode();
        }

        /// <summary>
        /// Tests whether two specified <see cref="PaperSize" /> objects are equivalent. 
        /// </summary>
        /// <param name="x">A <see cref="PaperSize" /> that represents a paper size.</param>
        /// <param name="y">A <see cref="PaperSize" />that represents a paper size.</param>
        /// <returns>true if the two <see cref="PaperSize" /> objects are equal; otherwise, false.</returns>
        public static bool operator ==(PaperSize x, PaperSize y) => ReferenceEquals(x, y) || x?.Equals(y) == true;

        /// <summary>
        /// Tests whether two specified <see cref="PaperSize" /> objects are not equivalent. 
        /// </summary>
        /// <param name="x">A <see cref="PaperSize" /> that represents a paper size.</param>
        /// <param name="y">A <see cref="PaperSize" />that represents a paper size.</param>
        /// <returns>true if the two PageSettings objects differ in any way; otherwise, false.</returns>
        public static bool operator !=(PaperSize x, PaperSize y) => !(x == y);
    }
}
