/*
 * Collection editor whose items are created with Activator.CreateInstance, so an item type needs a
 * public parameterless constructor and creation does not go through the designer host.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	internal class ComponentlessCollectionEditor : CollectionEditor
	{
		#region Constructors

		public ComponentlessCollectionEditor(Type type) : base(type)
		{
		}

		#endregion

		#region Methods

		protected override object CreateInstance(Type itemType)
		{
			return Activator.CreateInstance(itemType);
		}

		#endregion
	}
}
