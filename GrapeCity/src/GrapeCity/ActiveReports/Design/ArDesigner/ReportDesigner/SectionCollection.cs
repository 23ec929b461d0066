/*
 * Presents a report's sections to the designer as an IList. Reads go straight to
 * SectionReport.Sections. Each mutating call is wrapped in OnComponentChanging and
 * OnComponentChanged on the report's Sections property descriptor, so change-service listeners see
 * the edit. The ComponentChangeService getter resolves both that descriptor and the service. Every
 * mutator reads the getter before notifying, so _pdSections is set before it is passed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.SectionReportModel;


namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner {
  internal sealed class SectionCollection : IList {
    private readonly SectionReport _rpt;
    /// <summary>
    /// Stays null until ComponentChangeService is first read.
    /// </summary>
    private PropertyDescriptor _pdSections;
    private IComponentChangeService _componentChangeService;

    internal SectionCollection(SectionReport rpt) {
      _rpt = rpt;
    }

    internal IComponentChangeService ComponentChangeService {
      get {
        // While the site yields no change service, this lookup reruns on each access and re-reads
        // the descriptor too.
        if (_componentChangeService == null) {
          _pdSections = TypeDescriptor.GetProperties(_rpt)["Sections"];
          IComponent comp = _rpt;
          if (comp != null)
            _componentChangeService = comp.Site.GetService(typeof (IComponentChangeService)) as IComponentChangeService;
        }

        return _componentChangeService;
      }
    }

    public void InsertReportHF() {
      IComponentChangeService ic = ComponentChangeService;

      if (ic != null) {
        // Changing is signalled before the edit and Changed after it, with null old and new
        // values. Without a service, the edit goes ahead with no notification.
        ic.OnComponentChanging(_rpt, _pdSections);
      }

      _rpt.Sections.InsertReportHF();

      if (ic != null) {
        ic.OnComponentChanged(_rpt, _pdSections, null, null);
      }
    }

    public void Remove(int index) {
      IComponentChangeService ic = ComponentChangeService;

      if (ic != null) {
        ic.OnComponentChanging(_rpt, _pdSections);
      }

      Sections s = _rpt.Sections;
      s.Remove(index);

      if (ic != null) {
        ic.OnComponentChanged(_rpt, _pdSections, null, null);
      }
    }

    #region IList

    public bool IsSynchronized => false;

    public int Count => _rpt.Sections.Count;

    public void CopyTo(Array dest, int index)  {
      ICollection sections = _rpt.Sections;
      // The null-conditional call copies nothing when Sections is null.
      sections?.CopyTo(dest, index);
    }

    public object SyncRoot => null;

    public IEnumerator GetEnumerator() {
      return _rpt.Sections.GetEnumerator();
    }

    public bool IsReadOnly => false;

    public object this[int index]  {
      get {
        return _rpt.Sections[index];
      }
      // Assignments through the indexer are ignored, so sections cannot be replaced by index.
      set {}
    }

    public void RemoveAt(int index) {
      IComponentChangeService ic = ComponentChangeService;

      if (ic != null) {
        ic.OnComponentChanging(_rpt, _pdSections);
      }

      Sections s = _rpt.Sections;
      s.RemoveAt(index);

      if (ic != null) {
        ic.OnComponentChanged(_rpt, _pdSections, null, null);
      }
    }

    void IList.Insert(int index, object value) {
      IComponentChangeService ic = ComponentChangeService;

      if (ic != null) {
        ic.OnComponentChanging(_rpt, _pdSections);
      }

      Sections s = _rpt.Sections;
      // The as cast turns a value that is not a Section into null before it reaches Sections.
      s.Insert(index, value as Section);

      if (ic != null) {
        ic.OnComponentChanged(_rpt, _pdSections, null, null);
      }
    }

    void IList.Remove(object value) {
      IComponentChangeService ic = ComponentChangeService;

      if (ic != null) {
        ic.OnComponentChanging(_rpt, _pdSections);
      }

      Sections s = _rpt.Sections;
      s.Remove(value as Section);

      if (ic != null) {
        ic.OnComponentChanged(_rpt, _pdSections, null, null);
      }
    }

    public bool Contains(object value) {
      // A value that is not a Section is looked up as null.
      return _rpt.Sections.Contains(value as Section);
    }

    public void Clear() {
      IComponentChangeService ic = ComponentChangeService;

      if (ic != null) {
        ic.OnComponentChanging(_rpt, _pdSections);
      }

      _rpt.Sections.Clear();

      if (ic != null) {
        ic.OnComponentChanged(_rpt, _pdSections, null, null);
      }
    }

    public int IndexOf(object value) {
      return _rpt.Sections.IndexOf(value as Section);
    }

    int IList.Add(object value) {
      IComponentChangeService ic = ComponentChangeService;

      if (ic != null) {
        ic.OnComponentChanging(_rpt, _pdSections);
      }

      Sections s = _rpt.Sections;
      int result = s.Add(value as Section);

      if (ic != null) {
        ic.OnComponentChanged(_rpt, _pdSections, null, null);
      }

      // Returns the index from Sections.Add only after the Changed notification.
      return result;
    }

    public bool IsFixedSize => false;

    #endregion IList
  }
}
