/*
 * Labels each pointer row by its zero-based position in the owning plot's pointer list, so the
 * first pointer shows as Pointer0.
 */
using System;
using System.ComponentModel.Design;

using GrapeCity.ActiveReports.Design.Win.Internal;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	/// <exclude/>
	internal sealed class PointerCollectionEditor : DesignCollectionEditor
	{
		public PointerCollectionEditor(Type type) : base(type) { }
		protected override string GetDisplayText(object value)
		{
			return $@"Pointer{CollectionHelper.IndexOf<object>(((PlotDesigner)Context.Instance).Config.Pointers, value)}";
		}
	}
}
