/*
 * Labels each custom label row with the CustomLabelDesigner's own ToString text; any other item
 * type makes the cast throw.
 */
using System;
using System.ComponentModel.Design;

using GrapeCity.ActiveReports.Design.Win.Internal;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	/// <exclude/>
	internal sealed class LabelsCollectionEditor : DesignCollectionEditor
	{
		public LabelsCollectionEditor(Type type) : base(type) { }
		protected override string GetDisplayText(object value)
		{
			return ((CustomLabelDesigner)value).ToString();
		}
	}
}
