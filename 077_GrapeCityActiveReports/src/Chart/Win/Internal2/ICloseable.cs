namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
	/// <summary>
	/// Implementations do their cleanup when the tool window closes.
	/// </summary>
	internal interface ICloseable
		{
		  /// <summary>
		  ///  Called when tool window closes to perform the 
		  ///  clean-up.
		  /// </summary>
		  void OnClose();
		}		
}
