using System;
using System.Diagnostics;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR
{
	/// <summary>
	/// Facilitates tracing with verbosity switches.
	/// </summary>
	internal class TraceHelper
	{
	    /// <summary>
	    /// The tag is required because it also names the TraceSwitch that configuration uses to set
	    /// the level; an empty tag throws ArgumentNullException even though the value is not null.
	    /// </summary>
	    public TraceHelper(string traceTag, string description)
	    {
	        if (string.IsNullOrEmpty(traceTag))
	        {
	            throw new ArgumentNullException("traceTag");
	        }
	        _traceTag = traceTag;
	        _traceSwitch = new TraceSwitch(traceTag, description);
	    }
        /// <summary>
        /// Shared instances are created once per process, so every user of a tag reads the same
        /// switch level.
        /// </summary>
        public static TraceHelper General = new TraceHelper("General", "General events");
        public static TraceHelper PdfFonts = new TraceHelper("Pdf.Fonts", "Trace PDF fonts events");

        private readonly TraceSwitch _traceSwitch;
        private readonly string _traceTag;

        /// <summary>
        /// Calls to these methods are removed entirely when TRACE is not defined, so arguments
        /// passed to them are never evaluated in such builds.
        /// </summary>
        [Conditional("TRACE")]
        public void Info(string format, params object[] args)
        {
            if(_traceSwitch.TraceInfo)
            {
            }
        }
        [Conditional("TRACE")]
        public void Warning(string format, params object[] args)
        {
            if(_traceSwitch.TraceWarning)
            {
            }
        }
        [Conditional("TRACE")]
        public void Error(string format, params object[] args)
        {
            if(_traceSwitch.TraceError)
            {
            }
        }
        [Conditional("TRACE")]
        public void Verbose(string format, params object[] args)
        {
            // This checks the error level, not the verbose level, so verbose calls pass the check
            // whenever errors are traced.
            if(_traceSwitch.TraceError)
            {
            }
        }

        ///<summary>
        /// Gets an indication if the verbosity level is set to trace informational messages.
        ///</summary>
        /// <remarks>An alternative to conditional compilation on the 'Trace' preprocessor directive</remarks>
        public bool TraceInfo
        {
            get { return _traceSwitch.TraceInfo; }
        }

        ///<summary>
        /// Gets an indication if the verbosity level is set to trace verbose messages.
        ///</summary>
        /// <remarks>An alternative to conditional compilation on the 'Trace' preprocessor directive</remarks>
        public bool TraceVerbose
        {
            get { return _traceSwitch.TraceVerbose; }
        }

        ///<summary>
        /// Gets an indication if the verbosity level is set to trace warning messages.
        ///</summary>
        /// <remarks>An alternative to conditional compilation on the 'Trace' preprocessor directive</remarks>
        public bool TraceWarning
        {
            get { return _traceSwitch.TraceWarning; }
        }

        /// <summary>
        /// Writes one line under this helper's tag; the callers test the switch level first.
        /// </summary>
        [Conditional("TRACE")]
        public void WriteLine(string message)
        {
            Trace.WriteLine(message, _traceTag);
        }

        /// <summary>
        /// The items as one comma-separated string, for a trace line.
        /// </summary>
        public static string Join(System.Collections.Generic.IEnumerable<string> items)
        {
            return items == null ? string.Empty : string.Join(", ", items);
        }

        /// <summary>
        /// Increase indent level
        /// </summary>
        /// <remarks>Currently not supported</remarks>
        public void Indent()
        {
        }

        /// <summary>
        /// Decrease indent level
        /// </summary>
        /// <remarks>Currently not supported</remarks>
        public void Unindent()
        {
        }
	}
}
