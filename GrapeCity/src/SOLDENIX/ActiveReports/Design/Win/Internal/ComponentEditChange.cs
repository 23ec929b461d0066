/*
 * Records an edit of one report item as two serialized snapshots and restores them alternately on
 * undo and redo. The constructor serializes the item before the edit, OnChangeComplete serializes
 * it again after it, and each Swap deserializes the older or newer text into the item's parent
 * container. _isSwapped is toggled after each Swap, so the first call restores the old state and
 * the next restores the new one. Deserialization replaces the component, so Swap looks up the item
 * and its container again by name and rebuilds the designer selection around the swap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ComponentEditChange : TransactedChange
	{
		private readonly IEnumerable<string> _lastSelection;

		private readonly IComponentSerializationService _serializer;

		private IReportComponentContainer _parentContainer;

		private readonly string _parentContainerName;

		private readonly string _oldValue;

		private string _newValue;

		private bool _isSwapped;

		private readonly ICoreSelectionTrackService _selectionService;

		public ComponentEditChange(UndoService service, ReportItem component)
			: base(service, component)
		{
			if (component == null || component.Site == null)
			{
				throw new ArgumentException("Invalid component", "component");
			}
			_parentContainer = component.Parent;
			// Falls back to the designer tree when the model parent is missing or has no designer,
			// taking the component of the item designer's parent as the container.
			if (_parentContainer == null || DesignerHost.GetDesigner(_parentContainer) == null)
			{
				ReportComponentDesigner reportComponentDesigner = DesignerHost.GetDesigner(component) as ReportComponentDesigner;
				if (reportComponentDesigner != null && reportComponentDesigner.Parent != null)
				{
					_parentContainer = reportComponentDesigner.Parent.Component as IReportComponentContainer;
				}
			}
			if (_parentContainer.Site != null)
			{
				_parentContainerName = _parentContainer.Site.Name;
			}
			_selectionService = component.Site.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
			// Without a serialization provider the constructor stops here, leaving the serializer,
			// both snapshots and the saved selection null.
			if (!(component.Site.GetService(typeof(IComponentSerializationProvider)) is IComponentSerializationProvider componentSerializationProvider))
			{
				return;
			}
			_serializer = componentSerializationProvider.GetSerializer(component.GetType()) as IComponentSerializationService;
			_oldValue = SerializeComponent();
			// Both snapshots start equal; OnChangeComplete overwrites the new one once the edit
			// has finished.
			_newValue = _oldValue;
			// The query is deferred, so the names are read from the selection service each time
			// SetSelection enumerates it.
			_lastSelection = from cc in _selectionService.GetSelectedComponents().OfType<ReportItem>()
				select cc.Name;
		}

		public override bool CompleteComponent => true;

		public override void OnChangeComplete()
		{
			_newValue = SerializeComponent();
		}

		public override void Swap()
		{
			NavigateToComponentPage();
			// Earlier swaps may have replaced these objects, so the container and the item are
			// looked up again by their recorded names.
			if (GetComponentFromDesigner(_parentContainerName) is IComponent parentComponent)
			{
				_parentContainer = parentComponent as IReportComponentContainer;
			}
			if (GetComponentFromDesigner(ComponentName) is IComponent component)
			{
				SetComponent(component);
			}
			IComponent component2 = null;
			string text = string.Empty;
			// The item counts as selected if it is selected itself or one of its child items is;
			// that selected object is dropped from the selection before deserialization and
			// selected again afterwards, by site name for a child.
			bool flag = _selectionService != null && _selectionService.GetComponentSelected(Component);
			if (!flag)
			{
				foreach (object selectedComponent in _selectionService.GetSelectedComponents())
				{
					if (selectedComponent is IReportItemChild && ((IReportItemChild)selectedComponent).Parent == Component)
					{
						flag = true;
						if (selectedComponent is IComponent && ((IComponent)selectedComponent).Site != null)
						{
							text = ((IComponent)selectedComponent).Site.Name;
							component2 = selectedComponent as IComponent;
						}
						break;
					}
				}
			}
			else
			{
				component2 = Component;
			}
			if (flag)
			{
				ArrayList arrayList = new ArrayList(_selectionService.GetSelectedComponents());
				arrayList.Remove(component2);
				_selectionService.SetSelectedComponents(arrayList, SelectionTypes.Replace);
			}
			// With _isSwapped false the old snapshot is applied (undo); with it true the new one
			// is applied (redo).
			SetComponent(UndoService.DeserializeFromString(_serializer, new MemoryStream(Encoding.UTF8.GetBytes(_isSwapped ? _newValue : _oldValue)), Component, Name, _parentContainer));
			_isSwapped = !_isSwapped;
			if (flag)
			{
				if (string.IsNullOrEmpty(text))
				{
					_selectionService.SetSelectedComponents(new[] { Component }, SelectionTypes.Auto);
				}
				else
				{
					SetSelection(new[] { text });
				}
			}
			if (_lastSelection != null)
			{
				SetSelection(_lastSelection);
			}
			if (DesignerHost.GetDesigner(Component) is Control control)
			{
				control.Select();
			}
		}

		private void SetSelection(IEnumerable<string> selection)
		{
			if (Component.Site == null || Component.Site.Container == null || Component.Site.Container.Components == null)
			{
				return;
			}
			// Selects only the first component in container order whose site name is in the list,
			// so at most one component ends up selected.
			foreach (object component in Component.Site.Container.Components)
			{
				if (component is IComponent component2 && component2.Site != null && selection.Any((string cc) => cc == component2.Site.Name))
				{
					_selectionService.SetSelectedComponents(new[] { component2 }, SelectionTypes.Auto);
					break;
				}
			}
		}

		private string SerializeComponent()
		{
			MemoryStream memoryStream = new MemoryStream();
			_serializer.Serialize(Component, memoryStream);
			return Encoding.UTF8.GetString(memoryStream.ToArray());
		}

		public override string ActionName => $"{ActionsName.Edit} '{ComponentDisplayName}'";
	}
}
