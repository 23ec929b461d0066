/*
 * Named wrapper around an instance and its owner that reads and writes properties by name, plus
 * BeginUpdate and EndUpdate calls.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IPropertyWrapper
	{
		object WrappedInstance { get; }

		string Name { get; }

		object Owner { get; }

		object GetValue(string propertyName);

		void SetValue(string propertyName, object value);

		void BeginUpdate();

		void EndUpdate();
	}
}
