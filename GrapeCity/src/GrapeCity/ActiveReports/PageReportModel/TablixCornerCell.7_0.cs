using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	/// <summary>
	/// Content model for a Cell in a TablixCorner
	/// </summary>
	[ToolboxItem(false)]
	public sealed class TablixCornerCell : ReportComponent, IReportComponentContainer, IValidateable
	{
		#region Initialization
		/// <summary>
		/// Initializes a new instance of the <see cref="TablixCornerCell"/>
		/// </summary>
		public TablixCornerCell()
		{
		}
		#endregion
		private CellContents _cellContents;

		/// <summary>
		/// Definition of cell in the report
		/// </summary>
		public CellContents CellContents
		{
			get { return _cellContents; }
			set
			{
				// Setting Parent lets parent walks and validation reach this cell from its
				// contents.
				_cellContents = value;
				if (_cellContents != null)
				{
					_cellContents.Parent = this;
				}
			}
		}
		#region IValidate Members
		/// <summary>
		/// Performs validation of component and its properties.
		/// </summary>
		/// <param name="context">Validation context</param>
		/// <returns>Array of <see cref='ValidationEntry'/> objects</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null) throw new ArgumentNullException(nameof(context));
			var validationEntryList = new ArrayList();

			// Empty contents are allowed in a corner cell, so there is no required-element error
			// here, unlike TablixHeader.
			if (this.CellContents != null)
			{
				if (ReportComponentValidation.ContainsPageBreak(this.CellContents))
				{
					string message = Resources.ContainerReportItemIsUsedForCellReportItem;
					validationEntryList.Add(new ValidationEntry(Severity.Warning, message, this));
				}
			}

			return (ValidationEntry[])validationEntryList.ToArray(typeof(ValidationEntry));
		}
		#endregion

		#region IReportComponentContainer Members
		/// <summary>
		/// References to the components (typically report items) contained with the current container
		/// </summary>
		public ReportComponentCollection Components
		{
			get
			{
				// An empty collection is returned rather than null, so callers can always
				// enumerate.
				if (this._cellContents != null)
					return new ReportComponentCollection(new IReportComponent[] { this._cellContents });
				else
					return new ReportComponentCollection(new IReportComponent[0]);
			}
		}
		#endregion
	}
}
