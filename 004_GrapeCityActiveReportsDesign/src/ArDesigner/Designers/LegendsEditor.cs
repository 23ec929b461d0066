/*
 * Edits a legend collection using the componentless collection editor. A removed item goes through
 * the base removal handling first, and then, if it is an Item, it is destroyed with
 * Destroy(false).
 */
using System;
using GrapeCity.ActiveReports.Chart;
using System.Windows.Forms.Design;


namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    internal sealed class LegendsEditor : ComponentlessCollectionEditor
    {
		public LegendsEditor(Type type) : base(type)
		{
		}

		protected override void DestroyInstance(object instance)
		{
		    base.DestroyInstance(instance);
		    if (instance is Item)
		        (instance as Item).Destroy(false);
		}
	}
}
