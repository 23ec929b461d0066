/*
 * Common base for the matrix smart-panel pages. It captures the designer, the Matrix report item
 * taken from it and a property provider created for that matrix, all fixed at construction. The
 * two-argument constructor turns on a vertical stack layout manager, which is registered in
 * ComponentsToDispose instead of being kept in a field.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	internal class MatrixPageBase : DesignerActionPage
	{
		#region Fields (3)

		private readonly MatrixDesigner _matrixDesigner;
		private readonly GrapeCity.ActiveReports.PageReportModel.Matrix _matrix;
		private readonly PropertyItemProvider _properties;

		#endregion Fields

		#region Constructors (1)

		protected MatrixPageBase(MatrixDesigner matrixdesigner, string helpTopic)
			: this(matrixdesigner, true, helpTopic) { }

		/// <summary>
		/// The base receives the designer component's Site, so matrixdesigner and its Component
		/// must be non-null; passing false leaves layout to the derived page.
		/// </summary>
		protected MatrixPageBase(MatrixDesigner matrixdesigner, bool vertStackLayoutMgr, string helpTopic)
			: base(matrixdesigner.Component.Site, helpTopic)
		{
			_matrixDesigner = matrixdesigner;
			_matrix = matrixdesigner.ReportItem;
			// Derived pages run designer commands against this matrix through this provider, for
			// example UpdateMatrix when groupings are reordered.
			_properties = PropertyItemProvider.Create(_matrix);

			if (vertStackLayoutMgr)
			{
				var layoutMgr = new StackLayoutManager(this, ServiceProvider);
				layoutMgr.Direction = StackLayoutDirection.Vertical;
				ComponentsToDispose.Add(layoutMgr);
			}
		}

		#endregion Constructors

		#region Properties (3)

		public GrapeCity.ActiveReports.PageReportModel.Matrix Matrix
		{
			get { return _matrix; }
		}

		protected MatrixDesigner MatrixDesigner
		{
			get { return _matrixDesigner; }
		}

		protected PropertyItemProvider Properties
		{
			get { return _properties; }
		}

		#endregion Properties
	}
}
