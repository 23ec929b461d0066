/*
 * Records an edit to a report item as before and after serialized snapshots, and swaps between
 * them. The constructor stores the "before" text and the selected item names. OnChangeComplete
 * captures the "after" text once the change ends. Swap finds the parent and item again by name and
 * removes the item, or its selected child or chart part, from the selection. It then deserializes
 * the snapshot that is not currently applied into the parent and restores the selection by site
 * name.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class EditUndoUnit : TransactedChange
	{
		/// <summary>
		/// A deferred LINQ query over the collection returned at construction; each Swap turns it
		/// into a list.
		/// </summary>
		private readonly IEnumerable<string> _lastSelection;

		private readonly IComponentSerializationService _serializer;

		private IReportComponentContainer _parentContainer;

		private readonly string _parentContainerName;

		private readonly string _oldValue;

		/// <summary>
		/// Starts equal to _oldValue, so a Swap before OnChangeComplete rewrites the original
		/// state.
		/// </summary>
		private string _newValue;

		/// <summary>
		/// While false, the next Swap applies _oldValue (undo); while true, it applies _newValue
		/// (redo).
		/// </summary>
		private bool _isSwapped;

		private readonly ICoreSelectionTrackService _selectionService;

		public override bool CompleteComponent
		{
			get
			{
				return true;
			}
		}

		public EditUndoUnit(UndoService undoService, ReportItem component)
			: base(undoService, component)
		{
			if (component?.Site == null)
			{
				throw new ArgumentException("Invalid component", "component");
			}
			_parentContainer = component.Parent;
			// Same fallback as for component undo: if the parent has no designer, use the
			// component designer's parent.
			if (_parentContainer == null || DesignerHost.GetDesigner(_parentContainer) == null)
			{
				if (DesignerHost.GetDesigner(component) is ReportComponentDesigner reportComponentDesigner && reportComponentDesigner.Parent != null)
				{
					_parentContainer = (reportComponentDesigner.Parent.Component as IReportComponentContainer);
				}
			}
			if (_parentContainer.Site != null)
			{
				_parentContainerName = _parentContainer.Site.Name;
			}
			_selectionService = (component.Site.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService);
			// Without a serialization provider the constructor stops here, leaving _serializer,
			// _oldValue and _lastSelection null.
			if (!(component.Site.GetService(typeof(IComponentSerializationProvider)) is IComponentSerializationProvider componentSerializationProvider))
			{
				return;
			}
			_serializer = (componentSerializationProvider.GetSerializer(component.GetType()) as IComponentSerializationService);
			_oldValue = SerializeComponent();
			_newValue = _oldValue;
			_lastSelection = _selectionService.GetSelectedComponents().OfType<ReportItem>().Select((ReportItem item) => item.Name);
		}

		public override void OnChangeComplete()
		{
			_newValue = SerializeComponent();
		}

		public override void Swap()
		{
			NavigateToComponentPage();
			IComponent componentFromDesigner = GetComponentFromDesigner(_parentContainerName);
			if (componentFromDesigner != null)
			{
				_parentContainer = (componentFromDesigner as IReportComponentContainer);
			}
			IComponent componentFromDesigner2 = GetComponentFromDesigner(ComponentName);
			if (componentFromDesigner2 != null)
			{
				SetComponent(componentFromDesigner2);
			}
			IComponent component = null;
			string text = string.Empty;
			// flag ends up true when the item itself or one of its children is selected; component
			// and text record what to deselect and later reselect.
			bool flag = _selectionService != null && _selectionService.GetComponentSelected(Component);
			if (!flag)
			{
				// Looks for a selected child whose Parent is the edited item and takes that
				// child's site name.
				foreach (object selectedComponent in _selectionService.GetSelectedComponents())
				{
					if (!(selectedComponent is IReportItemChild reportItemChild) || !(reportItemChild.Parent == Component))
					{
						continue;
					}
					flag = true;
					if (selectedComponent is IComponent && ((IComponent)selectedComponent).Site != null)
					{
						text = ((IComponent)selectedComponent).Site.Name;
						component = (selectedComponent as IComponent);
					}
					if (!string.IsNullOrEmpty(text))
					{
						break;
					}
					// Reached only when the child has no site name. For a plot item of a chart
					// with a DvChartDesigner, the designer supplies the enclosing chart part, and
					// that part's name is used.
					if (!(selectedComponent is IPlotItem plotItem) || !(Component is GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart key) || !(DesignerHost.GetDesigner(key) is DvChartDesigner dvChartDesigner) || !dvChartDesigner.TryGetPartOfChartComponent(plotItem, out component))
					{
						break;
					}
					text = (component.Site?.Name ?? string.Empty);
					break;
				}
			}
			else
			{
				component = Component;
			}
			if (flag)
			{
				// The item or child is dropped from the selection before the object is replaced by
				// deserialization.
				ArrayList arrayList = new ArrayList(_selectionService.GetSelectedComponents());
				arrayList.Remove(component);
				_selectionService.SetSelectedComponents(arrayList, SelectionTypes.Replace);
			}
			// Example: the first Swap, with _isSwapped false, writes _oldValue back (undo); the
			// second writes _newValue (redo); the third writes _oldValue again.
			SetComponent(UndoService.DeserializeFromString(_serializer, new MemoryStream(Encoding.UTF8.GetBytes(_isSwapped ? _newValue : _oldValue)), Component, Name, _parentContainer));
			_isSwapped = !_isSwapped;
			if (flag)
			{
				// With no child name, the rebuilt item itself is reselected; otherwise the child
				// is found again by name.
				if (string.IsNullOrEmpty(text))
				{
					_selectionService.SetSelectedComponents(new IComponent[]
					{
						Component
					}, SelectionTypes.Auto);
				}
				else
				{
					SetSelection(new string[]
					{
						text
					});
				}
			}
			// The names captured at construction are applied afterwards, on top of the reselection
			// above.
			if (_lastSelection != null)
			{
				SetSelection(_lastSelection.ToList());
			}
			(DesignerHost.GetDesigner(Component) as Control)?.Select();
		}

		/// <summary>
		/// For a chart, each name is first tried as a chart part; the first match is selected along
		/// with its parent plot. In every case the container's components are then scanned, and the
		/// first one whose site name is in the list is selected. Both steps can run.
		/// </summary>
		private void SetSelection(IReadOnlyList<string> selectionNames)
		{
			if (Component.Site?.Container == null || Component.Site.Container.Components == null)
			{
				return;
			}
			if (Component is GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart key && DesignerHost.GetDesigner(key) is DvChartDesigner dvChartDesigner)
			{
				foreach (string item in selectionNames)
				{
					if (dvChartDesigner.TryGetPartOfChart(item, out IComponent component))
					{
						if (component is IPlotItem plotItem)
						{
							dvChartDesigner.SetSelectedPlot(plotItem.ParentPlot?.Name);
						}
						_selectionService.SetSelectedComponents(new IComponent[]
						{
							component
						}, SelectionTypes.Auto);
						break;
					}
				}
			}
			foreach (object component2 in Component.Site.Container.Components)
			{
				if (component2 is IComponent cmp && cmp.Site != null && selectionNames.Any((string s) => s == cmp.Site.Name))
				{
					_selectionService.SetSelectedComponents(new IComponent[]
					{
						cmp
					}, SelectionTypes.Auto);
					break;
				}
			}
		}

		/// <summary>
		/// Requires _serializer, which is set only when the constructor found a serialization
		/// provider.
		/// </summary>
		private string SerializeComponent()
		{
			MemoryStream memoryStream = new MemoryStream();
			_serializer.Serialize(Component, memoryStream);
			return Encoding.UTF8.GetString(memoryStream.ToArray());
		}

		public override string ActionName => $"{ActionsName.Edit} '{ComponentDisplayName}'";
	}
}
