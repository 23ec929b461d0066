/*
 * Holds the per-workbook state that BIFF record serializers share while reading or writing: the
 * Workbook3, position tables for bound sheets and sheets, the shared-string list with its
 * positions and count, a window number and the external link table. The state object is chosen in
 * the constructor. A context built from another WorkbookContext gets a proxy that forwards every
 * read to that context, so nested contexts share one set of collections and counters. Any other
 * context owns fresh, empty ones.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal class WorkbookContext : RecordContext
  {
    private WorkbookContext.WorkbookStateBase state;

    public WorkbookContext(RecordContext context)
      : base(context)
    {
      if (context is WorkbookContext)
        this.state = new WorkbookContext.ProxyWorkbookState((WorkbookContext) context);
      else
        this.state = new WorkbookContext.OwnWorkbookState();
    }

    /// <summary>
    /// Storage is the workbook's Styles, so Workbook must be set before Storage is used.
    /// </summary>
    public override RecordStore Storage => this.Workbook.Styles;

    public Workbook3 Workbook
    {
      get => this.state.Workbook;
      set => this.state.Workbook = value;
    }

    public IDictionary BoundSheetPositions => this.state.BoundSheetPositions;

    public IDictionary SheetPositions => this.state.SheetPositions;

    public StringCollection Sst => this.state.Sst;

    public IList StringPositions => this.state.StringPositions;

    /// <summary>
    /// Unlike Workbook, WindowNumber and ExternalData, StringsCount can also be assigned through a
    /// proxy; the value lands in the context that owns the state.
    /// </summary>
    public uint StringsCount
    {
      get => this.state.StringsCount;
      set => this.state.StringsCount = value;
    }

    public int WindowNumber
    {
      get => this.state.WindowNumber;
      set => this.state.WindowNumber = value;
    }

    internal LinkTableBase ExternalData
    {
      get => this.state.BiffExternalData;
      set => this.state.BiffExternalData = value;
    }

    private abstract class WorkbookStateBase
    {
      public abstract Workbook3 Workbook { get; set; }

      public abstract IDictionary BoundSheetPositions { get; }

      public abstract StringCollection Sst { get; }

      public abstract IList StringPositions { get; }

      public abstract uint StringsCount { get; set; }

      public abstract IDictionary SheetPositions { get; }

      public abstract int WindowNumber { get; set; }

      public abstract LinkTableBase BiffExternalData { get; set; }
    }

    /// <summary>
    /// Starts with empty collections, no workbook, a string count of 0 and a WindowNumber of -1.
    /// </summary>
    private class OwnWorkbookState : WorkbookContext.WorkbookStateBase
    {
      private Hashtable boundSheetPositions = new Hashtable();
      private Hashtable sheetPositions = new Hashtable();
      private StringCollection sst = new StringCollection();
      private ArrayList stringPositions = new ArrayList();
      private Workbook3 workbook;
      private uint stringsCount;
      private int windowNumber = -1;
      private LinkTableBase externalData;

      public override Workbook3 Workbook
      {
        get => this.workbook;
        set => this.workbook = value;
      }

      public override IDictionary BoundSheetPositions => (IDictionary) this.boundSheetPositions;

      public override IDictionary SheetPositions => (IDictionary) this.sheetPositions;

      public override StringCollection Sst => this.sst;

      public override IList StringPositions => (IList) this.stringPositions;

      public override uint StringsCount
      {
        get => this.stringsCount;
        set => this.stringsCount = value;
      }

      public override int WindowNumber
      {
        get => this.windowNumber;
        set => this.windowNumber = value;
      }

      public override LinkTableBase BiffExternalData
      {
        get => this.externalData;
        set => this.externalData = value;
      }
    }

    /// <summary>
    /// Reads go through the owner's public members, so a chain of nested contexts ends at the one
    /// with real state. Assigning Workbook, WindowNumber or BiffExternalData throws
    /// NotSupportedException, so they must be set on the owning context.
    /// </summary>
    private class ProxyWorkbookState : WorkbookContext.WorkbookStateBase
    {
      private WorkbookContext owner;

      public ProxyWorkbookState(WorkbookContext wbc) => this.owner = wbc;

      public override Workbook3 Workbook
      {
        get => this.owner.Workbook;
        set => throw new NotSupportedException(string.Format((IFormatProvider) CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), (object) 122, (object) "Invalid usage of Workbook property in proxy Workbook Context"));
      }

      /// <summary>
      /// The owner's collection instances are returned, so anything added through a nested context
      /// is seen by all of them.
      /// </summary>
      public override IDictionary BoundSheetPositions => this.owner.BoundSheetPositions;

      public override IDictionary SheetPositions => this.owner.SheetPositions;

      public override StringCollection Sst => this.owner.Sst;

      public override IList StringPositions => this.owner.StringPositions;

      public override uint StringsCount
      {
        get => this.owner.StringsCount;
        set => this.owner.StringsCount = value;
      }

      public override int WindowNumber
      {
        get => this.owner.WindowNumber;
        set => throw new NotSupportedException(string.Format((IFormatProvider) CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), (object) 123, (object) "Invalid usage of WindowNumber property in proxy Workbook Context"));
      }

      public override LinkTableBase BiffExternalData
      {
        get => this.owner.ExternalData;
        set => throw new NotSupportedException(string.Format((IFormatProvider) CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), (object) 122, (object) "Invalid usage of BiffExternalData property in proxy Workbook Context"));
      }
    }
  }
}
