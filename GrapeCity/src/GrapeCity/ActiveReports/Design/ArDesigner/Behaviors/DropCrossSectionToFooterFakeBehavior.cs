using System.Drawing.Design;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
  /// <summary>
  /// The drag of a cross-section control over a footer has specific behavior:
  /// this one checks the type of the control being dragged and calls the standard drop behavior or does nothing
  /// </summary>
  internal sealed class DropCrossSectionToFooterFakeBehavior : SectionBehaviorBase
  {
    private readonly IBehavior _nativeBehavior;
    private SectionSurface _headerSurface;

    private bool _active;

    // if we drop a CSC over a footer, we drag him to correct place
    public DropCrossSectionToFooterFakeBehavior(SectionSurface sectionSurface)
      : base(sectionSurface)
    {
      Section section = sectionSurface.Section;
      // Only footers redirect; every other section gets the null behavior, so all forwarding below
      // does nothing.
      if (section.Type == SectionType.GroupFooter || section.Type == SectionType.ReportFooter || section.Type == SectionType.PageFooter)
      {
        // Drops on a footer are handed to the toolbox-drop behavior of the complementary header
        // section.
        _nativeBehavior = HeaderSurface.BehaviorsList.LocateBehavior<DropFromToolboxBehavior>();
      }
      else
      {
        _nativeBehavior = NullBehavior.Instance;
      }
    }

    private IBehavior NativeBehavior
    {
      get { return _nativeBehavior; }
    }

    private SectionSurface HeaderSurface
    {
      get
      {
        // The complementary section is found on first use and then cached.
        _headerSurface = _headerSurface ?? ((SectionSurface) SurfaceItem).GetComplementarySection();
        return _headerSurface;
      }
    }

    public override void OnDragEnter(BehaviorDragEventArgs e)
    {
      if (!(DesignerHost.GetService(typeof(IToolboxService)) is IToolboxService tbox))
      {
        return;
      }

      if (!tbox.IsToolboxItem(e.Data, DesignerHost))
      {
        return;
      }

      ToolboxItem toolboxItem = tbox.DeserializeToolboxItem(e.Data, DesignerHost);
      var tboxType = toolboxItem != null
        ? BehaviorsImpl.GetToolboxItemType(toolboxItem, DesignerHost)
        : null;
      // Only cross-section control types are forwarded on enter; the other drag events are always
      // forwarded to the native behavior.
      if (tboxType != null && tboxType.IsSubclassOf(typeof(CrossSectionControl)))
      {
        NativeBehavior.OnDragEnter(e);
      }
    }

    public override void OnDragOver(BehaviorDragEventArgs e)
    {
      NativeBehavior.OnDragOver(e);
    }

    public override void OnDragDrop(BehaviorDragEventArgs e)
    {
      NativeBehavior.OnDragDrop(e);
    }

    public override void OnDragLeave(BehaviorEventArgs e)
    {
      NativeBehavior.OnDragLeave(e);
    }
  }
}
