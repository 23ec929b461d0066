using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Stores all options that define Code49Options.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public struct DesignCode49Options
	{
		/// <summary>
		/// Unlike Grouping, GroupNumber carries no DescriptionAttribute, so the property grid shows
		/// no resource description for it.
		/// </summary>
		private readonly bool grouping;
		private readonly int groupNumber;
		/// <summary>
		/// Initializes a new instance of the DesignCode49Options class.
		/// </summary>
		/// <param name="grouping">Indicates whether the symebol is a part of group sets.</param>
		/// <param name="groupNumber">The value of indicates number of sets of group.</param>
		public DesignCode49Options(bool grouping, int groupNumber)
		{
			// The group number is stored even when grouping is false.
			this.grouping = grouping;
			this.groupNumber = groupNumber;
		}
		/// <summary>
		/// Returns the value of indicates whether the symebol is a part of group sets.
		/// </summary>
		[DescriptionAttribute("Desc_Code49Options_Grouping")]
		public bool Grouping
		{
			get
			{
				return this.grouping;
			}
		}
		/// <summary>
		/// Returns the value of indicates number of sets of group.
		/// </summary>
		public int GroupNumber
		{
			get
			{
				return this.groupNumber;
			}
		}
}
} 
