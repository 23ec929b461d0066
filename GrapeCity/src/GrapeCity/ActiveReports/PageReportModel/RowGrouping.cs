using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	/// <summary>
	/// RowGrouping defines how data is grouped within a Matrix in the horizontal direction.
	/// </summary>
	/// <seealso cref="ReportComponent" />
	/// <seealso cref="IReportComponentContainer" />
	[ToolboxItem(false)]
	public sealed  class RowGrouping : ReportComponent, IReportComponentContainer, IScopeDefinition
	{
		/// <summary>
		/// Validated through the Width setter; the field starts as the default Length until a value
		/// is assigned.
		/// </summary>
		private Length _width ;
		private DynamicColumnsRows _dynamicRows;
		private readonly StaticRowColumnCollection _staticRow = new StaticRowColumnCollection();
		private bool _fixedHeader;

		/// <summary>
		/// Initializes a new instance of the <see cref="RowGrouping" /> class.
		/// </summary>
		public RowGrouping()
		{
			// Created eagerly so DynamicRows is non-null on a new grouping. Components and
			// validation read it before any caller assigns one.
			_dynamicRows = new DynamicColumnsRows();
			// The grouping is the parent of its dynamic rows, so ParentScope lookups made from
			// them reach this object.
			_dynamicRows.Parent = this;
			// Every static row added later gets this grouping as Parent. Rows added before this
			// subscription would not.
			StaticRows.ItemAdded += StaticRows_ItemAdded;
		}

		private void StaticRows_ItemAdded(object sender, ItemChangeEventArgs<StaticRowColumn> e)
		{
			e.Value.Parent = this;
		}


		/// <summary>
		/// Width of the static or dynamic grouping.
		/// </summary>
		/// <value>The width.</value>
		public Length Width
		{
			get { return _width;} 
			set
			{
				ReportValidator.ValidateLength(value);
				_width =value;
			}
		}

		/// <summary>
		/// Defines different groupings of data.
		/// </summary>
		/// <value>The dynamic rows.</value>
		public DynamicColumnsRows DynamicRows
		{
			get { return _dynamicRows; } 
			// Null is accepted. Parent is set only on a non-null value, so clearing leaves the old
			// object's Parent pointing here.
			set
			{
				_dynamicRows = value;
				if (_dynamicRows != null)
					_dynamicRows.Parent = this;
			}
		}

		/// <summary>
		/// Defines static grouping of data.
		/// </summary>
		/// <value>The static rows.</value>
		public StaticRowColumnCollection StaticRows
		{
			get { return _staticRow; }
		}

		/// <summary>
		/// Gets a collection of report components in this RowGrouping (Read Only).
		/// </summary>
		/// <value>The components.</value>
		public ReportComponentCollection Components
		{
			// A new array is built on each call, with static rows first and then the components of
			// DynamicRows.
			get
			{
				if (DynamicRows == null)
					return new ReportComponentCollection(StaticRows.Cast<StaticRowColumn>().ToArray());
				return new ReportComponentCollection(StaticRows.Cast<StaticRowColumn>().Concat(DynamicRows.Components).ToArray());
			}
		}

	
		/// <summary>
		/// Gets or sets whether a header row is repeated on each page when a Matrix must be split onto multiple pages due to page length.
		/// </summary>
		/// <value>Returns true if a header row is repeated on each page, false if a header row is not repeated on the subsequent pages.</value>
		public bool FixedHeader
		{
			get { return _fixedHeader; }
			set { _fixedHeader = value; }
		}

		#region IScopeDefinition Members

		string IScopeDefinition.ScopeName
		{
			get
			{
				// A grouping with no dynamic Grouping has no named scope and reports an empty
				// name.
				if (DynamicRows == null || DynamicRows.Grouping == null)
					return "";
				else
					return DynamicRows.Grouping.Name;
			}
		}

		IScopeDefinition IScopeDefinition.ParentScope
		{
			get
			{
				// Only a Matrix parent counts as the enclosing scope; any other parent yields
				// null.
				return Parent as Matrix;
			}
		}

		IEnumerable IScopeDefinition.ChildScopes
		{
			get
			{
				// Contains all groupings below this one. Return Matrix groupings
				// instead of ReportItems that use the Matrix groupings. For example,
				// for the following:
				//	  A							Tablix/MatrixRow
				//	  B

				// ChildGroup = C				Tablix/MatrixRow
				//	 TextBox = Sum(Fields!X...)	Tablix/MatrixRow/MatrixCells/MatrixCell/ReportItems/Textbox
				// the ChildGroups should return the Tablix/MatrixRow, while for the
				// following there should be no children:
				//	  A							Tablix/MatrixRow
				//   B = Sum(Fields!X..)		Tablix/MatrixRow/MatrixCells/MatrixCell/ReportItems/Textbox

				ArrayList childScopes = new ArrayList();

				// The next grouping in the matrix order is the first child scope, ahead of any
				// scoped report items.
				RowGrouping nextGroup = this.GetNextGrouping();
				if (nextGroup != null)
					childScopes.Add(nextGroup);

				foreach (ReportItem item in ((IScopeDefinition)this).ReportItemsInScope)
				{
					// Only items that define a scope of their own are children. Plain text boxes
					// in this scope are left out.
					if (item is IScopeDefinition)
						childScopes.Add(item);
				}
				return childScopes;
			}
		}

		private RowGrouping GetNextGrouping()
		{
			RowGrouping group = null;

			Matrix matrix = this.Parent as Matrix;
			if (matrix != null)
			{
				int thisIndex = matrix.RowGroupings.IndexOf(this);
				int nextIndex = thisIndex + 1;
				// The last grouping has no next one. With 3 groupings, index 2 gives nextIndex 3,
				// which is out of range, so null is returned.
				if (nextIndex >= 0 && nextIndex < matrix.RowGroupings.Count)
				{
					group = matrix.RowGroupings[nextIndex];
				}
			}
			return group;
		}

		IEnumerable IScopeDefinition.ReportItemsInScope
		{
			get
			{
				ArrayList items = new ArrayList();

				// Dynamic rows take precedence. Static row items are collected only when
				// DynamicRows is null, and the constructor never leaves it null.
				if (this.DynamicRows != null)
				{
					items.AddRange(this.DynamicRows.ReportItems);
				}
				else if (this.StaticRows != null)
				{
					if (this.StaticRows.Count > 0)
					{
						foreach (StaticRowColumn static1 in this.StaticRows)
						{
							items.AddRange(static1.ReportItems);
						}
					}
				}
				return items;
			}
		}

		#endregion

		#region IValidateable Members

		/// <summary>
		/// Validates this object model according to the specification.
		/// </summary>
		/// <param name="context">The context <see cref="ValidationContext"/>, which contains intermediate state for all validations which can be used to check the object model. </param>
		/// <returns>An array of validation conditions (<see cref="ValidationEntry"/>). This is not null.</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			List<ValidationEntry> validationErrors = new List<ValidationEntry>();

			if (this.StaticRows.Count > 0)
			{
				// Static rows together with dynamic report items is an error. Static rows next to
				// an empty dynamic definition pass.
				if (this.DynamicRows != null && this.DynamicRows.ReportItems.Count > 0)
				{
					string errorMessage = Resources.ValidationPlusStaticOrDynamic;
					validationErrors.Add(new ValidationEntry(Severity.Error, errorMessage, new InvalidOperationException(errorMessage), this));
				}
			}

			// Dynamic rows are validated even when the static/dynamic conflict was already
			// reported, so both sets of entries appear.
			if (this.DynamicRows != null)
			{
				validationErrors.AddRange(DynamicRows.Validate(context));
			}
			return validationErrors.ToArray();
		}

		#endregion
	}
}
