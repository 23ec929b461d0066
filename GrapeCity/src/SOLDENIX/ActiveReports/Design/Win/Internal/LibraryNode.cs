/*
 * Holds a reports library as a tree: a root node, report entries below it, and serialized report
 * items below those, with nested items under their containing item. Nodes that hold a report item
 * or serialized data also carry a server URI and a list of dependencies. Each dependency stores
 * its kind, its name and the UTF-8 text of its serialized form. A dependency that cannot be found
 * in the source report is reported through DependencyNotFoundException, which carries its kind and
 * name.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.ReportsLibrary;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal abstract class LibraryNode
	{
		protected LibraryNode(string name)
		{
			Name = name;
			// Every node starts with an empty list. The setter is private, so callers change the
			// contents but never replace the collection itself.
			Children = new List<LibraryNode>();
		}

		public string Name { get; }
		public ICollection<LibraryNode> Children { get; private set; }
	}

	internal class LibraryRootNode : LibraryNode
	{
		public LibraryRootNode(string name) : base(name)
		{
		}
	}

	[DebuggerDisplay("Report {Name} of {Type} type.")]
	internal class ReportEntry : LibraryNode
	{
		public ReportEntry(string name, ReportsLibraryReportType type) : base(name)
		{
			Type = type;
		}

		public ReportsLibraryReportType Type { get; }
	}

	internal abstract class DependentNode : LibraryNode
	{
		protected DependentNode(string name, string? serverUri) : base(name)
		{
			Dependencies = new List<ReportDependency>();
			// IsRemote is worked out once from serverUri and never recomputed: a null or empty URI
			// marks a local item, and any other value marks a remote one.
			IsRemote = !string.IsNullOrEmpty(serverUri);
			ServerUri = serverUri;
		}

		public ICollection<ReportDependency> Dependencies { get; }
		public bool IsRemote { get; }
		public string? ServerUri { get; }

		internal void AddDependency(ReportsLibraryItemDependencyType type
			, string name
			, MemoryStream stream)
		{
			// ToArray copies the whole buffer whatever the stream's Position is, and the bytes are
			// decoded as UTF-8. The stream is not disposed here, so the caller still owns it.
			string xml = System.Text.Encoding.UTF8.GetString(stream.ToArray());
			ReportDependency item = new ReportDependency(type, name, xml);
			Dependencies.Add(item);
        }
    }

	[DebuggerDisplay("Report item {Name} of {Type} type.")]
	internal class ReportItemEntry : DependentNode
	{
		public ReportItemEntry(string type
			, string typeFullName
			, bool isCustomReportItem
			, string name
			, SerializedReportItem data
			, string? serverUri) : base(name, serverUri)
		{
			Type = type;
			TypeFullName = typeFullName;
			Data = data;
			IsCustomReportItem = isCustomReportItem;
		}

		public SerializedReportItem Data { get; }
		public string Type { get; }
		public string TypeFullName { get; }
		public bool IsCustomReportItem { get; }
	}

	[DebuggerDisplay("Report item {Name} of {Type} type.")]
	internal class SerializedDataEntry : DependentNode
	{
		public SerializedDataEntry(Type type
			, string name
			, string data
			, string? serverUri) : base(name, serverUri)
		{
			Type = type;
			Data = data;
		}

		public string Data { get; }
		public Type Type { get; }
	}

	[DebuggerDisplay("Report item dependency {Name} of {Type} type.")]
	internal class ReportDependency
	{
		public ReportDependency(ReportsLibraryItemDependencyType type, string name, string data)
		{
			this.Type = type;
			this.Name = name;
			this.Data = data;
		}
		public ReportsLibraryItemDependencyType Type { get; }
		public string Name { get; }
		public string Data { get; }
	}

	internal class DependencyNotFoundException : Exception
	{
		/// <summary>
		/// The base Exception gets no message, so handlers should read DependencyType and Name to
		/// learn what was missing.
		/// </summary>
		public DependencyNotFoundException(ReportsLibraryItemDependencyType dependencyType, string name)
		{
			DependencyType = dependencyType;
			Name = name;
		}

		public ReportsLibraryItemDependencyType DependencyType { get; }
		public string Name { get; }
	}
}
