using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{

	/// <summary>
	/// Result of <see cref="IDataSourceManager.BeginValidateDataSource"/> async operation
	/// </summary>
	internal struct DataSourceValidation
	{
		/// <summary>
		/// Immutable outcome of the asynchronous data source validation. The short constructor
		/// gives an empty message, not null.
		/// </summary>
		private readonly DataSourceValidationResult result;
		private readonly string message;
		/// <summary>
		/// Null when no thread marshalling target was supplied.
		/// </summary>
		private readonly ISynchronizeInvoke invoker;

		internal DataSourceValidation(DataSourceValidationResult result) : this(result, string.Empty, null)
		{
		}

		internal DataSourceValidation(DataSourceValidationResult result, string message, ISynchronizeInvoke invoker)
		{
			this.result = result;
			this.message = message;
			this.invoker = invoker;
		}

		/// <summary>
		/// Validation result.
		/// </summary>
		public DataSourceValidationResult Result => result;

		/// <summary>
		/// Error message (if any)
		/// </summary>
		public string Message => message;

		/// <summary>
		/// Check if there is Invoker
		/// </summary>
		public ISynchronizeInvoke Invoker => invoker;
	}
}
