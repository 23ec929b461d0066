/*
 * Keeps the designer's undo and redo history as a list of units with a cursor. Units before the
 * cursor can be undone, units after it can be redone, and adding a unit cuts off the redo tail.
 * Each unit records the design surface's add, remove, change and rename notifications as events,
 * serializing component state when each notification arrives. Section report controls, parameters,
 * calculated fields and settable report properties are kept as layout XML and restored through the
 * report model; other components go through the designer serialization service. A unit's Undo
 * alternates direction: the first call walks its events backwards to undo, the next walks them
 * forwards to redo, and each event swaps its stored states after it runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.SectionReportModel;
using DtdProcessing = System.Xml.DtdProcessing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Replaces the base engine's history with its own list and cursor, and supplies
    /// ComponentUndoUnit as the unit type it records into.
    /// </summary>
    internal sealed class DesignerUndoEngine : UndoEngine, IUndoEngine
    {
        /// <summary>
        /// Units in the order they were recorded, oldest first.
        /// </summary>
        private readonly List<UndoUnit> _undoUnitList = new();
        private readonly IServiceProvider _provider;
        /// <summary>
        /// Number of units that can be undone; units at this index and above are the redo tail.
        /// </summary>
        private int _currentPos;
        private readonly ComponentSerializationService _serializationService;
        private readonly IDesignerHost _host;
        private readonly IReferenceService _referencerService;
        private readonly ISelectionService _selectionService;
        private readonly IComponentChangeService _componentChangeService;

        /// <summary>
        /// Services are read once here and may be null, because the lookups use "as". Later code
        /// checks some of them for null and uses others directly.
        /// </summary>
        public DesignerUndoEngine(IServiceProvider provider) : base(provider)
        {
            _provider = provider;
            _serializationService = provider.GetService(typeof(ComponentSerializationService)) as ComponentSerializationService;
            _host = provider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            _referencerService = provider.GetService(typeof(IReferenceService)) as IReferenceService;
            _selectionService = provider.GetService(typeof(ISelectionService)) as ISelectionService;
            _componentChangeService = provider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
        }

        /// <summary>
        /// The cursor doubles as the undo count, since every unit below it can be undone.
        /// </summary>
        public int UndoCount => _currentPos;

        /// <summary>
        /// Index 0 is the most recent undoable unit. With 5 units and the cursor at 3, index 0 maps
        /// to list entry 2 and index 2 maps to entry 0.
        /// </summary>
        public string GetUndoName(int index)
        {
            if (0 <= index && index < UndoCount)
            {
                return _undoUnitList[UndoCount - index - 1].Name;
            }

            throw new ArgumentOutOfRangeException(nameof(index));
        }

        /// <summary>
        /// Units from the cursor to the end of the list; with 5 units and the cursor at 3 this is
        /// 2.
        /// </summary>
        public int RedoCount => _undoUnitList.Count - _currentPos;

        public string GetRedoName(int index)
        {
            if (0 <= index && index < RedoCount)
            {
                // Index 0 is the next unit to redo; with the cursor at 3 it is list entry 3.
                return _undoUnitList[_currentPos + index].Name;
            }

            throw new ArgumentOutOfRangeException(nameof(index));
        }

        /// <summary>
        /// The grid is looked up on each call rather than cached, so nothing is refreshed when the
        /// provider offers no PropertyGrid.
        /// </summary>
        private void RefreshPropertyGrid()
        {
            var pg = _provider.GetService(typeof(PropertyGrid)) as PropertyGrid;
            pg?.Refresh();
        }

        /// <summary>
        /// Undoes the unit just below the cursor and moves the cursor down, so that unit becomes
        /// the first one to redo. Does nothing when there is nothing to undo.
        /// </summary>
        public void DoUndo()
        {
            if (_currentPos > 0)
            {
                _undoUnitList[_currentPos - 1].Undo();
                _currentPos--;
                RefreshPropertyGrid();
            }
        }

        /// <summary>
        /// Redo also calls the unit's Undo: each unit flips direction on every call, so the second
        /// call on a unit replays its events forwards.
        /// </summary>
        public void DoRedo()
        {
            if (_currentPos < _undoUnitList.Count)
            {
                _undoUnitList[_currentPos].Undo();
                _currentPos++;
                RefreshPropertyGrid();
            }
        }

        /// <summary>
        /// Records a finished unit at the cursor and raises Changed so listeners can update undo
        /// and redo state.
        /// </summary>
        protected override void AddUndoUnit(UndoUnit unit)
        {
            // Drops every redoable unit, because a new action invalidates that history. With 5
            // units and the cursor at 3, entries 3 and 4 go, the new unit becomes entry 3, and the
            // cursor moves to 4.
            _undoUnitList.RemoveRange(_currentPos, _undoUnitList.Count - _currentPos);
            _undoUnitList.Add(unit);
            _currentPos = _undoUnitList.Count;
            RaiseChanged();
        }

        /// <summary>
        /// Removes the unit from the list by reference and leaves the cursor unchanged.
        /// </summary>
        protected override void DiscardUndoUnit(UndoUnit unit)
        {
            _undoUnitList.Remove(unit);
            base.DiscardUndoUnit(unit);
        }

        /// <summary>
        /// Every unit is a ComponentUndoUnit, whether or not it is primary.
        /// </summary>
        protected override UndoUnit CreateUndoUnit(string name, bool primary)
        {
            return new ComponentUndoUnit(this, name);
        }

        /// <summary>
        /// Empties the history and resets the cursor without raising Changed.
        /// </summary>
        public void Clear()
        {
            _currentPos = 0;
            _undoUnitList.Clear();
        }

        /// <summary>
        /// Raised only from AddUndoUnit, with null event arguments.
        /// </summary>
        public event EventHandler Changed;

        private void RaiseChanged()
        {
            Changed?.Invoke(this, null);
        }

        /// <summary>
        /// Resolves a display name for any object. The reference service is tried first; without
        /// it, only a sited component's site name is used. When generateNew is true and no name is
        /// found, the result falls back to "(null)" or the object's type name, so callers that pass
        /// true always get a non-null string.
        /// </summary>
        internal string GetName(object obj, bool generateNew)
        {
            string name = null;

            if (obj != null)
            {
                if (_referencerService != null)
                {
                    name = _referencerService.GetName(obj);
                }
                else if (obj is IComponent component && component.Site is { } site)
                {
                    name = site.Name;
                }
            }

            if (name == null && generateNew)
            {
                name = obj == null ? "(null)" : obj.GetType().Name;
            }

            return name;
        }

        /// <summary>
        /// Wraps one control in a minimal layout document: an ActiveReportsLayout root, a Sections
        /// element, one Section named after the control's parent section, and one Control element.
        /// DeserializeArControl reads back this same path.
        /// </summary>
        private static XmlDocument SerializeArControl(ARControl persistControl)
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("ActiveReportsLayout");
            var att = doc.CreateAttribute("DocumentName");
            att.Value = "Sections";
            root.Attributes.Append(att);
            doc.AppendChild(root);
            var sections = doc.CreateElement("Sections");
            root.AppendChild(sections);
            var section = doc.CreateElement("Section");
            sections.AppendChild(section);
            // The Name attribute is written only when the control sits in a Section; otherwise the
            // reader has to be given the section name.
            if (persistControl.Parent is Section sectionControl)
            {
                var sectionAtt = doc.CreateAttribute("Name");
                sectionAtt.Value = sectionControl.Name;
                section.Attributes.Append(sectionAtt);
            }

            // The control writes its own properties into the Control element.
            var parent = doc.CreateElement("Control");
            section.AppendChild(parent);
            ((IPersistControl)persistControl).WriteXml(parent);

            return doc;
        }

        /// <summary>
        /// Rebuilds a control from a document written by SerializeArControl and passes it, with its
        /// target section in the live report, to the caller's action. Returns false when the XML
        /// path, section name, report, matching section or single rebuilt control is missing; in
        /// that case the action is not run.
        /// </summary>
        private static bool DeserializeArControl(SectionReport report, XmlDocument doc, string sectionName, Action<Section, ARControl> action)
        {
            // Only the first Section and the first Control under it are used.
            var xmlSectionName = doc.SelectNodes("ActiveReportsLayout/Sections/Section")?.Cast<XmlNode>().FirstOrDefault();
            var xmlControl = doc.SelectNodes("ActiveReportsLayout/Sections/Section/Control")?.Cast<XmlNode>().FirstOrDefault();

            if (xmlSectionName != null && xmlControl != null)
            {
                // A section name passed in by the caller wins over the one stored in the document.
                sectionName ??= xmlSectionName.Attributes?.Cast<XmlAttribute>().FirstOrDefault(a => a.Name == "Name")?.Value;
                if (report != null && sectionName != null)
                {
                    var sectionControl = report.Sections.Cast<Section>().FirstOrDefault(s => s.Name == sectionName);
                    if (sectionControl != null)
                    {
                        // A throwaway ReportHeader parses the section XML, so the control is built
                        // by the report model's own reader rather than by hand.
                        var reportHeader = new ReportHeader();
                        ((IPersistSection)reportHeader).ReadXml(xmlSectionName);
                        // Exactly one control must result. Zero or several means the document does
                        // not hold a single control, and false is returned.
                        if (reportHeader.Controls.Count == 1)
                        {
                            action(sectionControl, reportHeader.Controls[0]);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Collects the events of one undoable action and replays them. The lists other than
        /// _events exist only while the unit is open; Close clears them.
        /// </summary>
        private class ComponentUndoUnit : UndoUnit
        {
            /// <summary>
            /// Every recorded event in arrival order; this list alone is replayed by UndoCore.
            /// </summary>
            private List<UndoEventBase> _events;

            /// <summary>
            /// Change events still open, so ComponentChanging can spot a repeat change to the same
            /// member.
            /// </summary>
            private List<ComponentChangeEvent> _changeEvents;
            /// <summary>
            /// Remove events still open; Close commits them.
            /// </summary>
            private List<ComponentAddRemoveEvent> _removeEvents;

            /// <summary>
            /// Components between ComponentAdding and ComponentAdded. Change notifications for them
            /// are ignored.
            /// </summary>
            private List<IComponent> _ignoreAddingList;
            /// <summary>
            /// Components added in this unit. Their change events skip the before state, since the
            /// component did not exist before the unit.
            /// </summary>
            private List<IComponent> _ignoreAddedList;

            /// <summary>
            /// True means the next UndoCore call undoes by walking the events backwards; it flips
            /// after every call.
            /// </summary>
            private bool _reverse;
            /// <summary>
            /// Selection at unit creation, keyed by site name with its container, so components
            /// recreated by undo can be found again by name.
            /// </summary>
            private readonly Dictionary<string, IContainer> _lastSelection;

            public override bool IsEmpty => _events == null || _events.Count == 0;

            protected DesignerUndoEngine UndoEngine { get; }

            /// <summary>
            /// Captures the selection as the unit opens, so undo can restore it. Unsited selected
            /// objects are skipped, and no selection is kept when there is no selection service.
            /// </summary>
            public ComponentUndoUnit(DesignerUndoEngine engine, string name)
                : base(engine, name)
            {
                UndoEngine = engine;
                _reverse = true;
                if (engine._selectionService == null)
                    return;
                var currentSelection = engine._selectionService.GetSelectedComponents();
                var lastSelection = new Dictionary<string, IContainer>();
                // Later entries with the same site name overwrite earlier ones.
                foreach (object o in currentSelection)
                {
                    if (!(o is IComponent component) || component.Site == null)
                        continue;
                    lastSelection[component.Site.Name] = component.Site.Container;
                }
                _lastSelection = lastSelection;
            }

            /// <summary>
            /// Creates the event list on first use, so IsEmpty holds for units that saw no events.
            /// </summary>
            private void AddEvent(UndoEventBase e)
            {
                _events ??= new List<UndoEventBase>();
                _events.Add(e);
            }

            /// <summary>
            /// Commits pending change and remove events and drops the open-unit tracking lists.
            /// _events is kept because UndoCore replays it.
            /// </summary>
            public override void Close()
            {
                if (_changeEvents != null)
                {
                    foreach (ComponentChangeEvent e in _changeEvents)
                        e.Commit();
                }
                if (_removeEvents != null)
                {
                    foreach (ComponentAddRemoveEvent e in _removeEvents)
                        e.Commit();
                }
                _changeEvents = null;
                _removeEvents = null;
                _ignoreAddingList = null;
                _ignoreAddedList = null;
            }

            /// <summary>
            /// Records an add event and moves the component from the adding list to the added list.
            /// From then on its change events skip the before state.
            /// </summary>
            public override void ComponentAdded(ComponentEventArgs e)
            {
                // Components in nested containers get no add event; their own event is not
                // recorded.
                if (!(e.Component.Site?.Container is INestedContainer))
                    AddEvent(new ComponentAddRemoveEvent(UndoEngine, e.Component, true));
                _ignoreAddingList?.Remove(e.Component);
                (_ignoreAddedList ??= new List<IComponent>()).Add(e.Component);
            }

            /// <summary>
            /// Marks the component as being added, so ComponentChanging ignores it until
            /// ComponentAdded.
            /// </summary>
            public override void ComponentAdding(ComponentEventArgs e)
            {
                (_ignoreAddingList ??= new List<IComponent>()).Add(e.Component);
            }

            /// <summary>
            /// Two notifications match when they refer to the same component reference and the same
            /// member descriptor. Null on either side never matches.
            /// </summary>
            private static bool ChangeEventsSymmetric(ComponentChangingEventArgs changing, ComponentChangedEventArgs changed)
            {
                if (changing == null || changed == null)
                    return false;
                return changing.Component == changed.Component && changing.Member == changed.Member;
            }

            /// <summary>
            /// Scans the events after startIndex. Moving is allowed only if some later add/remove
            /// event has NextUndoAdds false (an add event), no rename follows, and no later change
            /// event matches the same component and member.
            /// </summary>
            private bool CanRepositionEvent(int startIndex, ComponentChangedEventArgs e)
            {
                var laterAddition = false;
                var laterRename = false;
                var laterSameChange = false;
                for (var index = startIndex + 1; index < _events.Count; ++index)
                {
                    // NextUndoAdds false marks an event recorded for an add, since the constructor
                    // stores the negation of its add flag.
                    if (_events[index] is ComponentAddRemoveEvent l && !l.NextUndoAdds)
                    {
                        laterAddition = true;
                    }
                    else if (_events[index] is ComponentChangeEvent n && ChangeEventsSymmetric(n.ComponentChangingEventArgs, e))
                    {
                        laterSameChange = true;
                    }
                    else if (_events[index] is ComponentRenameEvent)
                    {
                        laterRename = true;
                    }
                }

                // For example [C, Add] returns true, while [C, Add, Rename] and [C, Add, C again]
                // return false.
                return laterAddition && !laterRename && !laterSameChange;
            }

            /// <summary>
            /// For members whose serialization visibility is Content, moves a matching earlier
            /// change event to the end of the list when CanRepositionEvent allows it. Backward
            /// replay then undoes that change before the later add is undone.
            /// </summary>
            public override void ComponentChanged(ComponentChangedEventArgs e)
            {
                if (_events == null || e == null)
                    return;
                for (var index = 0; index < _events.Count; ++index)
                {
                    // The event must not already be last, and the member must exist and carry the
                    // Content visibility attribute; other changes keep their place.
                    if (_events[index] is ComponentChangeEvent item && ChangeEventsSymmetric(item.ComponentChangingEventArgs, e) && index != _events.Count - 1 && e.Member != null && e.Member.Attributes.Contains(DesignerSerializationVisibilityAttribute.Content) && CanRepositionEvent(index, e))
                    {
                        _events.RemoveAt(index);
                        _events.Add(item);
                    }
                }
            }

            /// <summary>
            /// Opens a change event with the component's state before the change. Unnamed
            /// components are skipped, and a repeat change to the same member keeps only the first
            /// before state unless the member's visibility is Content.
            /// </summary>
            public override void ComponentChanging(ComponentChangingEventArgs e)
            {
                // Changes during an add are ignored, because the add event already covers the new
                // component.
                if (_ignoreAddingList != null && _ignoreAddingList.Contains<object>(e.Component))
                    return;
                _changeEvents ??= new List<ComponentChangeEvent>();
                // The change list is created before this check, so unnamed components still leave
                // an empty list behind.
                if (UndoEngine.GetName(e.Component, false) == null)
                    return;
                var alreadyRecorded = false;
                ComponentChangeEvent changeEvent;
                for (var index = 0; index < _changeEvents.Count; ++index)
                {
                    changeEvent = _changeEvents[index];
                    if (changeEvent.OpenComponent == e.Component && changeEvent.ContainsChange(e.Member))
                    {
                        alreadyRecorded = true;
                        break;
                    }
                }

                // A recorded event with a null member covers every member, so any later change to
                // that component counts as recorded. Content members are exempt and always get a
                // fresh event.
                if (alreadyRecorded && (e.Member?.Attributes == null || !e.Member.Attributes.Contains(DesignerSerializationVisibilityAttribute.Content)))
                    return;
                changeEvent = null;
                var serializeBeforeState = true;
                // A component added in this unit has no earlier state to restore, so only its
                // after state is captured.
                if (_ignoreAddedList != null && _ignoreAddedList.Contains<object>(e.Component))
                    serializeBeforeState = false;
                if (e.Component is IComponent component && component.Site != null)
                    changeEvent = new ComponentChangeEvent(UndoEngine, e, serializeBeforeState);
                else if (e.Component != null)
                {
                    // For an unsited object, such as a value inside a component, the change is
                    // recorded against its owning component with a null member, which serializes
                    // the whole owner.
                    if (GetService(typeof(IReferenceService)) is IReferenceService service)
                    {
                        var owner = service.GetComponent(e.Component);
                        if (owner != null)
                            changeEvent = new ComponentChangeEvent(UndoEngine, new ComponentChangingEventArgs(owner, null), serializeBeforeState);
                    }
                }

                if (changeEvent == null)
                    return;
                AddEvent(changeEvent);
                _changeEvents.Add(changeEvent);
            }

            /// <summary>
            /// On a removal, commits the matching remove event and may move it after the trailing
            /// change events, as the comment inside explains.
            /// </summary>
            public override void ComponentRemoved(ComponentEventArgs e)
            {
                if (_events == null || e == null)
                    return;
                ComponentChangeEvent lastChange = null;
                var lastChangeIndex = -1;
                for (var index = _events.Count - 1; index >= 0; --index)
                {
                    // lastChange and lastChangeIndex settle on the highest-indexed change event. If the
                    // matching add/remove event is reached first, lastChange stays null and
                    // nothing moves.
                    if (lastChange == null)
                    {
                        lastChange = _events[index] as ComponentChangeEvent;
                        lastChangeIndex = index;
                    }
                    if (_events[index] is ComponentAddRemoveEvent addRemoveEvent && addRemoveEvent.OpenComponent == e.Component)
                    {
                        addRemoveEvent.Commit();
                        // A remove event followed only by change events up to the last change is
                        // moved just after that change, so in reverse replay the component is
                        // recreated before those changes are restored. With [Remove, C1, C2], lastChangeIndex
                        // is 2 and the list becomes [C1, C2, Remove].
                        if (index != _events.Count - 1 && lastChange != null)
                        {
                            var onlyChangesBetween = true;
                            for (var index2 = index + 1; index2 < lastChangeIndex; ++index2)
                            {
                                if (!(_events[index2] is ComponentChangeEvent))
                                {
                                    onlyChangesBetween = false;
                                    break;
                                }
                            }
                            if (onlyChangesBetween)
                            {
                                _events.RemoveAt(index);
                                _events.Insert(lastChangeIndex, addRemoveEvent);
                            }
                        }

                        break;
                    }
                }
            }

            /// <summary>
            /// Serializes the component before it goes, so undo can rebuild it. Nested-container
            /// components are not tracked.
            /// </summary>
            public override void ComponentRemoving(ComponentEventArgs e)
            {
                if (!(e.Component.Site?.Container is INestedContainer))
                {
                    _removeEvents ??= new List<ComponentAddRemoveEvent>();
                    // If serialization throws TargetInvocationException, the removal is simply not
                    // recorded, and this unit cannot restore the component.
                    try
                    {
                        var removeEvent = new ComponentAddRemoveEvent(UndoEngine, e.Component, false);
                        AddEvent(removeEvent);
                        _removeEvents.Add(removeEvent);
                    }
                    catch (TargetInvocationException)
                    {
                    }
                }
            }

            /// <summary>
            /// Records only the two names; replay finds the component under its current name.
            /// </summary>
            public override void ComponentRename(ComponentRenameEventArgs e)
            {
                AddEvent(new ComponentRenameEvent(e.OldName, e.NewName));
            }

            public override string ToString()
            {
                return Name;
            }

            /// <summary>
            /// Replays the events in the direction given by _reverse, then restores the selection
            /// captured at creation. The direction flips even when there are no events.
            /// </summary>
            protected override void UndoCore()
            {
                if (_events != null)
                {
                    // Backward pass (undo). Consecutive side-effect events, which are change
                    // events, are batched: each captures its after state in BeforeUndo before any
                    // of them is restored. With [Add, C1, C2], C2 and C1 save state and are undone
                    // together, then Add is undone alone.
                    if (_reverse)
                    {
                        var index1 = _events.Count - 1;
                        while (index1 >= 0)
                        {
                            var index2 = index1;
                            // Extends the batch down while events report side effects. An event
                            // without them forms a batch of one, so index2 stays index1.
                            for (var index3 = index1; index3 >= 0 && _events[index3].CausesSideEffects; --index3)
                                index2 = index3;
                            // All after states are captured first, so no restore in the batch can
                            // alter a state that has not been saved yet.
                            for (var index3 = index1; index3 >= index2; --index3)
                                _events[index3].BeforeUndo(UndoEngine);
                            for (var index3 = index1; index3 >= index2; --index3)
                                _events[index3].Undo(UndoEngine);
                            index1 = index2 - 1;
                        }
                    }
                    else
                    {
                        var count = _events.Count;
                        var index1 = 0;
                        while (index1 < count)
                        {
                            var index2 = index1;
                            for (var index3 = index1; index3 < count && _events[index3].CausesSideEffects; ++index3)
                                index2 = index3;
                            for (var index3 = index1; index3 <= index2; ++index3)
                                _events[index3].BeforeUndo(UndoEngine);
                            for (var index3 = index1; index3 <= index2; ++index3)
                                _events[index3].Undo(UndoEngine);
                            index1 = index2 + 1;
                        }
                    }

                    // Components are looked up by name in their recorded containers, since undo
                    // may have recreated them as new instances. Names that no longer resolve are
                    // left out of the new selection.
                    if (_lastSelection != null && UndoEngine._selectionService != null)
                    {
                        var components = new List<IComponent>(_lastSelection.Count);
                        foreach (KeyValuePair<string, IContainer> kvp in _lastSelection)
                        {
                            var component = kvp.Value.Components[kvp.Key];
                            if (component != null)
                            {
                                components.Add(component);
                            }
                        }

                        UndoEngine._selectionService.SetSelectedComponents(components, SelectionTypes.Replace);
                    }
                }
                // The next call on this unit goes the other way, which is how DoRedo reuses Undo.
                _reverse = !_reverse;
            }

            /// <summary>
            /// Records a component's creation or removal. It serializes the component when the
            /// event is created and alternates between recreating and destroying it on each Undo.
            /// </summary>
            internal sealed class ComponentAddRemoveEvent : UndoEventBase
            {
                private readonly object _serializedData;
                private readonly string _componentName;

                internal bool Committed { get; private set; }

                internal IComponent OpenComponent { get; }

                internal bool NextUndoAdds { get; private set; }

                /// <summary>
                /// A remove event (add false) starts with NextUndoAdds true, because undoing a
                /// removal recreates the component; an add event starts the other way round. The
                /// component is serialized in both cases.
                /// </summary>
                public ComponentAddRemoveEvent(DesignerUndoEngine engine, IComponent component, bool add)
                {
                    _componentName = component.Site.Name;
                    NextUndoAdds = !add;
                    OpenComponent = component;
                    // Report controls are stored as layout XML together with their position in the
                    // parent section, so undo can reinsert them in the same slot.
                    if (component is ARControl { } persistControl)
                    {
                        SectionReportModel.Section section = persistControl.Parent as SectionReportModel.Section;
                        // The index is found by matching names, and is -1 when the control has no
                        // Section parent or no match.
                        var index = section?.Controls?.Cast<ARControl>().ToList().FindIndex(c => persistControl.Name == c.Name) ?? -1;
                        _serializedData = new SerializedControlData(SerializeArControl(persistControl), component, index);
                    }
                    else if (component is Parameter parameter && !string.IsNullOrEmpty(parameter.Key))
                    {
                        var xmlElement = new XmlDocument().CreateElement("Parameter");
                        parameter.WriteXml(xmlElement);
                        _serializedData = xmlElement;
                    }
                    else if (component is Field field)
                    {
                        var xmlElement = new XmlDocument().CreateElement("Field");
                        field.WriteXml(xmlElement);
                        _serializedData = xmlElement;
                    }
                    else
                    {
                        // Components with no report-model handling are captured by the designer
                        // serialization service. Parameters with an empty key also land here.
                        using var store = engine._serializationService.CreateStore();
                        engine._serializationService.Serialize(store, component);
                        _serializedData = store;
                    }

                    // Add events start committed; remove events become committed only through
                    // Commit.
                    Committed = add;
                }

                internal void Commit()
                {
                    if (Committed)
                        return;
                    Committed = true;
                }

                /// <summary>
                /// Either rebuilds the component from the stored data or destroys it by its
                /// recorded name, then flips NextUndoAdds so the next call does the opposite.
                /// </summary>
                public override void Undo(UndoEngine engine)
                {
                    var uiServiceProvider = (DesignerUndoEngine)engine;
                    if (NextUndoAdds)
                    {
                        if (_serializedData is SerializedControlData apControl)
                        {
                            // The section name comes from the stored component's parent when that
                            // parent is a Section. Otherwise DeserializeArControl reads it from
                            // the document.
                            DeserializeArControl(uiServiceProvider._host.RootComponent as SectionReport, apControl.Doc, (apControl.Component as ARControl)?.Parent is Section section ? section.Name : null,
                                (s, c) =>
                                {
                                    // A stored index of -1 appends the control to the end of the
                                    // section.
                                    if (apControl.Index >= 0)
                                        s.Controls.Insert(apControl.Index, c);
                                    else
                                        s.Controls.Add(c);
                                });
                        }
                        else if (_serializedData is XmlElement xmlElement)
                        {
                            if (xmlElement.Name == "Parameter")
                            {
                                var parameter = new Parameter();
                                parameter.ReadXml(xmlElement);
                                (uiServiceProvider._host.RootComponent as SectionReport).Parameters.Add(parameter);
                            }
                            else if (xmlElement.Name == "Field")
                            {
                                var field = new Field();
                                field.ReadXml(xmlElement);
                                (uiServiceProvider._host.RootComponent as SectionReport).CalculatedFields.Add(field);
                            }
                        }
                        else
                        {
                            // The store is restored into the host container, which recreates the
                            // component there.
                            uiServiceProvider._serializationService.DeserializeTo((SerializationStore)_serializedData, uiServiceProvider._host.Container);
                        }
                    }
                    else
                    {
                        // The component is found by name, so a recreated instance is destroyed
                        // too; nothing happens if no component has that name.
                        var component = uiServiceProvider._host.Container.Components[_componentName];
                        if (component != null)
                        {
                            uiServiceProvider._host.DestroyComponent(component);
                        }
                    }

                    NextUndoAdds = !NextUndoAdds;
                }

                /// <summary>
                /// Holds a control's layout XML, the original component and its index in the parent
                /// section.
                /// </summary>
                internal class SerializedControlData
                {
                    public readonly XmlDocument Doc;
                    public readonly IComponent Component;
                    public readonly int Index;

                    public SerializedControlData(XmlDocument doc, IComponent component, int index)
                    {
                        Doc = doc;
                        Component = component;
                        Index = index;
                    }
                }
            }

            /// <summary>
            /// Records one component change as serialized before and after states. Each Undo
            /// restores the before state and then swaps the two, so alternating calls undo and redo
            /// the change.
            /// </summary>
            internal sealed class ComponentChangeEvent : UndoEventBase
            {
                private readonly string _componentName;
                private readonly MemberDescriptor _member;
                private object _before;
                private object _after;
                private bool _savedAfterState;

                /// <summary>
                /// Builds fresh arguments from the open component and member. After Commit the
                /// component is null, so matching against this no longer succeeds.
                /// </summary>
                public ComponentChangingEventArgs ComponentChangingEventArgs => new ComponentChangingEventArgs(OpenComponent, _member);

                /// <summary>
                /// Marks change events for batching in UndoCore, so a run of them saves its after
                /// states before any is restored.
                /// </summary>
                public override bool CausesSideEffects => true;

                /// <summary>
                /// A change is open until Commit clears the component reference.
                /// </summary>
                public bool Committed => OpenComponent == null;

                public object OpenComponent { get; private set; }

                /// <summary>
                /// The name is taken with generateNew true so SaveAfterState can find the component
                /// again. The before state is skipped for components added in the same unit.
                /// </summary>
                public ComponentChangeEvent(UndoEngine engine, ComponentChangingEventArgs e, bool serializeBeforeState)
                {
                    var designerEngine = (DesignerUndoEngine)engine;
                    _componentName = designerEngine.GetName(e.Component, true);

                    OpenComponent = e.Component;
                    _member = e.Member;

                    if (serializeBeforeState)
                    {
                        _before = Serialize(engine, OpenComponent, _member);
                    }
                }

                /// <summary>
                /// The after state is captured lazily, once, on the first undo, because the change
                /// is complete only when the unit is replayed.
                /// </summary>
                public override void BeforeUndo(UndoEngine engine)
                {
                    if (_savedAfterState)
                        return;
                    _savedAfterState = true;
                    SaveAfterState(engine);
                }

                /// <summary>
                /// A recorded null member covers the whole component and so matches any member;
                /// otherwise a null query never matches and descriptors are compared with Equals.
                /// </summary>
                public bool ContainsChange(MemberDescriptor desc)
                {
                    if (_member == null)
                        return true;
                    if (desc == null)
                        return false;
                    return desc.Equals(_member);
                }

                public void Commit()
                {
                    if (Committed)
                        return;
                    OpenComponent = null;
                }

                /// <summary>
                /// Finds the component by its stored name through the reference service or the host
                /// container, so the after state is taken from the live instance. If nothing
                /// resolves, _after stays null.
                /// </summary>
                private void SaveAfterState(UndoEngine engine)
                {
                    object refComponent = null;
                    var designerEngine = (DesignerUndoEngine)engine;
                    if (designerEngine._referencerService != null)
                    {
                        refComponent = designerEngine._referencerService.GetReference(_componentName);
                    }
                    else if (designerEngine._host != null)
                    {
                        refComponent = designerEngine._host.Container.Components[_componentName];
                    }

                    if (refComponent != null)
                    {
                        _after = Serialize(engine, refComponent, _member);
                    }
                }

                /// <summary>
                /// Picks a serialized form by component type: layout XML for report controls, keyed
                /// parameters, calculated fields and settable report properties, and otherwise a
                /// serialization store. Undo tells these apart by the object type.
                /// </summary>
                private static object Serialize(UndoEngine engine, object component, MemberDescriptor member)
                {
                    if (component is ARControl control)
                    {
                        return SerializeArControl(control);
                    }

                    if (component is Parameter parameter)
                    {
                        var doc = new XmlDocument();
                        var root = doc.CreateElement("ActiveReportsLayout");
                        var att = doc.CreateAttribute("DocumentName");
                        att.Value = "Parameters";
                        root.Attributes.Append(att);
                        doc.AppendChild(root);
                        var parameters = doc.CreateElement("Parameters");
                        root.AppendChild(parameters);
                        var parameterElem = doc.CreateElement("Parameter");
                        parameters.AppendChild(parameterElem);
                        // A parameter with an empty key does not return here, and continues to the
                        // later checks.
                        if (!string.IsNullOrEmpty(parameter.Key))
                        {
                            parameter.WriteXml(parameterElem);
                            return doc;
                        }
                    }

                    if (component is Field field)
                    {
                        var doc = new XmlDocument();
                        var root = doc.CreateElement("ActiveReportsLayout");
                        var att = doc.CreateAttribute("DocumentName");
                        att.Value = "CalculatedFields";
                        root.Attributes.Append(att);
                        doc.AppendChild(root);
                        var calculatedFields = doc.CreateElement("CalculatedFields");
                        root.AppendChild(calculatedFields);
                        var fieldElem = doc.CreateElement("Field");
                        calculatedFields.AppendChild(fieldElem);
                        field.WriteXml(fieldElem);
                        return doc;
                    }

                    // A report-level property change saves the whole layout, then strips its
                    // Sections node so only report-wide settings remain. The property name is
                    // stored as DocumentName so Undo knows which property to copy back.
                    if (component is SectionReport report && member != null)
                    {
                        var prop = report.GetType().GetProperty(member.Name);
                        // The Name property and read-only properties skip this branch and use the
                        // serialization store.
                        if (prop != null && prop.SetMethod != null && prop.Name != "Name")
                        {
                            var sb = new StringBuilder();
                            using (XmlWriter writer = XmlWriter.Create(sb))
                            {
                                report.SaveLayout(writer);
                            }

                            var doc = new XmlDocument();
                            var xmlReaderSettings = new XmlReaderSettings();
                            // DTDs are rejected and no resolver is set while the saved layout is
                            // reparsed.
                            xmlReaderSettings.DtdProcessing = DtdProcessing.Prohibit;
                            xmlReaderSettings.XmlResolver = null;
                            using (var stringReader = new StringReader(sb.ToString()))
                            using (var reader = XmlReader.Create(stringReader, xmlReaderSettings))
                            {
                                doc.Load(reader);
                            }
                            var xmlNode = doc.SelectNodes("ActiveReportsLayout/Sections")?.Cast<XmlNode>().FirstOrDefault();
                            xmlNode.ParentNode.RemoveChild(xmlNode);
                            var attribute = doc.CreateAttribute("DocumentName");
                            attribute.Value = member.Name;
                            doc.SelectNodes("ActiveReportsLayout")?.Cast<XmlNode>().FirstOrDefault()?.Attributes?.Append(attribute);
                            return doc;
                        }
                    }

                    // A member not marked Hidden is serialized on its own; a null or Hidden member
                    // causes the whole component to be serialized.
                    var designerEngine = (DesignerUndoEngine)engine;
                    using var store = designerEngine._serializationService.CreateStore();
                    if (member != null && !member.Attributes.Contains(DesignerSerializationVisibilityAttribute.Hidden))
                    {
                        designerEngine._serializationService.SerializeMemberAbsolute(store, component, member);
                    }
                    else
                    {
                        designerEngine._serializationService.SerializeAbsolute(store, component);
                    }

                    return store;
                }

                /// <summary>
                /// Restores the before state in place, then swaps the before and after states. The
                /// swap also happens when nothing was restored.
                /// </summary>
                public override void Undo(UndoEngine engine)
                {
                    var designerEngine = (DesignerUndoEngine)engine;
                    if (_before != null && designerEngine._host != null)
                    {
                        if (_before is XmlDocument xmlDoc)
                        {
                            // A control snapshot is first tried as a control: its XML is copied
                            // into the existing control with the same name, so the live instance
                            // is updated rather than replaced.
                            bool isArControl = DeserializeArControl(designerEngine._host.RootComponent as SectionReport, xmlDoc, null, (s, c) =>
                            {
                                var control = s.Controls.Cast<ARControl>().ToList().FindIndex(arc => arc.Name == c.Name);
                                if (control >= 0)
                                {
                                    var doc = new XmlDocument();
                                    var xmlControl = doc.CreateElement("Control");
                                    if (((IPersistControl)c).WriteXml(xmlControl))
                                    {
                                        ((IPersistControl)s.Controls[control]).ReadXml(xmlControl);
                                    }
                                }
                            });

                            // Any other XML snapshot is loaded into a temporary report, and its
                            // report.Document.Name, matched against the DocumentName values that
                            // Serialize writes, selects what to copy.
                            if (!isArControl)
                            {
                                SectionReport report = new SectionReport();
                                var xmlReaderSettings = new XmlReaderSettings();
                                xmlReaderSettings.DtdProcessing = DtdProcessing.Prohibit;
                                xmlReaderSettings.XmlResolver = null;
                                xmlReaderSettings.CloseInput = false;
                                using (var xmlReader = XmlReader.Create(new StringReader(xmlDoc.OuterXml), xmlReaderSettings))
                                {
                                    report.LoadLayout(xmlReader);
                                }

                                var currentReport = designerEngine._host.RootComponent as SectionReport;
                                if (report.Document.Name == "Parameters")
                                {
                                    // Parameters are merged by Key in two passes. With current [A,
                                    // B, C] and snapshot [A, C, D], B is removed, A and C get
                                    // their values copied, and D is inserted at index 2, giving
                                    // [A, C, D].
                                    var index = 0;
                                    while (index < currentReport.Parameters.Count)
                                    {
                                        Parameter parameter = currentReport.Parameters[index];
                                        if (!report.Parameters.Cast<Parameter>().Any(p => p.Key == parameter.Key))
                                        {
                                            currentReport.Parameters.RemoveAt(index);
                                        }
                                        else
                                        {
                                            index++;
                                        }
                                    }

                                    // A missing parameter is inserted at its snapshot index, which
                                    // keeps the snapshot order.
                                    for (var i = 0; i < report.Parameters.Count; i++)
                                    {
                                        Parameter parameter = report.Parameters[i];
                                        if (!currentReport.Parameters.Cast<Parameter>().Any(p => p.Key == parameter.Key))
                                        {
                                            currentReport.Parameters.Insert(i, parameter);
                                        }
                                        else
                                        {
                                            currentReport.Parameters[parameter.Key].DefaultValue = parameter.DefaultValue;
                                            currentReport.Parameters[parameter.Key].DisplayFormat = parameter.DisplayFormat;
                                            currentReport.Parameters[parameter.Key].Prompt = parameter.Prompt;
                                            currentReport.Parameters[parameter.Key].PromptUser = parameter.PromptUser;
                                            currentReport.Parameters[parameter.Key].Type = parameter.Type;
                                        }
                                    }
                                }
                                else if (report.Document.Name == "CalculatedFields")
                                {
                                    // Calculated fields are merged by Name in the same two passes,
                                    // copying Formula, FieldType and DefaultValue into existing
                                    // fields.
                                    var index = 0;
                                    while (index < currentReport.CalculatedFields.Count)
                                    {
                                        Field field = currentReport.CalculatedFields[index];
                                        if (!report.CalculatedFields.Cast<Field>().Any(f => f.Name == field.Name))
                                        {
                                            currentReport.CalculatedFields.RemoveAt(index);
                                        }
                                        else
                                        {
                                            index++;
                                        }
                                    }

                                    for (var i = 0; i < report.CalculatedFields.Count; i++)
                                    {
                                        Field field = report.CalculatedFields[i];
                                        if (!currentReport.CalculatedFields.Cast<Field>().Any(f => f.Name == field.Name))
                                        {
                                            currentReport.CalculatedFields.Insert(i, field);
                                        }
                                        else
                                        {
                                            currentReport.CalculatedFields[field.Name].Formula = field.Formula;
                                            currentReport.CalculatedFields[field.Name].FieldType = field.FieldType;
                                            currentReport.CalculatedFields[field.Name].DefaultValue = field.DefaultValue;
                                        }
                                    }

                                }
                                else if (report.Document.Name == "StyleSheet")
                                {
                                    // Styles are matched between the current style name and the
                                    // snapshot rule's ClassName.
                                    var index = 0;
                                    while (index < currentReport.StyleSheet.Count)
                                    {
                                        Style style = currentReport.StyleSheet[index];
                                        if (!report.StyleSheet.Cast<MivoVia.StyleSheetRule>().Any(s => s.ClassName == style.Name))
                                        {
                                            currentReport.StyleSheet.RemoveAt(index);
                                        }
                                        else
                                        {
                                            index++;
                                        }
                                    }

                                    for (var i = 0; i < report.StyleSheet.Count; i++)
                                    {
                                        var style = report.StyleSheet.Cast<MivoVia.StyleSheetRule>().Skip(i).First();
                                        if (!currentReport.StyleSheet.Cast<MivoVia.StyleSheetRule>().Any(s => s.ClassName == style.ClassName))
                                        {
                                            currentReport.StyleSheet.Insert(i, style);
                                        }
                                        else
                                        {
                                            // An existing style takes its value from the snapshot
                                            // rule's CSS text.
                                            currentReport.StyleSheet[style.ClassName].Value = style.CSSText;
                                        }
                                    }
                                }
                                else
                                {
                                    // For a report property, the value is copied by reflection
                                    // from the temporary report, using the property name stored in
                                    // DocumentName.
                                    var prop = currentReport.GetType().GetProperty(report.Document.Name);
                                    if (prop != null && prop.SetMethod != null)
                                    {
                                        prop.SetValue(currentReport, prop.GetValue(report));
                                    }
                                }
                            }
                        }
                        else
                        {
                            designerEngine._serializationService.DeserializeTo((SerializationStore)_before, designerEngine._host.Container);
                        }
                    }

                    // Swapping the states makes the next call reapply the state that was current
                    // before this one.
                    var before = _before;
                    var after = _after;
                    _after = before;
                    _before = after;
                }
            }

            /// <summary>
            /// Records a rename by old and new name and reverses it on each Undo by swapping the
            /// two.
            /// </summary>
            internal sealed class ComponentRenameEvent : UndoEventBase
            {
                private string _before;
                private string _after;

                public ComponentRenameEvent(string before, string after)
                {
                    _before = before;
                    _after = after;
                }

                /// <summary>
                /// Looks the component up by its current name. If it is not found, nothing changes
                /// and the names are not swapped.
                /// </summary>
                public override void Undo(UndoEngine engine)
                {
                    var designerEngine = (DesignerUndoEngine)engine;
                    var renamedComponent = designerEngine._host.Container.Components[_after];
                    if (renamedComponent != null)
                    {
                        // A changing notification is raised before the site is renamed.
                        designerEngine._componentChangeService.OnComponentChanging(renamedComponent, null);
                        renamedComponent.Site.Name = _before;
                        var oldBefore = _before;
                        var oldAfter = _after;
                        _after = oldBefore;
                        _before = oldAfter;
                    }
                }
            }

            /// <summary>
            /// Base for recorded events. Undo replays an event and flips its direction, and
            /// BeforeUndo lets an event capture state before its batch runs.
            /// </summary>
            internal abstract class UndoEventBase
            {
                public abstract void Undo(UndoEngine engine);

                /// <summary>
                /// Only events that return true are batched together in UndoCore.
                /// </summary>
                public virtual bool CausesSideEffects => false;

                public virtual void BeforeUndo(UndoEngine engine)
                {
                }
            }
        }
    }
}
