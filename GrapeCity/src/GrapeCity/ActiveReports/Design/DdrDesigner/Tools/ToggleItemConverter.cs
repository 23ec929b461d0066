using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	///		This class provides a way to get the possible values of the ToggleItem property.
	/// </summary>
	public sealed class ToggleItemConverter : StringConverter
	{
		/// <summary>
		/// Set while walking a detail section and kept on the instance between calls, so one
		/// drop-down can affect the next; it lets table groups be queued and is cleared once a
		/// table has been visited.
		/// </summary>
		bool _isDetailTextBox;

		/// <summary>
		///		Indicates whether this object supports a standard set of values that can be picked
		///		from a list using the specified context.
		/// </summary>
		/// <param name="context">
		///		An <see cref="System.ComponentModel.ITypeDescriptorContext" /> that provides
		///		a format context. 
		/// </param>
		/// <returns>
		///		Returns true always.
		/// </returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		///		Returns a collection of standard values for the ToggleItem property.
		/// </summary>
		/// <param name="context">
		///		An <see cref="System.ComponentModel.ITypeDescriptorContext" /> that provides
		///		a format context. 
		/// </param>
		/// <returns>
		///		A <see cref="System.ComponentModel.TypeConverter.StandardValuesCollection" /> that 
		///		holds a standard set of valid values (sorted list of text box names 
		///		from the containing scopes)
		/// </returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// Containers already scanned on the way up; later scans skip their contents so no
			// scope is listed twice.
			var grouping = new ArrayList();
			IReportComponent groupingToComplete = null;
			var values = new StringCollection();
			if (context == null || context.Instance == null)
				return new StandardValuesCollection(values);

			var selService = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(ISelectionService), context) as ISelectionService;
			if (selService == null)
				return new StandardValuesCollection(values);

			// The selection may be the text box itself, a child of a report item, or a tablix
			// member designer; each is reduced to a report component before the walk.
			var textBox = selService.PrimarySelection as IReportComponent;
			if (textBox == null)
			{
				var childComponent = selService.PrimarySelection as IReportItemChild;
				if (childComponent != null)
					textBox = childComponent.Parent;

				if (textBox == null && selService.PrimarySelection is TxMemberDesigner)
				{
					var member = ((TxMemberDesigner)selService.PrimarySelection).Component;
					if (member != null)
						textBox = ((IScopeDefinition)member).ReportItemsInScope.OfType<ReportItem>().FirstOrDefault();
				}

				if (textBox == null)
					return new StandardValuesCollection(values);
			}

			bool isDetailGrouping = false;
			bool isDetailSection = false;
			var delit = textBox;
			var children = new ArrayList();
			// Walks from the selection up to the root, collecting text box names from every
			// enclosing scope.
			for (; delit != null; delit = delit.Parent)
			{
				if ((delit is TableGroup) || (delit is RowGrouping) || (delit is ColumnGrouping))
				{
					// Only the innermost grouping is recorded; outer groupings met later leave it
					// unchanged.
					if (!isDetailGrouping)
					{
						isDetailGrouping = true;
						groupingToComplete = delit;
					}
				}

				bool isBodyComponent = false;
				if (delit is Body)
					isBodyComponent = true;

				if (((delit is Details) || (delit is DataRegion)) || isBodyComponent)
				{
					// A Details or data region met before any grouping marks the selection as
					// sitting in a detail section, which limits the scan in AddChildren.
					if (!isDetailGrouping && !isBodyComponent)
					{
						isDetailGrouping = true;
						isDetailSection = true;
					}

					AddChildren(delit, children, grouping, textBox, groupingToComplete, isDetailSection);
					grouping.Add(delit);
				}

				// The detail flag applies only to the scope where it was set, not to outer scopes.
				isDetailSection = false;
			}

			// Sort the values and add to the StringCollection.
			Array array = children.ToArray(typeof(string));
			// Sorting uses the thread's current culture, unlike the other converters, which switch
			// to the UI culture first.
			Array.Sort(array);
			foreach (string str in array)
				values.Add(str);

			return new StandardValuesCollection(values);
		}

		/// <summary>
		/// Returns false for a matrix, table or list grouping whose grouping has no parent, and
		/// also for a matrix grouping with no dynamic part; any other container counts as valid.
		/// </summary>
		static bool IsValidInnerMostGrouping(IReportComponentContainer component)
		{
			if (component is RowGrouping)
			{
				RowGrouping rowGrouping = (RowGrouping)component;
				if (rowGrouping.DynamicRows == null)
					return false;

				if (rowGrouping.DynamicRows.Grouping.Parent == null)
					return false;
			}
			else if (component is ColumnGrouping)
			{
				ColumnGrouping columnGrouping = (ColumnGrouping)component;
				if (columnGrouping.DynamicColumns == null)
					return false;

				if (columnGrouping.DynamicColumns.Grouping.Parent == null)
					return false;
			}
			else if (component is TableGroup)
			{
				if (((TableGroup)component).Grouping.Parent == null)
					return false;
			}
			else if (component is List)
			{
				if (((List)component).Grouping.Parent == null)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Breadth-first scan of parent's containers, adding the name of every text box except the
		/// selected one; names are added once even if several text boxes share them.
		/// </summary>
		void AddChildren(IReportComponent parent, ArrayList values, ArrayList ignoreparents, IReportComponent selectedReportComponent, IReportComponent parentToIgnore, bool isDetailSection)
		{
			var queue = new Queue();
			if (!(parent is IReportComponentContainer))
				return;

			queue.Enqueue(parent);
			string selectedTextBoxName = ((ReportItem)selectedReportComponent).Name;
			bool isAddToResult = true;
			bool isTableGroupAndValueAdded = false;

			while (queue.Count > 0)
			{
				var container = queue.Dequeue() as IReportComponentContainer;
				if (container != null)
				{
					if (isDetailSection)
					{
						if (!IsValidInnerMostGrouping(container)
							|| (selectedReportComponent is Table) || (selectedReportComponent is Matrix))
						{
							// Stops the whole scan, not just this container, when the grouping is
							// not valid or the selection is itself a table or matrix.
							break;
						}

						if (container is Details)
							_isDetailTextBox = true;
					}

					var isRowGrouping = container is RowGrouping;
					var isColumnGrouping = container is ColumnGrouping;

					if (parentToIgnore != null)
					{
						// If the parent and the toIgnore is the grouping parent skip the loop
						// and allow add of the textboxes of the current grouping.
						if (container is TableGroup && parentToIgnore is TableGroup ||
							((container is RowGrouping && parentToIgnore is RowGrouping) ||
							(container is ColumnGrouping && parentToIgnore is ColumnGrouping)))
						{
							// The innermost grouping's own text boxes are allowed; once that
							// grouping is reached, the later checks no longer treat it as special.
							isAddToResult = true;
							if (container == parentToIgnore)
								parentToIgnore = null;

							if (isRowGrouping)
							{
								RowGrouping rowgrouping = (RowGrouping)container;
								// Scans the dynamic rows instead of the static ones when dynamic
								// rows exist.
								if (rowgrouping.DynamicRows != null && rowgrouping.DynamicRows.Components.Count > 0)
									container = rowgrouping.DynamicRows;
							}

							if (isColumnGrouping)
							{
								ColumnGrouping columnGrouping = (ColumnGrouping)container;
								if (columnGrouping.DynamicColumns != null && columnGrouping.DynamicColumns.Components.Count > 0)
									container = columnGrouping.DynamicColumns;
							}
						}
					}

					if ((container is Matrix) || (container is Table) ||
						(container is TableGroup && isTableGroupAndValueAdded))
					{
							isAddToResult = true;
					}

					// Checking to exclude from the possible values those textbox instance
					// which are already in a chain.
					foreach (var ignoreinstance in ignoreparents)
					{
						// A container scanned in an inner scope is not scanned again, so its
						// children are not queued a second time.
						if ((IReportComponent)ignoreinstance == container)
						{
							isAddToResult = false;
						}
					}

					ReportComponentCollection reportItems;
					if (container is RowGrouping)
					{
						//here must be Components, not Children, because we have to add to the collecion of ReportItems
						//existing static rows.
						reportItems = new ReportComponentCollection(
							(container as RowGrouping).StaticRows.Cast<IReportComponent>().ToArray());
					}
					else if (container is ColumnGrouping)
					{
						//here must be Components, not Children, because we have to add to the collecion of ReportItems
						//existing static columns.
						reportItems = new ReportComponentCollection(
							(container as ColumnGrouping).StaticColumns.Cast<IReportComponent>().ToArray());
					}
					else
						reportItems = container.Components;

					foreach (IReportComponent reportComponent in reportItems)
					{
						if (reportComponent is IReportComponentContainer && isAddToResult &&
							!(reportComponent is Details) ||
							(((reportComponent is TableGroup) && _isDetailTextBox) ||
							reportComponent is Matrix || reportComponent is Table))
						{
								queue.Enqueue(reportComponent);
						}

						// Names are compared case-sensitively and culture-invariantly, so a text
						// box that differs from the selection only in case is still listed.
						if (reportComponent is TextBox && string.Compare(selectedTextBoxName,
								((TextBox)reportComponent).Name, false, CultureInfo.InvariantCulture) != 0)
						{
							var textBoxName = ((TextBox)reportComponent).Name;
							if (!values.Contains(textBoxName))
								values.Add(textBoxName);
						}
					}

					if (container is Table && _isDetailTextBox)
					{
						_isDetailTextBox = false;
						isTableGroupAndValueAdded = true;
					}
						
					// Only the first container, or one re-enabled above, lets its child containers
					// be queued.
					isAddToResult = false;
				}
			}
		}
	}
}
