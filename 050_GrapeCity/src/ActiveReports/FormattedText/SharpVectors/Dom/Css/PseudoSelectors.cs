using System;

namespace GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css
{
    /// <summary>
    /// Defines the CSS pseudo-elements and pseudo-classes.
    /// </summary>
    [Flags]
    internal enum PseudoSelectors
    {
        /// <summary>
        /// None pseudo-element.
        /// </summary>
        None = 0,

        /// <summary>
        /// The ':first-letter' CSS pseudo-element.
        /// </summary>
        FirstLetter   = 0x1, 

        /// <summary>
        /// The ':first-line' CSS pseudo-element.
        /// </summary>
        FirstLine     = 0x2, 

        /// <summary>
        /// The ':before' CSS pseudo-element.
        /// </summary>
        Before        = 0x4, 

        /// <summary>
        /// The ':after' CSS pseudo-element.
        /// </summary>
        After         = 0x8, 

        /// <summary>
        /// The ':link' CSS related pseudo-class.
        /// </summary>
        Link          = 0x10, 

        /// <summary>
        /// The ':visited' CSS related pseudo-class.
        /// </summary>
        Visited       = 0x20, 

        /// <summary>
        /// The ':hover' CSS related pseudo-class.
        /// </summary>
        Hover         = 0x40,

        /// <summary>
        /// The ':active' CSS related pseudo-class.
        /// </summary>
        Active        = 0x80,

        /// <summary>
        /// The ':focus' CSS related pseudo-class.
        /// </summary>
        Focus         = 0x100,
    }

    /// <summary>
    /// Defines the valid processing status of an instance of the <see cref="XPathSelector"/> class.
    /// </summary>
    internal enum XPathSelectorStatus
    {
        /// <summary>
        /// Indicates the selector processing has been started, but not complete.
        /// </summary>
        Start = 0,

        /// <summary>
        /// Indicates the selector has been successfully processed.
        /// </summary>
        Parsed = 1,       

        /// <summary>
        /// Indicates the selector has been successfully compiled.
        /// </summary>
        Compiled = 2,

        /// <summary>
        /// Indicates aa error has occurred during the selector processing.
        /// </summary>
        Error = 3,
    }
}
