/*
 * Wraps an AttachmentAgentManager to satisfy IAttachmentAgentManager. On construction it registers
 * a proxy with every non-null agent the manager lists, and it forwards queries to that manager
 * unchanged.
 */
using GrapeCity.ActiveReports.Rdl.Diagnostics;

namespace GrapeCity.DataVisualization.Chart
{
	public class ProxyAttachmentAgentManager : IAttachmentAgentManager
	{
		private readonly AttachmentAgentManager _attachmentAgentManager;

		public ProxyAttachmentAgentManager(AttachmentAgentManager attachmentAgentManager, IQueryInterface proxy)
		{
			_attachmentAgentManager = attachmentAgentManager;
			// With a null proxy the agents are left untouched and the wrapper only forwards
			// queries.
			if (proxy != null)
			{
				AttachmentAgent attachmentAgent;
				for (var e = _attachmentAgentManager._attachmentAgents().GetEnumerator(); e.MoveNext();)
				{
					attachmentAgent = e.Current;
					attachmentAgent?._addProxy(proxy);
				}
			}
		}

		public IAttachmentAgent _queryAttachmentAgent(string type, IQueryInterface obj)
		{
			return _attachmentAgentManager?._queryAttachmentAgent(type, obj);
		}
	}
}
