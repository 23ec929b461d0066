/*
 * Annotation contract covering transform info, custom styling, cloning, stroke hit-testing at a
 * point, binding to an attachment-agent manager, layout and render through IRender, settable x and
 * y offsets, and teardown through _destruct.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAnnotation : IQueryInterface
	{
		ITransformInfo _getTransformInfo();
		void _applyCustomStyle(IStyle style);
		IAnnotation _clone();
		bool _containStroke(IPoint p);
		IAttachmentAgent BindToManager(IAttachmentAgentManager attachmentAgentManager);
		void _layout(IRender render, IRenderContext context);
		void _render(IRender render, IRenderContext context);
		double xOffset { get; set; }
		double yOffset { get; set; }
		void _destruct();
	}
}
