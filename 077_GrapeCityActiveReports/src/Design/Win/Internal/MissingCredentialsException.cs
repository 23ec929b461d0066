/*
 * Thrown when the user cancels the credentials prompt; it is a DataException.
 */
using System.Data;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class MissingCredentialsException : DataException
	{
		internal MissingCredentialsException(string message)
			: base(message)
		{
		}
	}
}
