/*
 * Collection editor for chart areas: each new item is new ChartArea(true) whatever itemType is
 * requested, and an Item being removed gets Destroy(true) before the base destroy runs.
 */
using System;
using GrapeCity.ActiveReports.Chart;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	internal sealed class ChartAreasEditor : ComponentlessCollectionEditor
	{
		#region Constructors

		public ChartAreasEditor(Type type) : base(type)
		{
		}

		#endregion

		#region Methods

		protected override object CreateInstance(Type itemType)
		{
			return new ChartArea(true);
		}

		protected override void DestroyInstance(object instance)
		{
			if (instance is Item)
			{
				(instance as Item).Destroy(true);
			}
			base.DestroyInstance(instance);
		}

		#endregion
	}
}
