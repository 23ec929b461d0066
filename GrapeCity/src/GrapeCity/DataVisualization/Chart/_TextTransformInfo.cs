/*
 * Holds the transform state of a text element by adding text and a _lerped flag to the anchored
 * transform info. init resets both fields, while assign and clone copy them along with the base
 * state. equalsWith compares text before the base fields. lerp interpolates the anchored values
 * only when the connection points differ, and _lerped records whether it did.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _TextTransformInfo : _AnchoredTransformInfo
    {
        public bool? _lerped { get; set; }

        public string text { get; set; }

        public override void init()
        {
            base.init();
            text = null;
            _lerped = null;
        }

        public override void assign(ITransformInfo info)
        {
            base.assign(info);

            // A non-_TextTransformInfo argument makes textValue null, so the next line throws
            // NullReferenceException.
            _TextTransformInfo textValue = info as _TextTransformInfo;

            text = textValue.text;

            _lerped = textValue._lerped;
        }

        public override void lerp(ITransformInfo start, ITransformInfo end, double t)
        {
            _TextTransformInfo startValue = start as _TextTransformInfo;

            _TextTransformInfo endValue = end as _TextTransformInfo;

            // When the connection points are equal, base.lerp is skipped, so the base fields keep
            // the values they had before this call.
            if (!startValue.connectionPoint.equalsWith(endValue.connectionPoint))
            {
                base.lerp(startValue, endValue, t);
                _lerped = true;
            }
            else
            {
                _lerped = false;
            }

            // The text is interpolated on every call, whichever branch ran.
            text = _LerpUtil.lerpString(startValue.text, endValue.text, t);
        }

        public override bool equalsWith(ITransformInfo other)
        {
            if (!(other is _TextTransformInfo))
            {
                return false;
            }
            else if (!(text == (other as _TextTransformInfo).text))
            {
                return false;
            }
            else
            {
                return base.equalsWith(other as _TextTransformInfo);
            }
        }

        public override ITransformInfo clone()
        {
            _TextTransformInfo newValue = new _TextTransformInfo();
            // assign copies the base state first and then text and _lerped, so the clone matches
            // this instance.
            newValue.assign(this);
            return newValue;
        }
    }
}
