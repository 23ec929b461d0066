/*
 * Describes an image annotation overlay: its source, optional width, height and rotation angle,
 * and the annotation settings it inherits. The type is fixed to "Image" in the constructor, and
 * the overridden property's empty setter ignores any assignment, so it stays read-only in effect.
 * All four image fields start null and are then filled from the optional JSON element. Each setter
 * stores a new value only when it differs from the current one, and none validates.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _ImageOverlayOption : _AnnotationOverlayOption, IImageOverlayOption
    {
        double? _width;
        double? _height;
        double? _angle;
        string _source;

        [JsonConverter(typeof(_StringConverter), true)]
        /** @inheritdoc */
        public override string type { get => __type; set { } }

        [JsonConverter(typeof(_NumberOrNullOrAutoNumberConverter), true)]
        /**
         * 取得或设置要显示的图片大小。
         * @type {?(number|string)}
         */
        public double? width
        {
            get => _width;
            set
            {
                if (_width == value)
                {
                    return;
                }

                _width = value;
            }
        }

        [JsonConverter(typeof(_NumberOrNullOrAutoNumberConverter), true)]
        /**
         * 取得或设置要显示的图片大小。
         * @type {?(number|string)}
         */
        public double? height
        {
            get => _height;
            set
            {
                if (_height == value)
                {
                    return;
                }

                _height = value;
            }
        }

        [JsonConverter(typeof(_NumberConverter), true)]
        /**
         * 取得或设置图片的旋转角度。单位为角度；正向顺时针方向。
         * @type {?number}
         */
        public double? angle
        {
            get => _angle;
            set
            {
                // A null angle always accepts the new value. Otherwise the value is replaced only
                // when it differs.
                if (_angle == null || _angle != value)
                {
                    _angle = value;
                }
            }
        }

        [JsonConverter(typeof(_StringConverter), true)]
        /**
         * 取得或设置图片地址。可以是一个外部链接或 Data URL 。
         * 例如：https://example.com/img.png，data:image/png;base64,iVBORw0KGgoAAA...（该 URL 仅为示例，图片数据不完整）
         * @type {string}
         */
        public string source
        {
            get => _source;
            set
            {
                if (_source != value)
                {
                    _source = value;
                }
            }
        }

        public _ImageOverlayOption(JsonElement? option = null, Boolean strictMode = false) : base(null, strictMode)
        {
            // This is set before deserialization, so the type already reads Image no matter what
            // the JSON holds.
            __type = "Image";
            _width = null;
            _height = null;
            _angle = null;
            _source = null;
            if (option != null)
            {
                OptionSerializer.deserialize(this, option);
            }
        }

    }
}
