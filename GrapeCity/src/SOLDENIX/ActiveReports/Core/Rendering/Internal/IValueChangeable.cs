/*
 * Accepts a new value, typed as object, through ChangeValue.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IValueChangeable
	{
		void ChangeValue(object value);
	}
}
