/*
 * Base class for drawable chart items. Render runs the subclass's RenderContent on the viewport.
 * When Owner is set, Render first calls RefreshState and afterwards passes Owner and ZOrder to
 * DrawShapeItem. ZOrder stays -1 unless the id constructor sets it.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics; namespace GrapeCity.ActiveReports.Core.Rendering.Internal {internal abstract class Drawable{private IMouseHandler2 owner;protected abstract void RenderContent(
Viewport3D canvas);internal virtual void Render(Viewport3D canvas){if(Owner!=null)
{canvas.RefreshState();}RenderContent(canvas);if(Owner!=null
){canvas.DrawShapeItem(Owner,ZOrder);}}private int zOrder=-1;internal int ZOrder{get{return zOrder;}
set{zOrder=value;}}internal IMouseHandler2 Owner{get{return owner;}set{owner=value;}}protected
Drawable(){}internal Drawable(int id,IMouseHandler2 item){zOrder=id;owner=item;}public virtual float GetVerticalPosition
(){return 0;}}}
