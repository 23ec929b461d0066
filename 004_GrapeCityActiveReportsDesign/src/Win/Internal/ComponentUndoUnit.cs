/*
 * Records the creation or deletion of one report component so the designer can reverse it and then
 * replay it. The constructor works out the container the component lives in and keeps that
 * container's site name. It also snapshots the component, either as the live object or as UTF-8
 * text from the component's serializer. Each Swap finds the container and component again by name
 * in the designer host, then either deletes the item or rebuilds it from the snapshot.
 * _componentCreated flips only when that step succeeds, so repeated Swap calls alternate between
 * removing and adding.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;
using System.IO;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ComponentUndoUnit : TransactedChange
	{
		/// <summary>
		/// Direction of the next Swap: true means the component is present and will be removed,
		/// false means it will be re-added. It starts equal to the constructor flag.
		/// </summary>
		private bool _componentCreated;

		private IReportComponentContainer _container;

		/// <summary>
		/// Swap uses this name to look the container up again, since the container object may have
		/// been replaced in the designer host.
		/// </summary>
		private readonly string _containerName;

		private readonly ICoreSelectionTrackService _selectionService;

		private readonly IComponentSerializationService _serializer;

		/// <summary>
		/// Stays null when the live object is kept in _componentInstance or when no serialization
		/// provider is found.
		/// </summary>
		private readonly string _serializedComponent;

		/// <summary>
		/// Set only for a DirectReferenceDesigner; AddItem then restores this object instead of
		/// deserializing text.
		/// </summary>
		private readonly IComponent _componentInstance;

		/// <summary>
		/// Set only when the original container's designer is a CompositeReportItemDesignerBase;
		/// AddItem writes it back before re-adding the item.
		/// </summary>
		private int? _defaultGlyphIndex;

		/// <summary>
		/// Unlike _componentCreated, this never flips on Swap, so ActionName keeps naming the
		/// original action.
		/// </summary>
		public bool WasComponentCreated
		{
			get;
			private set;
		}

		public ComponentUndoUnit(UndoService undoService, ReportComponent reportComponent, bool componentCreated)
			: base(undoService, reportComponent)
		{
			_container = reportComponent.Parent;
			ReportComponentDesigner reportComponentDesigner = DesignerHost.GetDesigner(reportComponent) as ReportComponentDesigner;
			IDesigner designer = (_container == null) ? null : DesignerHost.GetDesigner(_container);
			// If the parent has no designer, fall back to the parent of the component's designer,
			// or lift a Page inside a FixedPage up to the FixedPage.
			if (designer == null)
			{
				if (reportComponentDesigner != null && reportComponentDesigner.Parent != null)
				{
					_container = (reportComponentDesigner.Parent.Component as IReportComponentContainer);
				}
				else if (_container is Page && ((IReportComponent)_container).Parent is FixedPage)
				{
					_container = ((IReportComponent)_container).Parent;
				}
			}
			// Without a container there is nowhere to re-add the component, so construction fails.
			if (_container == null)
			{
				throw new InvalidOperationException("ComponentUndoUnit ctor");
			}
			// This uses the designer of the original parent; after a fallback that designer is
			// null and no glyph index is kept.
			CompositeReportItemDesignerBase compositeReportItemDesignerBase = designer as CompositeReportItemDesignerBase;
			if (compositeReportItemDesignerBase != null)
			{
				_defaultGlyphIndex = compositeReportItemDesignerBase.DefaultGlyphIndex;
			}
			if (((IComponent)_container).Site != null)
			{
				_containerName = ((IComponent)_container).Site.Name;
			}
			WasComponentCreated = (_componentCreated = componentCreated);
			// When recording a deletion, the unit starts without a component, so the first Swap
			// takes the AddItem path, which only runs while Component is null.
			if (!componentCreated)
			{
				SetComponent(null);
			}
			_selectionService = (((System.ComponentModel.Component)reportComponent).Site.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService);
			// Returning here skips serialization, so _serializer and _serializedComponent stay
			// null for direct-reference designers.
			if (reportComponentDesigner is DirectReferenceDesigner)
			{
				_componentInstance = reportComponent;
				return;
			}
			IComponentSerializationProvider componentSerializationProvider = ((System.ComponentModel.Component)reportComponent).Site.GetService(typeof(IComponentSerializationProvider)) as IComponentSerializationProvider;
			if (componentSerializationProvider != null)
			{
				_serializer = (componentSerializationProvider.GetSerializer(reportComponent.GetType()) as IComponentSerializationService);
				// The component is serialized now, while it still holds its state, so the text can
				// rebuild it after removal.
				MemoryStream memoryStream = new MemoryStream();
				_serializer.Serialize(reportComponent, memoryStream);
				_serializedComponent = Encoding.UTF8.GetString(memoryStream.ToArray());
			}
		}

		public override bool CompleteComponent
		{
			get
			{
				return true;
			}
		}

		public override void Swap()
		{
			NavigateToComponentPage();
			IComponent componentFromDesigner = GetComponentFromDesigner(_containerName);
			if (componentFromDesigner != null)
			{
				_container = (componentFromDesigner as IReportComponentContainer);
			}
			IComponent componentFromDesigner2 = GetComponentFromDesigner(ComponentName);
			if (componentFromDesigner2 != null)
			{
				SetComponent(componentFromDesigner2);
			}
			// A failed remove or add leaves the flag unchanged, so the next Swap tries the same
			// step again.
			if (_componentCreated ? RemoveItem() : AddItem())
			{
				_componentCreated = !_componentCreated;
			}
		}

		/// <summary>
		/// Only ReportItem components are deleted; any other type leaves deleted false and the unit
		/// unchanged.
		/// </summary>
		private bool RemoveItem()
		{
			if (Component == null)
			{
				return false;
			}
			bool deleted = false;
			if (Component is ReportItem)
			{
				deleted = DesignerUtilities.DeleteReportItem(DesignerHost.GetDesigner(Component) as ReportComponentDesigner);
			}
			if (deleted)
			{
				SetComponent(null);
			}
			return deleted;
		}

		private bool AddItem()
		{
			if (Component != null)
			{
				return false;
			}
			if (_defaultGlyphIndex.HasValue)
			{
				CompositeReportItemDesignerBase compositeReportItemDesignerBase = DesignerHost.GetDesigner(_container) as CompositeReportItemDesignerBase;
				if (compositeReportItemDesignerBase != null)
				{
					compositeReportItemDesignerBase.DefaultGlyphIndex = _defaultGlyphIndex.Value;
				}
			}
			// The restore path follows the constructor's snapshot: it reattaches the kept object,
			// or deserializes the stored text into _container under this unit's Name.
			ReportComponent reportComponent = (_componentInstance != null) ? UndoService.RestoreComponent(_componentInstance, Component, _container) : UndoService.DeserializeFromString(_serializer, new MemoryStream(Encoding.UTF8.GetBytes(_serializedComponent)), Component, Name, _container);
			SetComponent(reportComponent);
			// The rebuilt component becomes the only selection.
			_selectionService.SetSelectedComponents(new IComponent[]
			{
				reportComponent
			}, SelectionTypes.Replace);
			return true;
		}

		/// <summary>
		/// The label comes from WasComponentCreated and the display name captured at construction,
		/// so it reads the same after every swap.
		/// </summary>
		public override string ActionName => string.Format("{0} '{1}'", WasComponentCreated ? ActionsName.Create.ToString() : ActionsName.Delete.ToString(), ComponentDisplayName);
	}
}
