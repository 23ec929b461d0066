namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{
    /// <summary>
    /// A canvas that takes text whose value is known only after layout: added now, drawn later.
    /// </summary>
    public interface IDelayedContentRenderer
    {
        bool IsDelayedContentSupported { get; }
        void AddDelayedContent(DelayedTextInfo delayedTextInfo);
        void RenderDelayedContent(DelayedTextInfo delayedTextInfo);
    }
}
