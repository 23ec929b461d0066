/*
 * Action that carries a URL for the viewer to open.
 */
namespace GrapeCity.Viewer.Common.Model.Interactivity
{
    public class HyperlinkAction : IAction
    {
        public HyperlinkAction(string url)
        {
            this.Url = url;
        }

        public string Url { get; set; }
    }
}
