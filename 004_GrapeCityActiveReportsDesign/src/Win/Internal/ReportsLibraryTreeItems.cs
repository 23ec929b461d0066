/*
 * Models the report library as a tree in which every node has a name and a child list. Groups and
 * typed report items are the concrete nodes. Resource nodes also track whether a server address
 * was given, and collect dependencies whose stream bytes are stored as UTF-8 text.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GrapeCity.ActiveReports.Design.ReportsLibrary;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal abstract class ReportNode
	{
		protected ReportNode(string name)
		{
			Name = name;
			Children = new List<ReportNode>();
		}

		public string Name { get; private set; }

		public ICollection<ReportNode> Children { get; private set; }
	}

	internal class ReportGroup : ReportNode
	{
		public ReportGroup(string name) : base(name) { }
	}

	[DebuggerDisplay("Report {Name} of {Type} type.")]
	internal class ReportItem2 : ReportNode
	{
		public ReportItem2(string name, ReportsLibraryReportType type) : base(name)
		{
			Type = type;
		}

		public ReportsLibraryReportType Type { get; private set; }
	}

	internal abstract class ResourceNode : ReportNode
	{
		protected ResourceNode(string name, string serverUri) : base(name)
		{
			Dependencies = new List<ReportItemDependency>();
			// The remote flag is set only here, so a null or empty serverUri (for example "")
			// makes the node permanently local.
			IsRemote = !string.IsNullOrEmpty(serverUri);
			ServerUri = serverUri;
		}

		public ICollection<ReportItemDependency> Dependencies { get; private set; }

		public bool IsRemote { get; private set; }

		public string ServerUri { get; private set; }

		internal void AddDependency(ReportsLibraryItemDependencyType type, string name, System.IO.MemoryStream stream)
		{
			// ToArray returns the whole stream content regardless of Position, so an already-read
			// stream still yields its full text.
			string data = System.Text.Encoding.UTF8.GetString(stream.ToArray());
			var dependency = new ReportItemDependency(type, name, data);
			Dependencies.Add(dependency);
		}
	}
}
