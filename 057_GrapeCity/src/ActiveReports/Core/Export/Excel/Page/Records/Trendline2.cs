using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal class Trendline2
    {
        /// <summary>
        /// Every member reads or writes this trendline directly, with no caching or checking in the
        /// wrapper.
        /// </summary>
        private Trendline trendline;

        internal Trendline2(Trendline trendline)
        {
            this.trendline = trendline;
        }

        /// <summary>
        /// The Backward property returns or sets the period (in units) to which the trendline extends backward.
        /// </summary>
        public long Backward
        {
            get
            {
                return trendline.Backward;
            }
            set
            {
                // Backward is passed on unchecked, so its range rules are those of the underlying
                // trendline.
                trendline.Backward = value;
            }
        }

        /// <summary>
        /// The Border property returns the Border object that represents the border of the specified object.
        /// </summary>
        public CellBorder2 Border
        {
            get
            {
                // Each read wraps the trendline's border in a new CellBorder2.
                return new CellBorder2(trendline.Border);
            }
        }

        /// <summary>
        /// The DisplayEquation property returns or sets a value that indicates if the equation for the trendline is displayed.
        /// </summary>
        public bool DisplayEquation
        {
            get
            {
                return trendline.DisplayEquation;
            }
            set
            {
                trendline.DisplayEquation = value;
            }
        }

        /// <summary>
        /// The DisplayRSquared property returns or sets a Boolean value that indicates whether the R-squared value is displayed on the chart for the specified trendline.
        /// </summary>
        public bool DisplayRSquared
        {
            get
            {
                return trendline.DisplayRSquared;
            }
            set
            {
                trendline.DisplayRSquared = value;
            }
        }

        /// <summary>
        /// The Forward property returns or sets the number of units (periods) by which the trendline is extended forward.
        /// </summary>
        public long Forward
        {
            get
            {
                return trendline.Forward;
            }
            set
            {
                // Forward, like Backward, is passed on without a range check.
                trendline.Forward = value;
            }
        }

        /// <summary>
        /// Returns index number of the specified object.
        /// </summary>
        public long Index
        {
            // The index comes from the trendline itself and is read only.
            get { return trendline.Index; }
        }

        /// <summary>
        /// The Intercept property returns or sets the value at which the trendline crosses the value axis.
        /// </summary>
        public double Intercept
        {
            get
            {
                return trendline.Intercept;
            }
            set
            {
                // The intercept is stored as given. How it relates to InterceptIsAuto is left to
                // the underlying trendline.
                trendline.Intercept = value;
            }
        }

        /// <summary>
        /// The InterceptIsAuto property returns or sets a Boolean value that indicates whether the trendline crosses the value axis if the Intercept property is not set or is set to NULL.
        /// </summary>
        public bool InterceptIsAuto
        {
            get
            {
                return trendline.InterceptIsAuto;
            }

            set
            {
                // This flag is set separately from Intercept; this wrapper does not keep the two
                // in step.
                trendline.InterceptIsAuto = value;
            }
        }

        /// <summary>
        /// Returns or sets the name of the trendline.
        /// </summary>
        public string Name
        {
            get
            {
                return trendline.Name;
            }
            set
            {
                // The name is stored as given, and NameIsAuto is not cleared here.
                trendline.Name = value;
            }
        }

        /// <summary>
        /// The NameIsAuto property returns or sets a Boolean value that indicates whether the trendline has an automatic name.
        /// </summary>
        public bool NameIsAuto
        {
            get
            {
                return trendline.NameIsAuto;
            }
            set
            {
                trendline.NameIsAuto = value;
            }
        }

        /// <summary>
        /// The Order property returns or sets a value that indicates the order of a polynomial trendline.
        /// </summary>
        public long Order
        {
            get
            {
                return trendline.Order;
            }
            set
            {
                // Order is passed through even when the type is not polynomial.
                trendline.Order = value;
            }
        }

        /// <summary>
        /// The Period property returns or sets a value that indicates the period of a moving-average trendline.
        /// </summary>
        public long Period
        {
            get
            {
                return trendline.Period;
            }
            set
            {
                // Period is passed through even when the type is not moving average.
                trendline.Period = value;
            }
        }

        /// <summary>
        /// The Type property returns or sets a value that represents the type of trendline.
        /// </summary>
        public GrapeCity.SharpCells.TrendlineType Type
        {
            get
            {
                return trendline.Type;
            }
            set
            {
                // Changing the type leaves Order and Period unchanged in this wrapper.
                trendline.Type = value;
            }
        }

        /// <summary>
        /// Clears formats from trendline.
        /// </summary>
        public void ClearFormats()
        {
            // This only passes the call on; its effect is decided by the underlying trendline.
            trendline.ClearFormats();
        }

        /// <summary>
        /// Deletes the trendline.
        /// </summary>
        public void Delete()
        {
            // After this call the wrapper still points at the deleted trendline.
            trendline.Delete();
        }
    }
}
