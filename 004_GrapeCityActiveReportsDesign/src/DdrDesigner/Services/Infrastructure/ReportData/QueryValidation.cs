/*
 * Holds the result of a query validation: the outcome, plus an optional message and
 * ISynchronizeInvoke. The one-argument constructor sets an empty message and a null invoker.
 */
using GrapeCity.ActiveReports.Extensibility.Data;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
	internal struct QueryValidation
	{
		private readonly QueryValidationResult result;
		private readonly string message;
		private readonly ISynchronizeInvoke invoker;
		internal QueryValidation(QueryValidationResult result) : this(result, string.Empty, null)
		{}

		internal QueryValidation(QueryValidationResult result, string message, ISynchronizeInvoke invoker)
		{
			this.result = result;
			this.message = message;
			this.invoker = invoker;
		}

		public QueryValidationResult Result => result;

		public string Message => message;
		public ISynchronizeInvoke Invoker => invoker;
	}
}
