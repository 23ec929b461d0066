/*
 * Draws one string at a given point through a render engine, skipping null or empty text, and
 * exposes a shared instance whose api name is set once in the constructor.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DrawSingleLineStringRenderApi : IDrawSingleLineStringRenderApi, IRenderApi
    {
      public static readonly _DrawSingleLineStringRenderApi _drawSingleLineStringRenderApi;

      private string _api;

      public _DrawSingleLineStringRenderApi()
      {
        api = "drawSingleLineString";
      }

        //其中“IRegion clipping = null”代表默认参数，表示如果不传入clipping参数，值是null
        //其中“IMatrix transform = null”代表默认参数，表示如果不传入transform参数，值是null
        public void drawSingleLineString(IRenderEngine renderEngine, string s, double x, double y, IRegion clipping = null, IMatrix transform = null)
        {
          // True for null or the empty string, so neither reaches the engine.
          if (s is null || !(s != ""))
            return;
          // Unlike the multi-line path, clipping and transform go straight to drawString rather
          // than through a group.
          renderEngine.drawString(s, x, y, clipping, transform);
        }

        public string api
        {
            get
            {
                return this._api;
            }
            private set
            {
                this._api = value;
            }
        }

      static _DrawSingleLineStringRenderApi()
      {
        _DrawSingleLineStringRenderApi._drawSingleLineStringRenderApi = new _DrawSingleLineStringRenderApi();
      }
    }
}
