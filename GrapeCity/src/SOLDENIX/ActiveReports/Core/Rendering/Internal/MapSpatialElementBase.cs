/*
 * Holds the properties that every map spatial element shares. Hidden, the offsets, transparency
 * and shadow intensity arrive as Lazy values and are computed on the first read of their property.
 * Name and shape are fixed by the constructor, while the action and data-element fields are set
 * afterwards by the code that creates the element.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal abstract class MapSpatialElementBase : IMapSpatialElement
    {
        private readonly Lazy<bool> _hidden;
        private readonly Lazy<double> _offsetX;
        private readonly Lazy<double> _offsetY;
        private readonly Lazy<double> _transparency;
        private readonly Lazy<double> _shadowIntensity;
        /// <summary>
        /// May never be assigned. The Values getter turns null into an empty sequence, so callers
        /// can enumerate it without a null check.
        /// </summary>
        private IEnumerable<KeyValuePair<string, object>> _values;
        private string _name;
        private GeoShape _shape;
        private IAction _action;
        private string _dataElementLabel;
        private string _dataElementName;
        private DataElementOutput _dataElementOutput;

        protected MapSpatialElementBase(string name, GeoShape shape, Lazy<bool> hidden, Lazy<double> offsetX, Lazy<double> offsetY, Lazy<double> transparency, Lazy<double> shadowIntensity)
        {
            this.Name = name;
            this.Shape = shape;
            this._hidden = hidden;
            this._offsetX = offsetX;
            this._offsetY = offsetY;
            this._transparency = transparency;
            this._shadowIntensity = shadowIntensity;
        }

        /// <summary>
        /// The setters are private and are used only by the constructor, so name and shape cannot
        /// change after construction.
        /// </summary>
        public string Name { get => this._name; private set => this._name = value; }

        public GeoShape Shape { get => this._shape; private set => this._shape = value; }

        /// <summary>
        /// The first read runs the Lazy's factory, so any error from evaluating the expression
        /// appears here rather than in the constructor.
        /// </summary>
        public double OffsetX => this._offsetX.Value;

        public double OffsetY => this._offsetY.Value;

        public bool Hidden => this._hidden.Value;
        public double Transparency => this._transparency.Value;
        public double ShadowIntensity => this._shadowIntensity.Value;


        public IAction Action { get => this._action; set => this._action = value; }

        public string DataElementLabel { get => this._dataElementLabel; set => this._dataElementLabel = value; }
        public string DataElementName { get => this._dataElementName; set => this._dataElementName = value; }
        public DataElementOutput DataElementOutput { get => this._dataElementOutput; set => this._dataElementOutput = value; }

        public IEnumerable<KeyValuePair<string, object>> Values 
        { 
            get
            {
                return this._values ?? Enumerable.Empty<KeyValuePair<string, object>>();
            }
            set => this._values = value;
        }
    }
}
