/*
 * Collection editor for legends: the base destroy runs first, then an Item gets Destroy(false);
 * new items come from ComponentlessCollectionEditor's Activator path.
 */
using System;
using GrapeCity.ActiveReports.Chart;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	internal sealed class LegendsEditor : ComponentlessCollectionEditor
	{
		#region Constructors

		public LegendsEditor(Type type) : base(type)
		{
		}

		#endregion

		#region Methods

		protected override void DestroyInstance(object instance)
		{
			base.DestroyInstance(instance);
			if (instance is Item)
			{
				(instance as Item).Destroy(false);
			}
		}

		#endregion
	}
}
