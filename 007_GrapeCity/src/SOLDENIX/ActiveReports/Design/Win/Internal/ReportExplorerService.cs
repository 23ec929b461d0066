namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Drawing;
	using System.Globalization;
	using System.Linq;
	using System.Threading;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rdl.Model;

    /// <summary>
    /// Treats two data sources as equal when their reference, name and connection string match, so
    /// copies of one source compare equal.
    /// </summary>
    internal class DataSourceComparer : IEqualityComparer<DataSource>
    {
        public static readonly IEqualityComparer<DataSource> Instance = new DataSourceComparer();
        public bool Equals(DataSource x, DataSource y)
        {
            if (x == y)
            {
                return true;
            }
            else if (x == null || y == null)
            {
                return false;
            }

            return x.DataSourceReference == y.DataSourceReference
                   && x.Name == y.Name
                   && x.ConnectionProperties.ConnectString == y.ConnectionProperties.ConnectString;
        }

        public int GetHashCode(DataSource obj)
        {
            if (obj == null)
            {
                return 0;
            }

            // Name and reference may be null and hash as 0, but ConnectionProperties and
            // ConnectString are dereferenced without a check.
            var hnm = obj.Name == null ? 0 : obj.Name.GetHashCode();
            var hnr = obj.DataSourceReference == null ? 0 : obj.DataSourceReference.GetHashCode();
            var hnc = obj.ConnectionProperties.ConnectString.GetHashCode();

            // XOR keeps the hash consistent with Equals, which compares exactly these three
            // values.
            return hnm ^ hnr ^ hnc;
        }
    }

    /// <summary>
    /// Treats two data sets as equal when their name, command text and data source name match.
    /// </summary>
    internal class DataSetComparer : IEqualityComparer<IDataSet>
    {
        public static readonly IEqualityComparer<IDataSet> Instance = new DataSetComparer();

        public bool Equals(IDataSet x, IDataSet y)
        {
            if (x == y)
            {
                return true;
            }
            else if (x == null || y == null)
            {
                return false;
            }

            return x.Name == y.Name
                   && x.Query.CommandText == y.Query.CommandText
                   && x.Query.DataSourceName == y.Query.DataSourceName;
        }

        public int GetHashCode(IDataSet obj)
        {
            if (obj == null)
            {
                return 0;
            }

            // Only Name is null-checked; Query and its two strings are dereferenced directly.
            var hnm = obj.Name == null ? 0 : obj.Name.GetHashCode();
            var hnr = obj.Query.CommandText.GetHashCode();
            var hnc = obj.Query.DataSourceName.GetHashCode();

            return hnm ^ hnr ^ hnc;
        }
    }

    /// <summary>
    /// Treats two embedded images as equal by name and MIME type; the image data is not compared.
    /// </summary>
    internal class EmbeddedImageComparer : IEqualityComparer<EmbeddedImage>
    {
        public static readonly IEqualityComparer<EmbeddedImage> Instance = new EmbeddedImageComparer();

        public bool Equals(EmbeddedImage x, EmbeddedImage y)
        {
            if (x == y)
            {
                return true;
            }
            else if (x == null || y == null)
            {
                return false;
            }

            return x.Name == y.Name && x.MIMEType == y.MIMEType;
        }

        public int GetHashCode(EmbeddedImage obj)
        {
            if (obj == null)
            {
                return 0;
            }

            var hnn = obj.Name == null ? 0 : obj.Name.GetHashCode();
            var hnt = obj.MIMEType.GetHashCode();

            return hnn ^ hnt;
        }
    }

    internal partial class ReportExplorerTree : ExplorerModelBase
    {
        /// <summary>
        /// Carries everything a background thread needs to populate a data set's fields, including
        /// the cultures captured on the calling thread.
        /// </summary>
        private sealed class PopulateFieldsContext
        {
            public ReportExplorerTree Owner;
            public ExplorerNode dataSetItem;
            public DataSource dataSource;
            public IDataSet dataSet;
            public CultureInfo currentCulture;
            public CultureInfo currentUICulture;

            /// <summary>
            /// Runs on a worker thread: it takes on the caller's cultures so that field loading
            /// formats and localizes as the designer does, then restores the worker's own cultures.
            /// </summary>
            internal void RunPopulateFields(object _)
            {
                var currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                var currentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                try
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = this.currentCulture;
                    System.Threading.Thread.CurrentThread.CurrentUICulture = this.currentUICulture;
                    // Any exception from loading fields is swallowed, so a failed load never
                    // reaches the thread pool.
                    Owner.PopulateFields(dataSetItem, dataSource, dataSet);
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Restored in finally so that a pooled thread is returned with its original
                    // cultures.
                    System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                    System.Threading.Thread.CurrentThread.CurrentUICulture = currentUICulture;
                }
            }
        }

        /// <summary>
        /// Holds the state shared by the predicates and factories that build a data set's nested
        /// children and field items.
        /// </summary>
        private sealed class NestedItemsContext
        {
            public IDataSet dataSet;

            public ReportExplorerTree Owner;

            public DataSource dataSource;

            public string[] nestedItemsParentFields;

            public DataSchemaResult schema;

            public bool isCsv;

            /// <summary>
            /// Matches the parent data set name ignoring case, while IsChildDataSet below compares
            /// it exactly.
            /// </summary>
            internal bool IsChildDataSetByName(IDataSet d)
            {
                return string.Equals(d.GetParentDataSetName(), dataSet.Name, StringComparison.InvariantCultureIgnoreCase);
            }

            internal ITreeViewItem CreateNestedItemFor(IDataSet d)
            {
                return Owner.CreateNestedItem(dataSource, d);
            }

            internal bool IsChildDataSet(IDataSet d)
            {
                return d.GetParentDataSetName() == dataSet.Name;
            }

            internal bool IsNotNestedParentField(Field field)
            {
                // Fields whose names appear in nestedItemsParentFields are left out of the plain
                // field list.
                return Array.IndexOf(nestedItemsParentFields, field.Name) < 0;
            }

            internal ITreeViewItem CreateItemFor(Field field)
            {
                return Owner.CreateItem(dataSet, field, schema, isCsv);
            }
        }

        internal enum RootTag
        {
            Structure,

            Outline,

            DataSources,

            SharedDataSets,

            Parameters,

            Slicers,

            Images,

            StyleSheets,

            CommonValues
        }

        private sealed class DvChartSubtreeContext
        {
            public ExplorerNode explItem;

            public ReportExplorerTree Owner;

            public DvChartDesigner dvCharDesigner;

            internal void UpdateDvChartDescendants()
            {
                UpdateDescendants(explItem, Owner.CreateDvChartSubtree(dvCharDesigner).Cast<ExplorerNode>());
            }
        }

        private sealed class TablixContentContext
        {
            public ExplorerNode explItem;

            public ReportExplorerTree Owner;

            public Tablix tablix;

            internal void ApplyTablixContent()
            {
                explItem.Children = Owner.WrapTablixContent(tablix);
            }
        }

        private sealed class GridContentContext
        {
            public ExplorerNode explItem;

            public ReportExplorerTree Owner;

            public ReportItem item;

            internal void ApplyGridContent()
            {
                explItem.Children = Owner.WrapGridContent(item as DataRegion);
            }
        }

        /// <summary>
        /// Matches nodes by reference equality of Tag, not by Equals.
        /// </summary>
        private sealed class TagMatchContext
        {
            public ExplorerNode newItem;

            internal bool MatchesTag(ITreeViewItem n)
            {
                return n.Tag == newItem.Tag;
            }
        }

        private sealed class DataSourceMatchContext
        {
            public DataSource dataSource;

            internal bool MatchesDataSource(IDataSet ds)
            {
                return ds.Query.DataSourceName == dataSource.Name;
            }
        }

        private sealed class StyleSheetDialogContext
        {
            public StyleSheetEditor2 styleSheetEditorForm;

            internal bool MatchesStyleSheetName(EmbeddedStyleSheet ss)
            {
                // Style sheet names are compared ignoring case under the invariant culture.
                return String.Compare(ss.Name, styleSheetEditorForm.Value, true, CultureInfo.InvariantCulture) == 0;
            }
        }

        /// <summary>
        /// A hand-written iterator that yields one wrapped tree item for each report item in the
        /// glyph's container. State 0 means not started, -3 or 1 means the inner enumerator is
        /// live, -1 means finished and -2 means an enumerable that has not yet been handed out.
        /// </summary>
        private sealed class ContainerItemsEnumerable : IEnumerable<ITreeViewItem>, IEnumerable, IEnumerator<ITreeViewItem>, IDisposable, IEnumerator
        {
            private int state;

            private ITreeViewItem current;

            private int threadId;

            private ContainerGlyph containerGlyph;

            public ContainerGlyph Glyph;

            public ReportExplorerTree Owner;

            private IEnumerator reportItemsEnumerator;

            ITreeViewItem IEnumerator<ITreeViewItem>.Current
            {
                [DebuggerHidden]
                get
                {
                    return current;
                }
            }

            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return current;
                }
            }

            [DebuggerHidden]
            public ContainerItemsEnumerable(int state)
            {
                this.state = state;
                threadId = Environment.CurrentManagedThreadId;
            }

            [DebuggerHidden]
            void IDisposable.Dispose()
            {
                // The inner enumerator exists only in states -3 and 1, so only those states need
                // it disposed.
                if (state == -3 || state == 1)
                {
                    DisposeReportItemsEnumerator();
                }
            }

            bool IEnumerator.MoveNext()
            {
                try
                {
                    switch (state)
                    {
                        case 0:
                            state = -1;
                            // State is -1 while the enumerator is being created; if creation
                            // throws, Dispose sees no live enumerator to release.
                            reportItemsEnumerator = containerGlyph.Container.ReportItems.GetEnumerator();
                            state = -3;
                            break;
                        case 1:
                            state = -3;
                            break;
                        default:
                            return false;
                    }

                    if (reportItemsEnumerator.MoveNext())
                    {
                        // Every element of ReportItems is cast to ReportItem, so any other element
                        // type throws here and the iterator disposes itself.
                        var reportItem = (ReportItem)reportItemsEnumerator.Current;
                        current = Owner.WrapComponent(reportItem);
                        state = 1;
                        return true;
                    }

                    DisposeReportItemsEnumerator();
                    reportItemsEnumerator = null;
                    return false;
                }
                catch
                {
                    ((IDisposable)this).Dispose();
                    throw;
                }
            }

            private void DisposeReportItemsEnumerator()
            {
                state = -1;
                var disposable = reportItemsEnumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }

            [DebuggerHidden]
            IEnumerator<ITreeViewItem> IEnumerable<ITreeViewItem>.GetEnumerator()
            {
                ContainerItemsEnumerable containerItems;
                // The same object can be reused as its own enumerator only once, and only on the
                // thread that created it; other callers get a fresh copy so enumerations stay
                // independent.
                if (state == -2 && threadId == Environment.CurrentManagedThreadId)
                {
                    state = 0;
                    containerItems = this;
                }
                else
                {
                    containerItems = new ContainerItemsEnumerable(0)
                    {
                        Owner = Owner
                    };
                }
                // The glyph is copied into the private field on every GetEnumerator call, so each
                // enumeration reads the Glyph value current at that moment.
                containerItems.containerGlyph = Glyph;
                return containerItems;
            }

            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<ITreeViewItem>)this).GetEnumerator();
            }
        }

        /// <summary>
        /// Yields items in order, but in place of each protected component it yields that
        /// component's own unprotected descendants, found by recursing into HideProtectedItems.
        /// State -4 or 1 means a child enumeration is active, and -3 or 2 means only the outer one
        /// is.
        /// </summary>
        private sealed class HideProtectedItemsIterator : IEnumerable<ITreeViewItem>, IEnumerable, IEnumerator<ITreeViewItem>, IDisposable, IEnumerator
        {
            private int state;

            private ITreeViewItem current;

            private int threadId;

            private IEnumerable<ITreeViewItem> items;

            public IEnumerable<ITreeViewItem> Items;

            public ReportExplorerTree Owner;

            private IEnumerator<ITreeViewItem> itemsEnumerator;

            private IEnumerator<ITreeViewItem> childrenEnumerator;

            ITreeViewItem IEnumerator<ITreeViewItem>.Current
            {
                [DebuggerHidden]
                get
                {
                    return current;
                }
            }

            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return current;
                }
            }

            [DebuggerHidden]
            public HideProtectedItemsIterator(int state)
            {
                this.state = state;
                threadId = Environment.CurrentManagedThreadId;
            }

            [DebuggerHidden]
            void IDisposable.Dispose()
            {
                switch (state)
                {
                    // While a child enumeration is active, both enumerators are open; the outer
                    // one is disposed in finally, so it is released even if disposing the child
                    // throws.
                    case -4:
                    case 1:
                        try
                        {
                            DisposeChildrenEnumerator();
                        }
                        finally
                        {
                            DisposeItemsEnumerator();
                        }
                        break;
                    case -3:
                    case 2:
                        DisposeItemsEnumerator();
                        break;
                }
            }

            bool IEnumerator.MoveNext()
            {
                try
                {
                    switch (state)
                    {
                        case 0:
                            state = -1;
                            itemsEnumerator = items.GetEnumerator();
                            state = -3;
                            break;
                        case 1:
                            state = -4;
                            break;
                        case 2:
                            state = -3;
                            break;
                        default:
                            return false;
                    }

                    while (true)
                    {
                        if (state == -4)
                        {
                            if (childrenEnumerator.MoveNext())
                            {
                                current = childrenEnumerator.Current;
                                state = 1;
                                return true;
                            }
                            DisposeChildrenEnumerator();
                            childrenEnumerator = null;
                            continue;
                        }

                        if (!itemsEnumerator.MoveNext())
                        {
                            DisposeItemsEnumerator();
                            itemsEnumerator = null;
                            return false;
                        }

                        ITreeViewItem item = itemsEnumerator.Current;
                        var reportComponent = item.Tag as IReportComponent;
                        // Chart sub-elements carry no component of their own, so their protection
                        // follows the parent chart.
                        if (reportComponent == null && item.Tag is IReportItemChild reportItemChild && reportItemChild.Parent is GrapeCity.ActiveReports.PageReportModel.DV.Chart)
                        {
                            reportComponent = reportItemChild.Parent;
                        }

                        if (reportComponent != null && Owner.IsComponentProtected(reportComponent))
                        {
                            // A protected node is never yielded itself; its children are filtered
                            // again, which hides protected items at any depth.
                            IEnumerable<ITreeViewItem> enumerable = Owner.HideProtectedItems(item.Children);
                            childrenEnumerator = enumerable.GetEnumerator();
                            state = -4;
                            continue;
                        }

                        current = item;
                        state = 2;
                        return true;
                    }
                }
                catch
                {
                    ((IDisposable)this).Dispose();
                    throw;
                }
            }

            /// <summary>
            /// Each dispose helper sets the state that remains once that enumerator is gone: -1
            /// when everything is done, -3 when only the outer one is still running.
            /// </summary>
            private void DisposeItemsEnumerator()
            {
                state = -1;
                if (itemsEnumerator != null)
                {
                    itemsEnumerator.Dispose();
                }
            }

            private void DisposeChildrenEnumerator()
            {
                state = -3;
                if (childrenEnumerator != null)
                {
                    childrenEnumerator.Dispose();
                }
            }

            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }

            [DebuggerHidden]
            IEnumerator<ITreeViewItem> IEnumerable<ITreeViewItem>.GetEnumerator()
            {
                HideProtectedItemsIterator iterator;
                if (state == -2 && threadId == Environment.CurrentManagedThreadId)
                {
                    state = 0;
                    iterator = this;
                }
                else
                {
                    iterator = new HideProtectedItemsIterator(0)
                    {
                        Owner = Owner
                    };
                }
                iterator.items = Items;
                return iterator;
            }

            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<ITreeViewItem>)this).GetEnumerator();
            }
        }
    }

    /// <summary>
    /// Replaces the node icons with the flat-style image set; the tree's behaviour is unchanged.
    /// </summary>
    internal class FlatReportExplorerTree : ReportExplorerTree
    {
        protected override Bitmap ReportNodeImage => FlatExplorerImages.NodeReport;

        protected override Bitmap PageNodeImage => FlatExplorerImages.NodeControl;

		protected override Bitmap DocumentOutlineNodeImage => FlatExplorerImages.NodeDocumentOutline;

		protected override Bitmap DataSourcesNodeImage => FlatExplorerImages.NodeDataSources;

		protected override Bitmap ParametersNodeImage => FlatExplorerImages.NodeParameter;

		protected override Bitmap EmbededImagesNodeImage => FlatExplorerImages.NodeEmbededImages;

		protected override Bitmap EmbededImageNodeImage => FlatExplorerImages.NodeEmbededImage;

		protected override Bitmap EmbeddedStyleSheetsNodeImage => FlatExplorerImages.NodeEmbeddedStyleSheets;

		protected override Bitmap EmbeddedStyleSheetNodeImage => FlatExplorerImages.NodeEmbeddedStyleSheet;

		protected override Bitmap CommonValuesNodeImage => FlatExplorerImages.NodeCommonValues;

		protected override Bitmap DataSetNodeImage => FlatExplorerImages.NodeDataSet;

		protected override Bitmap DataSourceNodeImage => FlatExplorerImages.NodeDataSource;

		protected override Bitmap BodyNodeImage => FlatExplorerImages.NodeBody;

		protected override Bitmap PageHeaderNodeImage => FlatExplorerImages.NodePageHeader;

		protected override Bitmap PageFooterNodeImage => FlatExplorerImages.NodePageFooter;

		protected override Bitmap FieldNodeImage => FlatExplorerImages.NodeField;

        protected override Bitmap SharedDataSourceNodeImage => FlatExplorerImages.NodeSharedDataSource;

        protected override Bitmap SharedDataSourceInvalidNodeImage => FlatExplorerImages.NodeSharedDataSourceInvalid;
    }
}
