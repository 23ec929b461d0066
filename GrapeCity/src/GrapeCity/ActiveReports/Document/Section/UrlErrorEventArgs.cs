using System;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Used to pass event information to the Exception event of DelayPageHttpWebRequest.
	/// </summary>
	/// <include file='Doc/UrlErrorEventArgs.xml' path='doc/members/member[@name="XA"]/*'/>
	public class UrlErrorEventArgs : EventArgs
	{
		/// <summary>
		/// Stays null when the parameterless constructor is used.
		/// </summary>
		private Exception m_e;

		/// <summary>
		/// Creates an empty UrlErrorEventArgs object.
		/// </summary>
		/// <include file='Doc/UrlErrorEventArgs.xml' path='doc/members/member[@name="XC"]/*'/>
		public UrlErrorEventArgs()
		{

		}

		/// <summary>
		/// Creates a UrlErrorEventArgs object using an exception.
		/// </summary>
		/// <include file='Doc/UrlErrorEventArgs.xml' path='doc/members/member[@name="XCE"]/*'/>
		public UrlErrorEventArgs(Exception e)
		{
			m_e = e;
		}

		/// <summary>
		/// Gets the exception associated with the event.
		/// </summary>
		/// <value>The exception.</value>
		/// <include file='Doc/UrlErrorEventArgs.xml' path='doc/members/member[@name="PA"]/*'/>
		public Exception Exception
		{
			// This is null for events created with the parameterless constructor.
			get { return m_e; }
		}
	}
}
