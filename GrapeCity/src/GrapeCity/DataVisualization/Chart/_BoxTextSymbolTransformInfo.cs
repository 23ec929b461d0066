/*
 * Transform state for a box text symbol, adding a symbol size and text to the anchored base state.
 * It supports reset, copy, interpolation, equality and cloning, and every override calls its base
 * version.
 */
namespace GrapeCity.DataVisualization.Chart
{
	/** @hidden @internal */
	public class _BoxTextSymbolTransformInfo : _AnchoredTransformInfo
	{
		private ISize _symbolSize;
		public ISize symbolSize
		{
			get
			{
				return this._symbolSize;
			}
			set
			{
				this._symbolSize = value;
			}
		}

		private string _text;
		public string text
		{
			get
			{
				return this._text;
			}
			set
			{
				this._text = value;
			}
		}

		public override void init()
		{
			base.init();
			this.symbolSize = null;
			this.text = null;
		}

		public override void assign(ITransformInfo info)
		{
			base.assign(info);
			var pattern = info as _BoxTextSymbolTransformInfo;
			// A source with no size leaves this instance's current size unchanged rather than
			// clearing it.
			if (pattern.symbolSize != null)
			{
				this.symbolSize = pattern.symbolSize.clone();
			}
			this.text = pattern.text;
		}

		public override void lerp(ITransformInfo start, ITransformInfo end, double t)
		{
			base.lerp(start, end, t);
			var from = start as _BoxTextSymbolTransformInfo; var to = end as _BoxTextSymbolTransformInfo;
			// The size is interpolated only when both ends have one. It is written into
			// this.symbolSize in place, so this instance must already hold a size object.
			if (from.symbolSize != null && to.symbolSize != null)
			{
				this.symbolSize.width = _LerpUtil.lerp(from.symbolSize.width, to.symbolSize.width, t);
				this.symbolSize.height = _LerpUtil.lerp(from.symbolSize.height, to.symbolSize.height, t);
			}
			this.text = _LerpUtil.lerpString(from.text, to.text, t);
		}

		public override bool equalsWith(ITransformInfo other)
		{
			if (!(other is _BoxTextSymbolTransformInfo)) return false; 
			var pattern = other as _BoxTextSymbolTransformInfo;
			// Two missing sizes count as equal, but a size on one side only makes the states
			// unequal.
			if (this.symbolSize == null || pattern.symbolSize == null)
			{
				if (this.symbolSize != null || pattern.symbolSize != null) return false;
			}
			else if (!this.symbolSize.equalsWith(pattern.symbolSize)) return false;
			if (this.text != pattern.text) return false;
			return base.equalsWith(pattern);
		}

		public override ITransformInfo clone()
		{
			var result = new _BoxTextSymbolTransformInfo();
			// Copying through assign deep-clones the size when it is present.
			result.assign(this);
			return result;
		}
	}
}
