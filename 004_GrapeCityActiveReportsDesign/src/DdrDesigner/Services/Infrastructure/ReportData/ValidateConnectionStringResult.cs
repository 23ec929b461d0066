/*
 * Holds whether a connection string passed validation, together with a message. Both values are
 * fixed at construction.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
	internal class ValidateConnectionStringResult
	{
		private bool isValid;
		private string message;

		public ValidateConnectionStringResult(bool isValid, string message)
		{
			this.isValid = isValid;
			this.message = message;
		}

		public bool IsValid => isValid;

		public string Message => message;
	}
}
