/*
 * Per-child options that ItemLayout stores. They hold either docked alignment across the layout
 * axis or floating alignment with margins, plus a size cap for fixed docked items.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;
    using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

    internal struct LegendLayoutOptions
    {
        private float maxWidthRatio;

        public bool IsFloating;

        public ItemLayout.Alignment Alignment;

        public Alignment FloatingAlignment;

        public int MarginX;

        public int MarginY;

        /// <summary>
        /// Share of the available main-axis length that a fixed-size docked item may take; 0 means
        /// no cap.
        /// </summary>
        public float MaxWidthRatio
        {
            get
            {
                return this.maxWidthRatio;
            }

            set
            {
                this.maxWidthRatio = value;
            }
        }

        public LegendLayoutOptions(ItemLayout.Alignment a)
        {
            this.IsFloating = false;
            this.Alignment = a;
            this.FloatingAlignment = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Auto;
            this.MarginX = this.MarginY = 0;
            this.maxWidthRatio = 0f;
        }

        /// <summary>
        /// Floating constructor: negative margins become 0 and the docked Alignment is set to Near.
        /// </summary>
        public LegendLayoutOptions(Alignment a, int x, int y)
        {
            this.IsFloating = true;
            this.FloatingAlignment = a;
            this.MarginX = Math.Max(0, x);
            this.MarginY = Math.Max(0, y);
            this.Alignment = ItemLayout.Alignment.Near;
            this.maxWidthRatio = 0;
        }
    }
}
