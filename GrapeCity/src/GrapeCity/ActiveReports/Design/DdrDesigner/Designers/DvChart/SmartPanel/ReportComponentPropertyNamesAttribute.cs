using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	/// <summary>
	/// Marks a smart panel page's property name constant with how the property is shown: its localized display name key,
	/// the editor it is edited with and the form its text takes (written for the build: declared in no file of the tree;
	/// the members are those the DV chart pointer and rule pages set).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	internal sealed class ReportComponentPropertyNamesAttribute : Attribute
	{
		public string LocalizedName { get; set; }

		public Type Editor { get; set; }

		public StringFormattingTarget FormattingTarget { get; set; }
	}
}
