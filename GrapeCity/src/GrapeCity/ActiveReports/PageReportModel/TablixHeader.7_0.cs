using System;
using System.Collections;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
    /// <summary>
    /// Contains definitions for the headers of a TablixMember.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    public sealed class TablixHeader : ReportComponent, IReportComponentContainer, IValidateable
    {
		#region Initialization

		///<summary>
        /// Initializes a new instance of the <see cref="TablixHeader"/>
		///</summary>
		public TablixHeader()
		{
		}
		#endregion

		#region Properties

		private Length _size;

		/// <summary>
        /// Width of a column or height of a row.
        /// Required for a column or row header.
        /// Ignored for subtotal headers.
		/// </summary>
		public Length Size
		{
			// Size feeds the level and branch-size checks in TablixCorner and TablixHierarchy,
			// compared in twips.
			get { return _size; }
			set { _size = value; }
		}

        /// <summary>
        /// Holds the report item, <see cref="CellContents"/>, or <see cref="Tablix"/>.
        /// </summary>
        public CellContents CellContents
        {
            get { return _cellContents; }
            set
			{
				// The old contents are detached before replacement, so they no longer point at
				// this header.
				if(_cellContents != null)
				{
					_cellContents.Parent = null;
				}
				_cellContents = value; 
				if (_cellContents != null)
				{
					_cellContents.Parent = this;
				}
			}
        }
		#endregion

		#region IValidateable Members

		/// <summary>
		/// Validates report component and its properties
		/// </summary>
		/// <param name="context">Validation context</param>
		/// <returns>Array of <see cref='ValidationEntry'/> objects</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null) throw new ArgumentNullException(nameof(context));
			ArrayList validationEntryList = new ArrayList();

			// A header must have contents; missing contents is an error. A page break inside them
			// only gives a warning.
			if (this.CellContents != null)
			{
				if (ReportComponentValidation.ContainsPageBreak(this.CellContents))
				{
					string message = Resources.ContainerReportItemIsUsedForCellReportItem;
					validationEntryList.Add(new ValidationEntry(Severity.Warning, message, this));
				}
			}
			else
			{
                ValidationReportException error = ValidationReportException.MissingRequiredElement("TablixHeader", nameof(CellContents));
				validationEntryList.Add(new ValidationEntry(Severity.Error, error.Message, error, this));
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
				// An empty collection is returned rather than null.
				if(_cellContents != null)
					return new ReportComponentCollection(new IReportComponent[]{this.CellContents});
				else
					return new ReportComponentCollection(new IReportComponent[0]);
			}
		}
		#endregion

		#region Private
		private CellContents _cellContents;

		#endregion
	}
}
