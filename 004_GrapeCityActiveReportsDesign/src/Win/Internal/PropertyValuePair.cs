/*
 * Holds a property name and a value as a pair that cannot change after construction.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class PropertyValuePair
	{
		public string PropertyName { get; }

		public object Value { get; }

		public PropertyValuePair(string propertyName, object value)
		{
			PropertyName = propertyName;
			Value = value;
		}
	}
}
