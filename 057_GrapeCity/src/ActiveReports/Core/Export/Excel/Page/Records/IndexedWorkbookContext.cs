/*
 * Adds two integer indexes to WorkbookContext so one record serializer can run once per item, with
 * the caller setting Index before each write. The indexes live in a state object chosen at
 * construction. A context built from another IndexedWorkbookContext gets a proxy that reads the
 * outer context's values and throws NotSupportedException on assignment. Any other context owns
 * its own pair, both starting at -1.
 */
using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
  internal class IndexedWorkbookContext : WorkbookContext
  {
    private IndexedWorkbookContext.IndexStateBase indexState;

    public IndexedWorkbookContext(RecordContext context)
      : base(context)
    {
      if (context is IndexedWorkbookContext)
        this.indexState = new IndexedWorkbookContext.ProxyIndexState((IndexedWorkbookContext) context);
      else
        this.indexState = new IndexedWorkbookContext.OwnIndexState();
    }

    public int Index
    {
      get => this.indexState.Index;
      set => this.indexState.Index = value;
    }

    public int Index2
    {
      get => this.indexState.Index2;
      set => this.indexState.Index2 = value;
    }

    private abstract class IndexStateBase
    {
      public abstract int Index { get; set; }

      public abstract int Index2 { get; set; }
    }

    private class OwnIndexState : IndexedWorkbookContext.IndexStateBase
    {
      private int index = -1;
      private int index2 = -1;

      public override int Index
      {
        get => this.index;
        set => this.index = value;
      }

      public override int Index2
      {
        get => this.index2;
        set => this.index2 = value;
      }
    }

    /// <summary>
    /// Reads pass through the owner's public properties, so a chain of nested contexts resolves to
    /// the one with its own state.
    /// </summary>
    private class ProxyIndexState : IndexedWorkbookContext.IndexStateBase
    {
      private IndexedWorkbookContext owner;

      public ProxyIndexState(IndexedWorkbookContext wbiic) => this.owner = wbiic;

      public override int Index
      {
        get => this.owner.Index;
        set => throw new NotSupportedException(string.Format((IFormatProvider) CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), (object) 125, (object) "Invalid usage of Index property in proxy Workbook Indexed Item Context"));
      }

      public override int Index2
      {
        get => this.owner.Index2;
        set => throw new NotSupportedException(string.Format((IFormatProvider) CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), (object) 126, (object) "Invalid usage of Index2 property in proxy Workbook Indexed Item Context"));
      }
    }
  }
}
