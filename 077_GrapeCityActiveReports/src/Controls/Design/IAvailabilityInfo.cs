namespace GrapeCity.ActiveReports.Controls.Design
{
	/// <summary>
	/// Indicates whether a property is available or not.
	/// </summary>
	public interface IAvailabilityInfo
	{
		/// <summary>
		/// Indicates whether a property is available or not.
		/// </summary>
		/// <param name="propertyName">Name of property to be checked. Case sensitive.</param>
		/// <param name="value">Value to check. You can check enumerator's items like "System.Windows.Forms:System.DockStyle.None"</param>
		/// <returns>True if property with given name and value is available.</returns>
		bool IsPropertyValueAvailable(string propertyName, object value);
	}
}
