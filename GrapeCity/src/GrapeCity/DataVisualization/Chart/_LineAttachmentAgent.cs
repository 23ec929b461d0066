/*
 * Base for agents of type "line": it accepts every object in _filter, does nothing once attached,
 * and leaves computing endpoints to subclasses.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public abstract class _LineAttachmentAgent : AttachmentAgent
  {
    public abstract ILineAttachInfo lineAttachmentInfo(IQueryInterface obj);

    public override string _type()
    {
      return "line";
    }

    public override bool _filter(IQueryInterface obj)
    {
      return true;
    }

    public override void _onAttached(IOverlayItemView overlayItemView)
    {
    }
  }
}
