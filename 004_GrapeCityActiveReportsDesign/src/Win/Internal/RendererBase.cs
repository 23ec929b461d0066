/*
 * Abstract preview renderer that adds a typed Setup step, taking options of type T, to
 * StylePreviewBase.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal abstract class RendererBase<T> : StylePreviewBase, ConfigurableRenderer<T>, PreviewRenderer2
    {
        public abstract void Setup(T options);

        public RendererBase(StyleCollection defaultStyle)
            : base(defaultStyle)
        {
        }
    }
}
