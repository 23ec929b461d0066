namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Composite axes contract.
	/// </summary>
	internal interface IValidationResult
	{

		/// <summary>
		/// Gets a value indicating whether an axis reported about an error.
		/// </summary>
		bool HasErrors { get; }

		/// <summary>
		/// Gets a message about an error.
		/// </summary>
		string ErrorMessage { get; }
	}
}
