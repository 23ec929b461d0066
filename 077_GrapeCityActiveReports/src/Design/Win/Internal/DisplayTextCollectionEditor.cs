/*
 * Collection editor that lists each item by its ToString text, showing null as an empty string.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DisplayTextCollectionEditor : DesignCollectionEditor
	{
		public DisplayTextCollectionEditor(System.Type type)
			: base(type)
		{
		}

		protected override string GetDisplayText(object value)
		{
			return string.Format("{0}", value);
		}
	}
}
