/*
 * Carries a text annotation's symbol size and text as animatable transform state on top of the
 * anchored base info. init clears both fields, while assign and clone copy them, with the size
 * cloned. lerp blends them between two states, and equalsWith compares them together with the base
 * fields.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BoxTextSymbolTransformInfo : _AnchoredTransformInfo
    {
        /// <summary>
        /// Null means there is no symbol size. lerp writes into this object, so it must already
        /// exist when both end states carry a size.
        /// </summary>
        private ISize _symbolSize = null;
        public ISize symbolSize
        {
            get { return _symbolSize; }
            set { _symbolSize = value; }
        }

        private string _text = null;
        public string text
        {
            get { return _text; }
            set { _text = value; }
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
            var _info = info as _BoxTextSymbolTransformInfo;

            this.text = _info.text;
            // A null source size leaves this instance's current size untouched. A fresh clone
            // starts from null, so it stays null.
            if (_info.symbolSize != null)
            {
                this.symbolSize = _info.symbolSize.clone();
            }
        }

        public override void lerp(ITransformInfo start, ITransformInfo end, double t)
        {
            base.lerp(start, end, t);

            var _start = start as _BoxTextSymbolTransformInfo;
            var _end = end as _BoxTextSymbolTransformInfo;

            this.text = _LerpUtil.lerpString(_start.text, _end.text, t);

            // If either end lacks a size, the size is not blended and keeps its current value.
            if (_start.symbolSize != null && _end.symbolSize != null)
            {
                this.symbolSize.width = _LerpUtil.lerp(_start.symbolSize.width, _end.symbolSize.width, t);
                this.symbolSize.height = _LerpUtil.lerp(_start.symbolSize.height, _end.symbolSize.height, t);
            }
        }

        public override bool equalsWith(ITransformInfo other)
        {
            if (other is _BoxTextSymbolTransformInfo)
            {
                // Sizes count as equal only when both are null, or both are set and equal; one
                // null and one set gives false.
                if (this.symbolSize == null && (other as _BoxTextSymbolTransformInfo).symbolSize == null)
                {
                    return this.text == (other as _BoxTextSymbolTransformInfo).text
                        && base.equalsWith(other);
                }
                else if (this.symbolSize != null && (other as _BoxTextSymbolTransformInfo).symbolSize != null)
                {
                    return this.symbolSize.equalsWith((other as _BoxTextSymbolTransformInfo).symbolSize)
                        && this.text == (other as _BoxTextSymbolTransformInfo).text
                        && base.equalsWith(other);
                }
            }
            return false;
        }

        public override ITransformInfo clone()
        {
            var info = new _BoxTextSymbolTransformInfo();
            info.assign(this);
            return info;
        }
    }
}
