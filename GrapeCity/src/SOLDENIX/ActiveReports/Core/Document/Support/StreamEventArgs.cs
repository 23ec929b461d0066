/*
 * Carries a stream and a finished flag to event handlers; the parameterless constructor leaves the
 * stream null and the flag false, and nothing sets them afterward.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
	internal class StreamEventArgs:EventArgs
	{
		#region Fields
		private Stream _stream;
		private bool _finished;
		#endregion
		#region Constructors
		public StreamEventArgs() { }
		public StreamEventArgs( Stream stream, bool finished )
		{
			this._stream = stream;
			this._finished = finished;
		}
		#endregion
		#region Properties
		public Stream Stream
		{
			get { return _stream; }
		}
		public bool Finished
		{
			get { return _finished; }
		}
		#endregion
	}
}
