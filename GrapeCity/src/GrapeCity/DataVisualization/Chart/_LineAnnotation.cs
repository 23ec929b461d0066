/*
 * Lays out and draws a straight line annotation between two endpoints supplied by a "line"
 * attachment agent. _beforeLayout puts a fresh line transform in place, then _layoutAnnotation
 * asks the agent for start and end points, passes each through _calcPos with the line's direction
 * vector and its reverse, and stores the results. Rendering and the bounding-box query read those
 * stored points back. When the agent gives no info or both points coincide, the transform is
 * cleared, so nothing is drawn and CloneRectangle returns null.
 */
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineAnnotation : _Annotation, IBoxBounded, IQueryInterface
    {
        /// <summary>
        /// The cast yields null when _transformInfo is null or is not a line transform, so every
        /// caller checks the result.
        /// </summary>
        public ILineTransformInfo _getLineTransformInfo()
        {
            return _transformInfo as ILineTransformInfo;
        }

        public override IAnnotation _clone()
        {
            _LineAnnotation newAnnotation = new _LineAnnotation();
            // Only the transform is copied; a null transform stays null on the copy.
            if (_transformInfo != null)
                newAnnotation._transformInfo = _transformInfo.clone();
            return newAnnotation;
        }

        public override IAttachmentAgent BindToManager(IAttachmentAgentManager attachmentAgentManager)
        {
            if (attachmentAgentManager != null)
            {
                // When the manager has no "line" agent for this annotation, nothing is bound and
                // null is returned.
                var attachmentAgent = attachmentAgentManager._queryAttachmentAgent("line", this);
                if (attachmentAgent == null)
                {
                    return null;
                }
                _bindAttachmentAgent(attachmentAgent);
                return attachmentAgent;
            }
            return null;
        }

        protected override void _beforeLayout(IRender render, IRenderContext context)
        {
            _transformInfo = new _LineTransformInfo();
        }

        protected override void _layoutAnnotation(IRender render, IAttachmentAgent agent, IRenderContext context)
        {
            if (agent is _LineAttachmentAgent)
            {
                var info = (agent as _LineAttachmentAgent).lineAttachmentInfo(this);
                if (info == null)
                {
                    _transformInfo = null;
                }
                else
                {
                    // Equal endpoints make a zero-length line, so the transform is cleared and
                    // nothing is drawn.
                    if (info.start.equalsWith(info.end))
                    {
                        _transformInfo = null;
                        return;
                    }
                    var transformInfo = _getLineTransformInfo();

                    // Direction from start to end; for example, start (1,2) and end (4,6) give
                    // (3,4).
                    Vector vec = new Vector(info.end.x - info.start.x, info.end.y - info.start.y);
                    Vector reverseVec = vec.reverse();
                    transformInfo._updateLocation(this._calcPos(info.start, vec, reverseVec), this._calcPos(info.end, vec, reverseVec));
                }
            }
        }

        protected override void _renderAnnotation(IRender render, IRenderContext context)
        {
            var transformInfo = _getLineTransformInfo();
            if (transformInfo == null)
            {
                return;
            }
            var start = transformInfo._getStart();
            var end = transformInfo._getEnd();
            if (start != null && end != null)
            {
                render.drawLine(start.x, start.y, end.x, end.y, null, null);
            }
        }

        public virtual IRectangle CloneRectangle()
        {
            var tf = this._getLineTransformInfo();
            if (tf == null || tf._getStart() == null || tf._getEnd() == null)
            {
                return null;
            }

            // Axis-aligned box around both endpoints; for example, start (5,1) and end (2,4) give
            // left 2, top 1, width 3 and height 3.
            double left = GrapeCity.DataVisualization.TypeScript.Math.Min(tf._getStart().x, tf._getEnd().x);
            double top = GrapeCity.DataVisualization.TypeScript.Math.Min(tf._getStart().y, tf._getEnd().y);
            double width = GrapeCity.DataVisualization.TypeScript.Math.Max(tf._getStart().x, tf._getEnd().x) - left;
            double height = GrapeCity.DataVisualization.TypeScript.Math.Max(tf._getStart().y, tf._getEnd().y) - top;
            return new Rect(left, top, width, height);

        }

        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IBoxBounded":
                    // Requests for any other interface name fall through to the base class.
                    return BoxBounded.Pack(this);
            }
            return base.queryInterface(name);
        }
    }
}
