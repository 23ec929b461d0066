using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    /// <summary>
    /// Represents Text object(ex. Label).
    /// </summary>
    internal abstract class TextControlBase : AccessControl, ITextControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TextControlBase" /> class.
        /// </summary>
        /// <param name="unmanagedTextControlObject">Unmanaged Text object.</param>
        public TextControlBase(object unmanagedTextControlObject) : base(unmanagedTextControlObject)
        {
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the hue of the text.
        /// </summary>
        public int ForeColor => Convert.ToInt32(AccessReflection.GetProperty(UnmanagedObject, "ForeColor"), CultureInfo.InvariantCulture);

        /// <summary>
        /// Gets the weight of the font.
        /// </summary>
        public short FontWeight => (short) AccessReflection.GetProperty(UnmanagedObject, "FontWeight");

        /// <summary>
        /// Gets a value that determines whether the text is underlined.
        /// Set to <c>true</c> if text is underlined.
        /// </summary>
        public bool FontUnderline => (bool) AccessReflection.GetProperty(UnmanagedObject, "FontUnderline");

        /// <summary>
        /// Gets the font name.
        /// </summary>
        public string FontName => (string) AccessReflection.GetProperty(UnmanagedObject, "FontName");

        /// <summary>
        /// Gets the size of the font.
        /// </summary>
        public short FontSize => (short) AccessReflection.GetProperty(UnmanagedObject, "FontSize");

        /// <summary>
        /// Gets a value that determines whether the text has a slant shape.
        /// Set to <c>true</c> if the slant is italic.
        /// </summary>
        public bool FontItalic => (bool) AccessReflection.GetProperty(UnmanagedObject, "FontItalic");

        /// <summary>
        /// Gets the value that shows the alignment of the text.
        /// </summary>
        public byte TextAlign => (byte) AccessReflection.GetProperty(UnmanagedObject, "TextAlign");

        /// <summary>
        /// Gets a value that determines whether the text is oriented vertically.
        /// </summary>
        public bool Vertical => (bool) AccessReflection.GetProperty(UnmanagedObject, "Vertical");

        /// <summary>
        /// Gets the value of the top margin of the object.
        /// </summary>
        public short TopMargin => (short) AccessReflection.GetProperty(UnmanagedObject, "TopMargin");

        /// <summary>
        /// Gets the value of the bottom margin of the object.
        /// </summary>
        public short BottomMargin => (short) AccessReflection.GetProperty(UnmanagedObject, "BottomMargin");

        /// <summary>
        /// Gets the value of the left margin of the object.
        /// </summary>
        public short LeftMargin => (short) AccessReflection.GetProperty(UnmanagedObject, "LeftMargin");

        /// <summary>
        /// Gets the value of the right margin of the object.
        /// </summary>
        public short RightMargin => (short) AccessReflection.GetProperty(UnmanagedObject, "RightMargin");

        #endregion
    }
}
