using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	/// <summary>Represents the Tablix row.</summary>
	internal class TxRow
	{
		#region Properties

		/// <summary>Gets or sets the index.</summary>
		/// <value>The index.</value>
		public int Index { get; set; }

		/// <summary>Gets or sets the height.</summary>
		/// <value>The height.</value>
		public Length Height { get; set; }

		/// <summary>Gets or sets the hidden.</summary>
		/// <value>The hidden.</value>
		public ExpressionInfo Hidden { get; set; }

		#endregion Properties
	}
}
