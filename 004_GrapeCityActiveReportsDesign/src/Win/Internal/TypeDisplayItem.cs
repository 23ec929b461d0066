/*
 * Collection editor that shows each item as its plain string text, with null shown as empty.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TypeDisplayItem : DesignCollectionEditor
	{
		public TypeDisplayItem(Type type) : base(type)
		{
		}

		#region overrides

		protected override string GetDisplayText(object value)
		{
			return String.Format("{0}", value);
		}

		#endregion
	}
}
