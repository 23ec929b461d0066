/*
 * ComponentUndoUnit is an undo unit for creating or deleting one report component. Each Swap
 * toggles between removing the component and re-adding it. At construction it records the
 * container, the container's site name and any default glyph index, plus a snapshot of the
 * component. The snapshot is the live instance when the component's designer is a
 * ComponentDesignerBase, and otherwise a UTF-8 string produced by the component's serializer. Swap
 * first re-resolves the container and the component by site name, because the original objects may
 * have been replaced since the unit was recorded.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Text;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal sealed class ComponentUndoUnit : TransactedChange
{
	/// <summary>
	/// This flag tracks whether the component currently exists: true means the next Swap removes
	/// it, and false means the next Swap re-adds it. WasComponentCreated keeps the original action
	/// for ActionName.
	/// </summary>
	private bool _componentCreated;

	private IReportComponentContainer _container;

	private readonly string _containerName;

	private readonly ICoreSelectionTrackService _selectionService;

	private readonly IComponentSerializationService _serializer;

	private readonly string _serializedComponent;

	private readonly IComponent _componentInstance;

	/// <summary>
	/// This value is restored onto the container's composite designer before re-adding, so the item
	/// goes back into the same glyph slot.
	/// </summary>
	private int? _defaultGlyphIndex;

	public bool WasComponentCreated { get; private set; }

	public ComponentUndoUnit(UndoService undoService, ReportComponent component, bool wasCreated)
		: base(undoService, component)
	{
		_container = component.Parent;
		object designer = base.DesignerHost.GetDesigner(component);
		object containerDesigner = ((_container == null) ? null : base.DesignerHost.GetDesigner(_container));
		// If the parent has no designer, the container comes from the component designer's Parent.
		// Failing that, a Page that sits in a FixedPage is replaced by the FixedPage.
		if (containerDesigner == null)
		{
			if (designer is ReportComponentDesigner { Parent: not null } reportComponentDesigner)
			{
				_container = reportComponentDesigner.Parent.Component as IReportComponentContainer;
			}
			else if (_container is Page && _container.Parent is FixedPage)
			{
				_container = _container.Parent;
			}
		}
		if (_container == null)
		{
			throw new InvalidOperationException("ComponentUndoUnit ctor");
		}
		if (containerDesigner is CompositeReportItemDesignerBase compositeReportItemDesignerBase)
		{
			_defaultGlyphIndex = compositeReportItemDesignerBase.DefaultGlyphIndex;
		}
		if (_container.Site != null)
		{
			_containerName = _container.Site.Name;
		}
		WasComponentCreated = (_componentCreated = wasCreated);
		if (!wasCreated)
		{
			// For a delete unit, the component is about to disappear, so Component is cleared.
			// AddItem requires Component to be null.
			SetComponent(null);
		}
		_selectionService = component.Site.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
		if (designer is ComponentDesignerBase)
		{
			_componentInstance = component;
			// With the live instance kept, no serialized copy is made.
			return;
		}
		IComponentSerializationProvider serializationProvider = component.Site.GetService(typeof(IComponentSerializationProvider)) as IComponentSerializationProvider;
		if (serializationProvider == null)
		{
			return;
		}
		_serializer = serializationProvider.GetSerializer(component.GetType()) as IComponentSerializationService;
		using MemoryStream memoryStream = new MemoryStream();
		_serializer.Serialize(component, memoryStream);
		_serializedComponent = Encoding.UTF8.GetString(memoryStream.ToArray());
	}

	public override bool CompleteComponent => true;

	public override void Swap()
	{
		NavigateToComponentPage();
		IComponent containerComponent = GetComponentFromDesigner(_containerName);
		if (containerComponent != null)
		{
			_container = containerComponent as IReportComponentContainer;
		}
		IComponent component = GetComponentFromDesigner(base.ComponentName);
		if (component != null)
		{
			SetComponent(component);
		}
		// The state flips only when the remove or add actually happened. For example, if
		// DeleteReportItem returns false, the next Swap tries removing again.
		if (_componentCreated ? RemoveItem() : AddItem())
		{
			_componentCreated = !_componentCreated;
		}
	}

	private bool RemoveItem()
	{
		if (base.Component == null)
		{
			return false;
		}

		bool deleted = false;
		// Only ReportItem components are deleted here; any other component type leaves deleted
		// false.
		if (base.Component is ReportItem)
		{
			deleted = DesignerHelpers.DeleteReportItem(base.DesignerHost.GetDesigner(base.Component) as ReportComponentDesigner);
		}

		if (deleted)
		{
			SetComponent(null);
		}

		return deleted;
	}

	private bool AddItem()
	{
		if (base.Component != null)
		{
			return false;
		}
		if (_defaultGlyphIndex.HasValue)
		{
			object designer = base.DesignerHost.GetDesigner(_container);
			if (designer is CompositeReportItemDesignerBase compositeReportItemDesignerBase)
			{
				compositeReportItemDesignerBase.DefaultGlyphIndex = _defaultGlyphIndex.Value;
			}
		}
		// The component is rebuilt from the kept instance when there is one, and otherwise
		// deserialized from the stored string under this unit's Name into the resolved container.
		ReportComponent reportComponent = ((_componentInstance != null) ? UndoService.RestoreComponent(_componentInstance, base.Component, _container) : UndoService.DeserializeFromString(_serializer, new MemoryStream(Encoding.UTF8.GetBytes(_serializedComponent)), base.Component, base.Name, _container));
		SetComponent(reportComponent);
		// The restored component replaces the current selection.
		_selectionService.SetSelectedComponents(new IComponent[1] { reportComponent }, SelectionTypes.Replace);
		return true;
	}

	public override string ActionName => $"{(WasComponentCreated ? ActionsName.Create.ToString() : ActionsName.Delete.ToString())} '{base.ComponentDisplayName}'";
}
