using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations
{
	/// <summary>
	/// <para>The exception that is thrown in user interactions require confirmration.</para>
	/// <para>If throwned the execution of an operation is cancelled.</para>
	/// </summary>
	internal class ActionNotConfirmedException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ActionNotConfirmedException"/> class
		/// </summary>
		public ActionNotConfirmedException() { }
	}
}
