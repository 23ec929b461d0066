/*
 * Positions and draws a straight-line annotation between two points supplied by a line attachment
 * agent. _bind asks the manager for a "line" agent. Before each layout a fresh _LineTransformInfo
 * is created, and _layoutAnnotation fills its start and end from the agent's attach info.
 * _renderAnnotation and box read those endpoints back, and both skip their work when layout has
 * set the transform info to null.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _LineAnnotation : _Annotation, IBoxBounded, IQueryInterface
	{
		public ILineTransformInfo _getLineTransformInfo()
		{
			return this._transformInfo as ILineTransformInfo;
		}

		public override IAnnotation _clone()
		{
			// Only the transform info is carried over, through its own clone().
			var cloned = new _LineAnnotation();
			if (this._transformInfo != null)
			{
				cloned._transformInfo = this._transformInfo.clone();
			}
			return cloned;
		}

		public override IAttachmentAgent _bind(IAttachmentAgentManager attachmentAgentManager)
		{
			IAttachmentAgent agent = null;
			// A null manager, or one with no "line" agent, leaves the annotation unbound and
			// returns null.
			if (attachmentAgentManager != null)
			{
				agent = attachmentAgentManager._queryAttachmentAgent("line", this);
			}
			if (agent == null)
			{
				return null;
			}
			this._bindAttachmentAgent(agent);
			return agent;
		}

		protected override void _beforeLayout(IRender render, IRenderContext context)
		{
			// Runs before each layout so that _getLineTransformInfo has a line transform to fill.
			this._transformInfo = new _LineTransformInfo();
		}

		protected override void _layoutAnnotation(IRender render, IAttachmentAgent agent, IRenderContext context)
		{
			ILineAttachInfo lineAttachInfo;
			if (agent is _LineAttachmentAgent)
			{
				lineAttachInfo = (agent as _LineAttachmentAgent).lineAttachmentInfo(this);
				// Missing attach info or a zero-length line (start equal to end) clears the
				// transform info, so rendering draws nothing and box returns null.
				if (lineAttachInfo == null)
				{
					this._transformInfo = null;
					return;
				}
				else if (lineAttachInfo.start.equalsWith(lineAttachInfo.end))
				{
					this._transformInfo = null;
					return;
				}
				var transformInfo = this._getLineTransformInfo();
				// Direction from start to end: start (10,40) and end (30,20) give (20,-20). It and
				// its reverse go to _calcPos for each endpoint.
				var dirVec = new Vector(lineAttachInfo.end.x - lineAttachInfo.start.x, lineAttachInfo.end.y - lineAttachInfo.start.y);
				var oppoDirVec = dirVec.reverse();
				transformInfo._updateLocation(
					this._calcPos(lineAttachInfo.start, dirVec, oppoDirVec),
					this._calcPos(lineAttachInfo.end, dirVec, oppoDirVec)
				);
			}
		}

		protected override void _renderAnnotation(IRender render, IRenderContext context)
		{
			var info = this._getLineTransformInfo();
			if (info != null)
			{
				var start = info._getStart();
				var end = info._getEnd();
				if (start != null && end != null)
				{
					render.drawLine(start.x, start.y, end.x, end.y, null, null);
				}
			}
		}

		public virtual IRectangle box()
		{
			var info = this._getLineTransformInfo();
			if (info != null)
			{
				if (info._getStart() != null && info._getEnd() != null)
				{
					// Builds the rectangle whatever the endpoint order: start (10,40) and end
					// (30,20) give Rect(10,20,20,20).
					var x1 = GrapeCity.DataVisualization.TypeScript.Math.min(info._getStart().x, info._getEnd().x);
					var y1 = GrapeCity.DataVisualization.TypeScript.Math.min(info._getStart().y, info._getEnd().y);
					var width = GrapeCity.DataVisualization.TypeScript.Math.max(info._getStart().x, info._getEnd().x) - x1;
					var height = GrapeCity.DataVisualization.TypeScript.Math.max(info._getStart().y, info._getEnd().y) - y1;
					return new Rect(x1, y1, width, height);
				}
			}
			return null;
		}

		public override IQueryInterface queryInterface(string name)
		{
			// Only "IBoxBounded" is answered here, and every other name goes to the base class.
			if (name == "IBoxBounded")
			{
				return BoxBounded._pack(this);
			}
			else
			{
				return base.queryInterface(name);
			}
		}
	}
}
