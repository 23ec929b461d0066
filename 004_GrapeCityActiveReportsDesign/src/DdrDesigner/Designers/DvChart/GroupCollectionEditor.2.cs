/*
 * Labels each group row with its ExpressionDesigner's name, falling back to the base editor's text
 * when that name is null.
 */
using System;
using System.ComponentModel.Design;

using GrapeCity.ActiveReports.Design.Win.Internal;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	/// <exclude/>
	internal sealed class GroupCollectionEditor : DesignCollectionEditor
	{
		public GroupCollectionEditor(Type type) : base(type) { }
		protected override string GetDisplayText(object value)
		{
			return ((ExpressionDesigner)value).Name ?? base.GetDisplayText(value);
		}
	}
}
