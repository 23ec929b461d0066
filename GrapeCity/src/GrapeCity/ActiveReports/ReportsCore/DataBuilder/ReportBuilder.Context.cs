/*
 * Carries the state shared while a report's items are walked to build data definitions: the
 * report, its data sets, the report store, the subreport service and the resource locator. Child
 * contexts are made per report item or grouping. They share these references with their parent and
 * keep a link back to it, but start with their own empty text-box and user-sort lists. The parent
 * chain is walked to resolve sort targets by name and to find the nearest tablix data scope, where
 * tablix text boxes are collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Subreports;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using Tablix = GrapeCity.ActiveReports.PageReportModel.Tablix;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
  partial class ReportBuilder
  {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed partial class Context
    {
      internal int SubreportsDeep;
      internal string ReportInternalName { get; set; }
      internal const int MaxSubreportsDeep = 10;
      internal readonly SubreportService SubreportService;
      internal readonly ReportStore ReportStore;
      readonly DataSetCollection _dataSets;
      /// <summary>
      /// Keys are compared ignoring case. Child contexts hold this same dictionary instance, so
      /// entries added anywhere in the context tree are visible to all of them.
      /// </summary>
      internal readonly IDictionary<string, IList<Region>> DataSetRefs;
      internal readonly Report Report;
      internal readonly ResourceLocator ResourceLocator;
      internal readonly List<TextBox> TextBoxes = new List<TextBox>();
      internal readonly List<UserSort> UserSorts = new List<UserSort>();
      private Context _parent, _secondParent;
      private string _name;
      bool _isTablixDataScope;

      internal Dictionary<ReportItem, Context> PartItemContexts = new Dictionary<ReportItem, Context>();

      internal string CurrentDataSet;

      public Context(Report report, ResourceLocator resourceLocator, ReportStore reportStore, SubreportService subreportService = null)
      {
        Report = report ?? throw new ArgumentNullException(nameof(report));
        ResourceLocator = resourceLocator ?? throw new ArgumentNullException(nameof(resourceLocator));
        _dataSets = Report.DataSets;
        SubreportService = subreportService;
        ReportStore = reportStore ?? throw new ArgumentNullException(nameof(reportStore));
        DataSetRefs = new Dictionary<string, IList<Region>>(StringComparer.InvariantCultureIgnoreCase);
      }

      /// <summary>
      /// The copy constructor runs first, and then the readonly ResourceLocator is replaced, giving
      /// a child that resolves resources differently.
      /// </summary>
      Context(Context c, ResourceLocator resourceLocator) : this(c) => ResourceLocator = resourceLocator;

      /// <summary>
      /// Copies only shared references and scalar state. _parent, _name, the scope flag, TextBoxes,
      /// UserSorts and PartItemContexts keep fresh defaults for the caller to fill.
      /// </summary>
      Context(Context oldContext)
      {
        Report = oldContext.Report;
        ReportInternalName = oldContext.ReportInternalName;
        _dataSets = oldContext._dataSets;
        ReportStore = oldContext.ReportStore;
        SubreportService = oldContext.SubreportService;
        DataSetRefs = oldContext.DataSetRefs;
        CurrentDataSet = oldContext.CurrentDataSet;
        ResourceLocator = oldContext.ResourceLocator;
        SubreportsDeep = oldContext.SubreportsDeep;
        CurrentSection = oldContext.CurrentSection;
      }

      private static bool HasSortTargetInParents(Context context, string sortTarget)
      {
        // sortTarget not defined, so we can't check it
        if (string.IsNullOrEmpty(sortTarget)) return false;
        // The walk begins at the given context itself, so a target naming the child also matches.
        // Names compare case-insensitively, so "Table1" matches a context named "table1".
        var parentContext = context;
        while (parentContext != null)
        {
          if (string.Equals(sortTarget, parentContext._name, StringComparison.InvariantCultureIgnoreCase)) return true;
          parentContext = parentContext._parent;
        }

        return false;
      }

      internal int DataSetsCount => _dataSets.Count;

      internal Context MakeScopeChildContext(string childContextName, Context secondParent = null)
      {
        Context childContext = MakeChildContext(childContextName, secondParent);
        childContext._isTablixDataScope = true;
        return childContext;
      }

      internal Context ScopeContext
      {
        get
        {
          // Walks the _parent chain and returns the first context flagged as a tablix data scope,
          // or null when there is none.
          return this.Flatten(context => context._parent).FirstOrDefault(context => context._isTablixDataScope);
        }
      }

      public ReportSection CurrentSection { get; set; }

      internal Context MakeChildContext(string childContextName, Context secondParent = null)
      {
        var childContext = new Context(this)
        {
          _parent = this,
          _name = childContextName,
          _secondParent = secondParent,
        };
        // A child inherits only sorts that have no target or whose target names the child or an
        // ancestor. Sorts aimed at unrelated scopes therefore drop out as the tree is descended.
        childContext.UserSorts.AddRange(UserSorts.Where(sort => string.IsNullOrEmpty(sort.SortTarget) || HasSortTargetInParents(childContext, sort.SortTarget)));
        return childContext;
      }

      internal Context MakeChildContext(ReportItem ri)
      {
        // Tablix items open a data scope, and other items get plain children. Toggles are resolved
        // on the new child.
        var childContext = ri is PageReportModel.Tablix
          ? MakeScopeChildContext(ri.Name)
          : MakeChildContext(ri.Name);
        childContext.ResolveToggle(ri);
        return childContext;
      }

      internal Context MakeChildContext(Grouping grouping)
      {
        // A missing grouping gives an unnamed non-scope child, while a grouping opens a scope
        // under its own name.
        if (grouping == null)
          return MakeChildContext(string.Empty);
        return MakeScopeChildContext(grouping.Name);
      }

      internal void RegisterTextBoxes(TextBox[] textBoxes)
      {
        TextBoxes.AddRange(textBoxes);
        RegisterCumulatives(textBoxes);
      }

      internal void RegisterTablixTextBoxes(TextBox[] textBoxes)
      {
        RegisterSort(textBoxes);
        // Tablix text boxes are stored on the nearest scope context, while their sorts are
        // registered here.
        ScopeContext.RegisterTextBoxes(textBoxes);
        RegisterCumulatives(textBoxes);
      }

      internal void RegisterToggleAndSort(IList<ReportItem> items)
      {
        // Only text boxes are registered as text boxes and sorts. Toggle registration sees every
        // item.
        var textBoxes = items.OfType<TextBox>().ToArray();
        RegisterTextBoxes(textBoxes);
        RegisterSort(textBoxes);
        RegisterToggles(items);
      }

      void RegisterCumulatives(TextBox[] textBoxes)
      {
        // Cumulative expressions from all the text box values go to the report store in one call.
        ReportStore.RegisterCumulatives(textBoxes.Select(textBox => textBox.Value).SelectMany(value => value.GetCumulativeExprs()));
      }
    }
  }
}
