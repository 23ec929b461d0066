using System.Runtime;

using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{	
    /// <summary>
    /// Ellipse annotation whose size defaults to 0 by 0 and whose angle is unset until given.
    /// </summary>
    public class _EllipseOverlayOption : _AnnotationOverlayOption, IEllipseOverlayOption
        {
        /**
         * Gets the type of the annotation element, which is always 'Ellipse'.
         */
        [JsonConverter(typeof(_StringConverter), true)]
        public override string type  {
            get {
                return __type;
            }

            // Writes are ignored so the type stays "Ellipse" even when JSON or a caller assigns
            // another value.
            set {
            }
        }
        

        /**
         * Gets or sets the height of the ellipse element.
         */
        [JsonConverter(typeof(_NumberConverter), true, 0)]
        public double height  {
            get {
                return this.b;
            }

            set {
                if (this.b == value) return;
              
                this.b = value;
            }
        }
        private double b = 0;

        /**
         * Gets or sets the width of the ellipse element.
         */
        [JsonConverter(typeof(_NumberConverter), true, 0)]
        public double width  {
            get {
                return this.a;
            }

            set {
                if (this.a == value) return;
              
                this.a = value;
            }
        }
        private double a = 0;

        /**
         * Gets or sets the rotation angle of the ellipse.
         */
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? angle  {
            get {
                return this.c;
            }

            set {
                // When no angle is held, any value including null is stored; otherwise only a
                // different value replaces it.
                if (!this.c.HasValue || this.c != value)
                {
                    this.c = value;
                }
            }
        }
        private double? c = default(double?);
        public _EllipseOverlayOption(System.Text.Json.JsonElement? option = null, bool strictMode = false): base(null, strictMode) {
          // Set before deserializing so the type is fixed to "Ellipse" whether or not JSON is
          // given.
          __type = "Ellipse";
          if (option != null)
          OptionSerializer.deserialize(this, option);
        }
    }
}
