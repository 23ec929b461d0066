/*
 * Holds the animated state of a text element: the anchored position from the base class plus the
 * text string. It also records whether the last interpolation moved the position. Text is always
 * interpolated, while position is interpolated only when the start and end connection points
 * differ.
 */
using System;
namespace GrapeCity.DataVisualization.Chart
{
    public class _TextTransformInfo : _AnchoredTransformInfo
    {
        /// <summary>
        /// Null after init; set to true or false by each lerp.
        /// </summary>
        private Nullable<bool> _lerpedValue;
        private string _textValue;
        public Nullable<bool> _lerped
        {
            get { return this._lerpedValue; }
            set { this._lerpedValue = value; }
        }
        public string text
        {
            get { return this._textValue; }
            set { this._textValue = value; }
        }
        public override void init()
        {
            base.init();
            this.text = null;
            this._lerped = default(Nullable<bool>);
        }
        public override void assign(ITransformInfo info)
        {
            base.assign(info);
            // The cast assumes info is a _TextTransformInfo; any other type leaves @this null and
            // the next line throws.
            _TextTransformInfo @this = info as _TextTransformInfo;
            this.text = @this.text;
            this._lerped = @this._lerped;
        }
        public override void lerp(ITransformInfo start, ITransformInfo end, double t)
        {
            _TextTransformInfo startInfo = start as _TextTransformInfo;
            _TextTransformInfo endInfo = end as _TextTransformInfo;
            // When both connection points are equal, base.lerp is skipped, the inherited position
            // is left untouched and _lerped becomes false.
            if (!startInfo.connectionPoint.equalsWith(endInfo.connectionPoint))
            {
                base.lerp(startInfo, endInfo, t);
                this._lerped = true;
            }
            else
            {
                this._lerped = false;
            }
            // This runs in both branches, so text changes even when the position does not.
            this.text = _LerpUtil.lerpString(startInfo.text, endInfo.text, t);
        }
        public override bool equalsWith(ITransformInfo other)
        {
            if (!(other is _TextTransformInfo))
            {
                return false;
            }
            // Differing text returns false before the base fields are compared.
            if (!(this.text == (other as _TextTransformInfo).text))
            {
                return false;
            }
            return base.equalsWith(other as _TextTransformInfo);
        }
        public override ITransformInfo clone()
        {
            // The clone is filled through assign, so it picks up both the base fields and the text
            // fields.
            _TextTransformInfo @this = new _TextTransformInfo();
            @this.assign(this);
            return @this;
        }
    }
}
