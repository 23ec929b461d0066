/*
 * Base for agents attaching overlays to chart points: reports type "point", accepts every object
 * and ignores attachment unless overridden; subclasses must supply attach info.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
  public abstract class _PointAttachmentAgent : AttachmentAgent
  {
    public abstract PointAttachInfo pointAttachmentInfo(IQueryInterface obj);

    public override string _type()
    {
      return "point";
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
