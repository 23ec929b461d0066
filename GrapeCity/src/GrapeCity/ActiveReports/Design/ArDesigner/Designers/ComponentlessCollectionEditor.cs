/*
 * Collection editors for chart items that build new entries directly, not through the base
 * editor's creation path. The chart-area and legend editors also call Destroy on each chart item
 * they remove.
 */
using System;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	internal class ComponentlessCollectionEditor : CollectionEditor
	{
		public ComponentlessCollectionEditor(Type type) : base(type)
		{
		}

		/// <summary>
		/// Builds the item with the type's public parameterless constructor. A type without one
		/// makes Activator throw.
		/// </summary>
		protected override object CreateInstance(Type type)
		{
			return Activator.CreateInstance(type);
		}
	}

	internal sealed class ChartAreasEditor : ComponentlessCollectionEditor
	{
		public ChartAreasEditor(Type type): base(type)
		{
		}

		/// <summary>
		/// Ignores the requested item type, so every added entry is a ChartArea constructed with
		/// true.
		/// </summary>
		protected override object CreateInstance(Type itemType)
		{
			return new Chart.ChartArea(true);
		}

		/// <summary>
		/// Destroys the chart item before the base editor's removal runs.
		/// </summary>
		protected override void DestroyInstance(object instance)
		{
			if (instance is Chart.Item item)
			{
				item.Destroy(true);
			}
			base.DestroyInstance(instance);
		}
	}

	internal sealed class LegendsEditor : ComponentlessCollectionEditor
	{
		public LegendsEditor(Type type): base(type)
		{
		}

		/// <summary>
		/// Unlike the chart-area editor, this runs the base removal first and only then calls
		/// Destroy(false) on a chart item.
		/// </summary>
		protected override void DestroyInstance(object instance)
		{
			base.DestroyInstance(instance);
			if (instance is Chart.Item)
			{
				(instance as Chart.Item).Destroy(false);
			}
		}
	}

}
