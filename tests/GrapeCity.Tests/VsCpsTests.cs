using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio;
using GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ProjectSystem;
using Microsoft.VisualStudio.Shell;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The parts Visual Studio's project system (CPS) composes for a code-based section report: the report icon
    /// provider, the Open Designer / View Code command handler and the project-specific editor provider. CPS hands in
    /// the project tree; here a small tree of a project with Report1.cs (SubType ArSectionReport) and its nested
    /// Report1.Designer.cs.
    /// </summary>
    public class VsCpsTests
    {
        // GuidList (internal): the report icons' image catalog and the code-based editor factory.
        private static readonly Guid IconMoniker = new Guid("6fcb9d1f-6cde-411f-a738-cc9eff67d44d");
        private static readonly Guid CodeBasedEditorFactory = new Guid("D06D32E4-2913-4AD8-80C9-CB0F6C862C80");

        private sealed class Node : IProjectItemTree, IProjectProperties, IProjectPropertiesContext, IProjectTreeServiceState, IProjectTreeProvider, IProjectTreeService
        {
            public Node(Node parent, string path, ProjectTreeFlags.Common flags, string itemType = null, string subType = null)
            {
                Parent = parent;
                Path = path;
                Flags = new ProjectTreeFlags(flags);
                ItemType = itemType;
                SubType = subType;
                parent?.Children.Add(this);
            }

            public readonly List<Node> Children = new List<Node>();
            public string Path;
            public string SubType;
            public IProjectTree Parent { get; }
            public ProjectTreeFlags Flags { get; }
            public IProjectProperties BrowseObjectProperties => this;
            public IProjectPropertiesContext Item => this;
            public string ItemType { get; }
            public bool IsRoot() => Parent == null;
            public object GetProperty(string propertyName) => propertyName == "ItemType" ? ItemType : null;
            public Task<string> GetPropertyValueAsync(string propertyName) => Task.FromResult(propertyName == "SubType" ? SubType : null);
            public IProjectTree Tree => this;
            public IProjectTreeProvider TreeProvider => this;
            public IProjectTree FindByPath(IProjectTree root, string path)
            {
                var node = (Node)root;
                if (string.Equals(node.Path, path, StringComparison.OrdinalIgnoreCase))
                    return node;
                foreach (var child in node.Children)
                    if (FindByPath(child, path) is IProjectTree found)
                        return found;
                return null;
            }
            public Task<IProjectTreeServiceState> PublishAnyNonLoadingTreeAsync() => Task.FromResult<IProjectTreeServiceState>(this);
        }

        private static (Node root, Node report, Node designer) Project()
        {
            var root = new Node(null, @"C:\App\App.csproj", ProjectTreeFlags.Common.None);
            var report = new Node(root, @"C:\App\Report1.cs", ProjectTreeFlags.Common.SourceFile, "Compile", "ArSectionReport");
            var designer = new Node(report, @"C:\App\Report1.Designer.cs", ProjectTreeFlags.Common.SourceFile, "Compile", "Code");
            return (root, report, designer);
        }

        private sealed class TreeItem : IProjectTreeCustomizablePropertyContext, IProjectTreeCustomizablePropertyValues
        {
            public string ItemName { get; set; }
            public ProjectTreeFlags Flags { get; set; }
            public ProjectImageMoniker Icon { get; set; }
        }

        [Fact]
        public void ReportItemsGetTheReportIconsWhateverTheCaseAndOtherNodesKeepTheirs()
        {
            var provider = new ArReportFileIconPropertiesProvider();
            var reportFlag = new ProjectTreeFlags((ProjectTreeFlags.Common)128);
            var rdlx = new TreeItem { ItemName = "Invoice.RDLX-master", Flags = reportFlag };
            var rpx = new TreeItem { ItemName = "Letter.rpx", Flags = reportFlag };
            var plain = new TreeItem { ItemName = "Other.rdlx", Flags = new ProjectTreeFlags(ProjectTreeFlags.Common.SourceFile) };
            foreach (var item in new[] { rdlx, rpx, plain })
                provider.CalculatePropertyValues(item, item);
            Assert.Equal((IconMoniker, 32), (rdlx.Icon.Guid, rdlx.Icon.Id));
            Assert.Equal((IconMoniker, 33), (rpx.Icon.Guid, rpx.Icon.Id));
            Assert.Null(plain.Icon);
        }

        [Fact]
        public async Task OpenDesignerIsEnabledOnTheReportAndViewCodeAlsoOnItsCodeBehind()
        {
            var (root, report, designer) = Project();
            var handler = new ArCodeBasedCommandHandler();
            var onReport = await handler.GetCommandStatusAsync(ImmutableHashSet.Create<IProjectTree>(report), 332, true, "Open Designer", CommandStatus.NotSupported);
            Assert.True(onReport.Handled);
            Assert.Equal(CommandStatus.Supported | CommandStatus.Enabled, onReport.Status);
            var viewCode = await handler.GetCommandStatusAsync(ImmutableHashSet.Create<IProjectTree>(designer), 333, true, "View Code", CommandStatus.NotSupported);
            Assert.True(viewCode.Handled);
            Assert.False((await handler.GetCommandStatusAsync(ImmutableHashSet.Create<IProjectTree>(designer), 332, true, "Open Designer", CommandStatus.NotSupported)).Handled);
            Assert.False((await handler.GetCommandStatusAsync(ImmutableHashSet.Create<IProjectTree>(report), 100, true, "Other", CommandStatus.NotSupported)).Handled);
            Assert.False(await handler.TryHandleCommandAsync(ImmutableHashSet.Create<IProjectTree>(report), 332, true, 0, IntPtr.Zero, IntPtr.Zero));
        }

        private static void Add(CompositionBatch batch, string contract, Type identity, object value) =>
            batch.AddExport(new Export(new ExportDefinition(contract, new Dictionary<string, object> { ["ExportTypeIdentity"] = AttributedModelServices.GetTypeIdentity(identity) }), () => value));

        [Fact]
        public async Task TheEditorProviderComposedByMefNamesTheCodeBasedDesignerForTheReportOnly()
        {
            var (root, report, designer) = Project();
            var container = new CompositionContainer(new TypeCatalog(typeof(ArCodeBasedEditorProvider)));
            var batch = new CompositionBatch();
            Add(batch, "Microsoft.VisualStudio.ProjectSystem.PhysicalProjectTreeService", typeof(IProjectTreeService), root);
            Add(batch, AttributedModelServices.GetContractName(typeof(SVsServiceProvider)), typeof(SVsServiceProvider), null);
            container.Compose(batch);
            var provider = container.GetExportedValue<IProjectSpecificEditorProvider>();
            var editor = await provider.GetSpecificEditorAsync(report.Path);
            Assert.Equal(CodeBasedEditorFactory, editor.EditorFactory);
            Assert.True(editor.IsDefaultEditor);
            Assert.Equal(VSConstants.LOGVIEWID.Designer_guid, editor.DefaultView);
            Assert.False(string.IsNullOrEmpty(editor.DisplayName));
            // The nested designer file and a file outside the project are left to other editors.
            Assert.Null(await provider.GetSpecificEditorAsync(designer.Path));
            Assert.Null(await provider.GetSpecificEditorAsync(@"C:\Other\Report9.cs"));
        }
    }
}
