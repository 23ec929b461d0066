/*
 * Validates a whole report and collects the results as ValidationEntry objects. Validate first
 * runs the report's own checks, then walks every nested component depth-first, calling each
 * IValidateable's Validate with one shared ValidationContext. After that, it scans each container
 * for overlapping report items, and finally copies the collected entries into the array that
 * ValidationEntries returns. While each item is validated, it sits on top of the context's
 * component stack. In design-time mode, any new Error entry that carries an exception is thrown at
 * once, which ends validation early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using AssemblyResources = GrapeCity.ActiveReports.Rdl.AssemblyResources;
	/// <summary>
	/// Used to validate a report to insure that it is correct. The most common need for this
	/// class is during report runtime. During design time all errors that are detected are reported back to the user.
	/// </summary>
	public sealed class Validator
	{
		/// <summary>
		/// Shared by every item validated; its Mode decides whether errors are thrown, and its
		/// component stack exposes the item being validated.
		/// </summary>
		ValidationContext _context;
		/// <summary>
		/// Snapshot read by ValidationEntries; it stays empty until Validate finishes, and each
		/// Validate call replaces it.
		/// </summary>
		ValidationEntry[] _validationEntries = new ValidationEntry[0];
		/// <summary>
		/// Working list for all entries; it is never cleared, so a second Validate on the same
		/// instance also returns the first run's entries.
		/// </summary>
		ArrayList _entries = new ArrayList();


		internal Validator(ValidationContext context)
		{
			_context = context;
		}

		/// <summary>
		/// Creates an instance of the validator object set to design time validation mode.
		/// </summary>
		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public static Validator Create()
		{
			return new Validator(new ValidationContext(ValidationMode.DesignTime));
		}

		/// <summary>
		/// Creates an instance of the validator object
		/// </summary>
		/// <param name="mode">Validation mode to use</param>
		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public static Validator Create(ValidationMode mode)
		{
			return new Validator(new ValidationContext(mode));
		}

		/// <summary>
		/// Validate the report. Validation results are stored in the ValidationResults property.
		/// </summary>
		/// <param name="report">The report to validate</param>
		public void Validate(Report report)
		{
			if (report == null)
				throw new ArgumentNullException(nameof(report));

			// The root is validated before its descendants, so report-level checks run first.
			IReportComponentContainer container = report;
			IValidateable item = container as IValidateable;
			ValidateItem(item);
			ProcessComponents(container);
			// The overlap scan runs only after every item's own validation has finished.
			ProcessComponentsOverlapping(container);

			_validationEntries = new ValidationEntry[_entries.Count];
			_entries.CopyTo(_validationEntries, 0);
		}

		void ProcessComponentsOverlapping(IReportComponentContainer container)
		{
			if (container == null)
				return;

			// Only sibling items in one container are compared with each other; nested containers
			// are handled by recursion with their own list.
			var reportItems = new List<ReportItem>(container.Components.Count);
			foreach (IReportComponent component in container.Components)
			{
				if (component is ReportItem reportItem)
					reportItems.Add(reportItem);

				// A table's own children are reached through its header, group, details and footer
				// sections; the table itself still takes part in the sibling comparison.
				if (component is Table innerTable)
				{
					ProcessTable(innerTable);
					continue;
				}

				// Children of custom report items are never scanned for overlap.
				if (component is CustomReportItem)
					continue;
				var inner = component as IReportComponentContainer;
				if (inner == null)
					continue;

				ProcessComponentsOverlapping(inner);
			}
			// Sorting by descending ZIndex makes the loop take the lowest ZIndex first and compare
			// it once with each remaining item. For ZIndex 1, 2 and 3, item 1 is checked against 3
			// and 2, and then item 2 against 3; each entry is owned by the lower item.
			reportItems.Sort((first, second) => second.ZIndex.CompareTo(first.ZIndex));
			while (reportItems.Count > 0)
			{
				var currentReportItem = reportItems[reportItems.Count - 1];
				reportItems.RemoveAt(reportItems.Count - 1);
				for (var j = reportItems.Count - 1; j >= 0; j--)
				{
					var prevReportItem = reportItems[j];
					if (currentReportItem.AreItemsOverlapped(prevReportItem))
					{
						var message = string.Format(AssemblyResources.Resources.ValidationOverlappedReportItem, currentReportItem.GetReportItemTypeName(), currentReportItem.Name, prevReportItem.GetReportItemTypeName(), prevReportItem.Name);
						_entries.Add(new ValidationEntry(Severity.Information, message, currentReportItem));
					}
				}
			}
		}

		void ProcessTable(Table table)
		{
			ProcessTableSection(table.Header);

			if (table.TableGroups != null)
				foreach (TableGroup tableGroup in table.TableGroups)
				{
					ProcessTableSection(tableGroup.Header);
					ProcessTableSection(tableGroup.Footer);
				}

			ProcessTableSection(table.Details);
			ProcessTableSection(table.Footer);
		}

		void ProcessTableSection(IReportComponentContainer sectionContainer)
		{
			if (sectionContainer == null)
				return;

			// The foreach cast assumes that every section component is a ReportItem.
			foreach (ReportItem reportItem in sectionContainer.Components)
			{
				// Items that sit directly in a table section are not compared with each other;
				// only the contents of nested containers and tables are.
				if (reportItem is Table table)
				{
					ProcessTable(table);
					continue;
				}

				var inner = reportItem as IReportComponentContainer;
				if (inner == null)
					continue;

				ProcessComponentsOverlapping(inner);
			}
		}

		/// <summary>
		/// Pre-order walk: each parent is validated before its children.
		/// </summary>
		void ProcessComponents(IReportComponentContainer container)
		{
			foreach (IReportComponent component in container.Components)
			{
				IValidateable item = component as IValidateable;
				ValidateItem(item);
				IReportComponentContainer inner = component as IReportComponentContainer;
				if (inner == null)
					continue;
				ProcessComponents(inner);
			}
		}

		void ValidateItem(IValidateable item)
		{
			// The count before validation marks where this item's entries begin, so only those are
			// checked for errors.
			var entriesCount = _entries.Count;
			if (item != null)
			{
				if (item is IReportComponent)
					_context.ComponentStack.Push((IReportComponent)item);

				try
				{
					_entries.AddRange(item.Validate(_context));
				}
				finally
				{
					// Popping in finally keeps the stack balanced even when the item's Validate
					// throws.
					_context.ComponentStack.Pop();
				}

				if (_context.Mode == ValidationMode.DesignTime)
				{
					if (_entries.Count > entriesCount)
						CheckForErrors(entriesCount);
				}
			}
		}

		void CheckForErrors(int position)
		{
			int i = position;
			while (i < _entries.Count)
			{
				ValidateEntry(_entries[i] as ValidationEntry);
				i++;
			}
		}

		/// <summary>
		/// Only an Error that carries an exception is thrown; warnings, information entries and
		/// exception-less errors stay in the list.
		/// </summary>
		internal void ValidateEntry(ValidationEntry entry)
		{
			if (entry == null)
				return;

			if (entry.Severity == Severity.Error && entry.Exception != null)
				throw entry.Exception;
		}

		/// <summary>
		/// An array of ValidationEntry objects containing information about the result of validation.
		/// </summary>
		public ValidationEntry[] ValidationEntries
		{
			get { return _validationEntries; }
		}
	}
}
