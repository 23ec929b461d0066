/*
 * Wraps a CSS color string as an IColor tagged CssColor, with lazily created shared instances for
 * a "none" color and two default colors. Equality compares color strings, but only against other
 * _CssColor objects.
 */
using System;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CssColor : ICssColor, IColor, IEquatable<IColor>
    {
        private string _color;
        private ColorType _type;

        private static IColor _noneColor;
        /// <summary>
        /// For a static method, Synchronized locks on the type, so concurrent first calls create a
        /// single instance and later calls return the cached one.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static IColor NoneColor()
        {
            return _noneColor != null ? _noneColor : _noneColor = new _CssColor("none");
        }

        private static IColor _defaultStyleColorValue;
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static IColor _defaultStyleColor()
        {
            return _defaultStyleColorValue != null ? _defaultStyleColorValue : _defaultStyleColorValue = new _CssColor("#666666");
        }


        private static IColor _defaultBarLineStrokeValue;
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static IColor _defaultBarLineStroke()
        {
            return _defaultBarLineStrokeValue != null ? _defaultBarLineStrokeValue : _defaultBarLineStrokeValue = new _CssColor("#000000");
        }


        /// <summary>
        /// A null color becomes "none", so new _CssColor(null) compares equal to NoneColor().
        /// </summary>
        public _CssColor(string color)
        {
            this.type = ColorType.CssColor;
            if (color != null)
            {
                this.color = color;
            }
            else
            {
                this.color = "none";
            }
        }

        public string color
        {
            get => this._color;
            // The setters are private, so color and type are fixed once the constructor finishes.
            private set => this._color = value;
        }

        public ColorType type
        {
            get => this._type;
            private set => this._type = value;
        }

        /// <summary>
        /// Other IColor implementations are never equal, even when they carry the same text, and
        /// the string comparison is case-sensitive, so "#FFF" and "#fff" differ.
        /// </summary>
        public bool equalsWith(IColor other)
        {
            if (other == null)
            {
                return false;
            }
            else if (this == other)
            {
                return true;
            }
            else if (other is _CssColor)
            {
                return this.color == (other as _CssColor).color;
            }
            else
            {
                return false;
            }
        }
    }
}
