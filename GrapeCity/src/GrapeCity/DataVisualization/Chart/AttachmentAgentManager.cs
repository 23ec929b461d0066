/*
 * Keeps a list of attachment agents and hands out the first one whose type string matches and
 * whose filter accepts the given object. Each agent answers interface lookups from its proxies,
 * newest first, before falling back to the object itself.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart {
  public abstract class AttachmentAgent : IAttachmentAgent {
    private List<IQueryInterface> _proxies;

    public abstract string _type();
    public abstract void _onAttached(IOverlayItemView overlayItemView);

    public AttachmentAgent() {
      this._proxies = new List<IQueryInterface>();
    }

    public virtual bool _filter(IQueryInterface obj) {
      return true;
    }

    /// <summary>
    /// Returns the first non-null result. Because _addProxy inserts at index 0, the most recently
    /// added proxy is asked first. The object is asked only when no proxy answers.
    /// </summary>
    public IQueryInterface _queryInterface(IQueryInterface obj, string name) {
      foreach (var proxy in this._proxies) {
        var result = proxy.queryInterface(name);
        if (result != null) {
          return result;
        }
      }
      return obj.queryInterface(name);
    }

    public void _addProxy(IQueryInterface proxy) {
      this._proxies.Insert(0, proxy);
    }

    public void _clearAllProxy() {
      this._proxies = new List<IQueryInterface>();
    }
  }

  public class AttachmentAgentManager : IAttachmentAgentManager {
    private readonly List<AttachmentAgent> _agents;

    public AttachmentAgentManager(params AttachmentAgent[] attachmentAgents) {
      this._agents = new List<AttachmentAgent>();
      this._agents.AddRange(attachmentAgents);
    }

    /// <summary>
    /// List order decides ties, so an earlier agent wins. Returns null when nothing matches.
    /// </summary>
    public IAttachmentAgent _queryAttachmentAgent(string type, IQueryInterface obj) {
      foreach (var agent in this._agents) {
        if (agent._type() == type && agent._filter(obj)) {
          return agent;
        }
      }
      return null;
    }

    public List<AttachmentAgent> _attachmentAgents() {
      return this._agents;
    }
  }
}
