/*
 * Records one property's old and new values and applies them in turn on undo and redo. _flip is
 * false before the first Swap, so that swap writes the old value, and later swaps alternate
 * between the two values. Ordinary properties are written through the PropertyDescriptor. List
 * properties are cloned when recorded and refilled in place, with the change announced through
 * IComponentChangeService. Report section collections are reconciled by section name through
 * SwapReportSections and ReportSectionNameComparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class PropertyChange : TransactedChange
	{
		private readonly object _oldValue;

		private readonly object _newValue;

		private bool _flip;

		public PropertyDescriptor PropertyDescriptor { get; private set; }

		internal bool Flip => _flip;

		public PropertyChange(UndoService service, IComponent component, MemberDescriptor memberDescriptor, object oldValue, object newValue)
			: base(service, component)
		{
			if (component == null)
			{
				throw new ArgumentNullException("component");
			}
			PropertyDescriptor = memberDescriptor as PropertyDescriptor;
			if (PropertyDescriptor == null)
			{
				throw new ArgumentException("Invalid descriptor", "memberDescriptor");
			}
			_oldValue = oldValue;
			_newValue = newValue;
			// List values are cloned so that later edits to the live list cannot alter the
			// recorded snapshots.
			if (typeof(IList).IsAssignableFrom(PropertyDescriptor.PropertyType))
			{
				if (oldValue != null)
				{
					_oldValue = ReportDesignHelpers.Clone(oldValue);
				}
				if (newValue != null)
				{
					_newValue = ReportDesignHelpers.Clone(newValue);
				}
			}
			_flip = false;
		}

		public override void Swap()
		{
			NavigateToComponentPage();
			if (GetComponentFromDesigner(ComponentName) is IComponent component)
			{
				SetComponent(component);
			}
			// For a rename the stored name is switched to the other value after the lookup. If a
			// component was renamed A to B and ComponentName holds B, undo looks it up as B and
			// then stores A, and redo looks up A and stores B.
			if (PropertyDescriptor.Name == "ComponentName")
			{
				ComponentName = ((ComponentName == _oldValue.ToString()) ? _newValue.ToString() : _oldValue.ToString());
			}
			// If the component cannot be found only the flag flips, which keeps the next swap on
			// the opposite value.
			if (Component == null || Component.Site == null)
			{
				_flip = !_flip;
				return;
			}
			// Only writable, resizable lists are refilled in place; read-only or fixed-size lists,
			// like values of any other type, are replaced through SetValue.
			if (typeof(IList).IsAssignableFrom(PropertyDescriptor.PropertyType) && PropertyDescriptor.GetValue(Component) is IList list && !list.IsReadOnly && !list.IsFixedSize)
			{
				IComponentChangeService componentChangeService = Component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				if (componentChangeService != null)
				{
					componentChangeService.OnComponentChanging(Component, PropertyDescriptor);
				}
				IList appliedList = (_flip ? _newValue : _oldValue) as IList;
				if (PropertyDescriptor.PropertyType == typeof(ReportSectionsCollection) && list is ReportSectionsCollection sections && appliedList is ReportSectionsCollection collectionToSwap)
				{
					SwapReportSections(sections, collectionToSwap);
				}
				else
				{
					list.Clear();
					if (appliedList != null)
					{
						foreach (object item in appliedList)
						{
							list.Add(item);
						}
					}
				}
				if (componentChangeService != null)
				{
					// The value being replaced is reported as the old value and the applied list
					// as the new one.
					componentChangeService.OnComponentChanged(Component, PropertyDescriptor, _flip ? _oldValue : _newValue, appliedList);
				}
			}
			else
			{
				PropertyDescriptor.SetValue(Component, _flip ? _newValue : _oldValue);
			}
			_flip = !_flip;
		}

		private void SwapReportSections(ReportSectionsCollection sections, ReportSectionsCollection reportSections)
		{
			// With equal counts the live sections are reordered by name to match the recorded
			// order. For live [S1, S2] and recorded [S2, S1], step 0 finds S2 at index 1 and moves
			// it to 0, and step 1 finds S1 already in place. The active section index is then set
			// to wherever the previously current section ended up.
			if (sections.Count == reportSections.Count)
			{
				ReportDefinitionDesigner reportDefinitionDesigner = DesignerHost.GetDesigner(DesignerHost.RootComponent) as ReportDefinitionDesigner;
				ReportSection currentReportSection = reportDefinitionDesigner.CurrentReportSection;
				for (int i = 0; i < reportSections.Count; i++)
				{
					ReportSection sectionToSwap = reportSections[i];
					ReportSection section = sections.FirstOrDefault((ReportSection cc) => cc.Name == sectionToSwap.Name);
					int num = sections.IndexOf(section);
					if (num != i)
					{
						sections.Move(num, i);
					}
				}
				int activeSectionIndex = reportDefinitionDesigner.PageReport.Report.ReportSections.IndexOf(currentReportSection);
				reportDefinitionDesigner.ActiveSectionIndex = activeSectionIndex;
			}
			// Sections present in the live collection but absent from the recorded one, matched by
			// name, are deleted through the report designer.
			if (sections.Count > reportSections.Count)
			{
				foreach (ReportSection item in sections.Except(reportSections, new ReportSectionNameComparer()).ToList())
				{
					(DesignerHost.GetDesigner(DesignerHost.RootComponent) as ReportDefinitionDesigner).ReportDesigner.DeleteReportSection(item);
				}
			}
			// Recorded sections missing from the live collection are re-created through
			// ReinitializeReportSection and inserted at their recorded index; a null result skips
			// that section.
			if (sections.Count < reportSections.Count)
			{
				foreach (ReportSection item2 in reportSections.Except(sections, new ReportSectionNameComparer()).ToList())
				{
					int index = reportSections.IndexOf(item2);
					ReportDefinitionDesigner reportDefinitionDesigner2 = DesignerHost.GetDesigner(DesignerHost.RootComponent) as ReportDefinitionDesigner;
					ReportSection reportSection = ReinitializeReportSection(item2);
					if (reportSection != null)
					{
						reportDefinitionDesigner2.ReportDesigner.AddReportSection(ReinitializeReportSection(reportSection), index);
					}
				}
			}
		}

		/// <summary>
		/// Produces a detached copy of a section by serializing and deserializing it; returns null
		/// when no serialization provider or serializer is available.
		/// </summary>
		private ReportSection ReinitializeReportSection(ReportSection rs)
		{
			if (!(DesignerHost.GetService(typeof(IComponentSerializationProvider)) is IComponentSerializationProvider componentSerializationProvider))
			{
				return null;
			}
			IComponentSerializationService componentSerializationService = componentSerializationProvider.GetSerializer(rs.GetType()) as IComponentSerializationService;
			if (componentSerializationService == null)
			{
				return null;
			}
			MemoryStream memoryStream = new MemoryStream();
			componentSerializationService.Serialize(rs, memoryStream);
			using (MemoryStream serializationStream = new MemoryStream(memoryStream.ToArray()))
			{
				return componentSerializationService.Deserialize(serializationStream) as ReportSection;
			}
		}

		public override bool CompleteComponent => false;

		public override string ActionName
		{
			get
			{
				string name = PropertyDescriptor.Name;
				// Property names are compared case-insensitively. Sizing, moving and renaming get
				// their own verbs, and any other property gets the Set form naming both the
				// component and the property.
				if (string.Equals(name, "ComponentSize", StringComparison.InvariantCultureIgnoreCase) || string.Equals(name, "ComponentBounds", StringComparison.InvariantCultureIgnoreCase))
				{
					return $"{ActionsName.Size} '{ComponentDisplayName}'";
				}
				if (string.Equals(name, "ComponentLocation", StringComparison.InvariantCultureIgnoreCase))
				{
					return $"{ActionsName.Move} '{ComponentDisplayName}'";
				}
				if (string.Equals(name, "ComponentName", StringComparison.InvariantCultureIgnoreCase))
				{
					return $"{ActionsName.Rename} '{ComponentDisplayName}'";
				}
				return $"{ActionsName.Set} '{ComponentDisplayName}' property '{name}'";
			}
		}

		/// <summary>
		/// Treats sections with the same Name as equal, so Except compares them by name rather than
		/// by reference.
		/// </summary>
		private class ReportSectionNameComparer : IEqualityComparer<ReportSection>
		{
			public bool Equals(ReportSection x, ReportSection y)
			{
				return x.Name == y.Name;
			}

			public int GetHashCode(ReportSection obj)
			{
				return obj.Name.GetHashCode();
			}
		}
	}
}
