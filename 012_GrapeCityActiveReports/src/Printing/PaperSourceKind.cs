using GrapeCity.ActiveReports.AR.Printing;
using System;

namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Type of paper source to use for the print job.
    /// </summary>
    public enum PaperSourceKind
    {
        /// <summary>
        /// Continues printing on current source
        /// </summary>
        AutomaticFeed = 7,
        /// <summary>
        /// A custom paper source that is defined by the printer driver
        /// </summary>
        Custom = 257,
        /// <summary>
        /// The paper cassette.
        /// </summary>
        Cassette = 14,
        /// <summary>
        /// The value is not used
        /// </summary>
        Default = 0,
        /// <summary>
        /// Automatic envelope feeder.
        /// </summary>
        EnvelopeFeeder = 5,
        /// <summary>
        /// Manual envelope feeder
        /// </summary>
        EnvelopeManual = 6,
        /// <summary>
        /// Large capacity bin
        /// </summary>
        LargeCapacity = 11,
        /// <summary>
        /// The large format bin.
        /// </summary>
        LargeFormat = 10,
        /// <summary>
        /// The lower bin of a printer. Not all printers support a lower bin: if the printer
        /// does not have a lower bin, the value defaults to Upper.
        /// </summary>
        Lower = 2,
        /// <summary>
        /// Manual paper feed must be used for this printer.
        /// </summary>
        Manual = 4,
        /// <summary>
        /// The paper feeder on a printer that supports more than one paper feeder.
        /// </summary>
        MiddleBin = 3,
        /// <summary>
        /// The upper bin of a printer. Not all printers support an upper bin: if the printer
        /// does not have an upper bin, the value defaults to Lower.
        /// </summary>
        Upper = 1
    }
}
