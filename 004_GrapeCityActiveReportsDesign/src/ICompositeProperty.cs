/*
 * Declares a named property that wraps an instance and has an owner. Values are read and written
 * by property name, with BeginUpdate and EndUpdate calls.
 */
namespace GrapeCity.ActiveReports.Design
{
	internal interface ICompositeProperty
	{
		object WrappedInstance { get; }
		object GetValue(string propertyName);

		void SetValue(string propertyName, object value);
		
		void BeginUpdate();

		void EndUpdate();

		string Name { get; }

		object Owner { get; }
	}
}
