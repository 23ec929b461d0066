/*
 * Labels each overlay row with its component's name; items that are not OverlayDesigner instances
 * get a null label.
 */
using System;
using System.ComponentModel.Design;

using GrapeCity.ActiveReports.Design.Win.Internal;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	/// <exclude/>
	internal sealed class OverlayCollectionEditor : DesignCollectionEditor
	{
		public OverlayCollectionEditor(Type type) : base(type) { }
		protected override string GetDisplayText(object value)
		{
			return (value as OverlayDesigner)?.Component.Name;
		}
	}
}
