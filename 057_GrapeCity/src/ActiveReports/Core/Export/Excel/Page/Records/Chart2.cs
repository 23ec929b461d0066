/*
 * Presents a chart sheet as a facade whose members forward to the wrapped ChartSheet, so every
 * read and write goes straight to that model and nothing is cached here. Format-like members such
 * as Walls, ChartArea, Floor, Legend or PlotArea build a fresh wrapper object around the model's
 * sub-object on each access, so two reads give different wrapper instances over the same state.
 * Indexed members take one-based positions and shift them to the model's zero-based ones.
 * ChartTitle receives this facade so that deleting the title can clear HasTitle here.
 */
using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Common;
using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal class Chart2 : Sheet
    {
        /// <summary>
        /// The chart model behind all members; it is set once by the constructor and never
        /// replaced.
        /// </summary>
        private ChartSheet _sheet;
                
        /// <summary>
        /// Passes the same ChartSheet to the Sheet base constructor and keeps it here, so
        /// base-class members and this class work on one model object.
        /// </summary>
        internal Chart2(ChartSheet sheet)
            : base(sheet)
        {
            _sheet = sheet;
        }

        /// <summary>
        /// Returns a new SeriesFormat over the model's walls each time; edits made through it land
        /// on the model, not on the wrapper.
        /// </summary>
        public SeriesFormat Walls
        {
            get
            {
                return new SeriesFormat(_sheet.Walls);
            }
        }

       

        /// <summary>
        /// Only SheetVisible reads as true, and any other visibility state reads as false. Setting
        /// true writes SheetVisible and setting false writes SheetHidden, so this two-state
        /// property never writes any other visibility value.
        /// </summary>
        public bool Visible
        {
            get { return _sheet.Visibility == SheetVisibility.SheetVisible ? true : false; }
            set
            {
                if (value == true)
                {
                    _sheet.Visibility = SheetVisibility.SheetVisible;
                }
                else
                {
                    _sheet.Visibility = SheetVisibility.SheetHidden;
                }
            }
        }



        public bool AutoScaling
        {
            get { return _sheet.AutoScaling; }
            set { _sheet.AutoScaling = value; }
        }

        public ChartArea2 ChartArea
        {
            get
            {
                return new ChartArea2(_sheet.ChartArea);
            }
        }

        /// <summary>
        /// Passes this facade along with the title model, so that ChartTitle.Delete can turn
        /// HasTitle off here rather than removing the title model itself.
        /// </summary>
        public ChartTitle ChartTitle
        {
            get
            {
                return new ChartTitle(_sheet.ChartTitle, this);
            }
        }

        public ChartType ChartType
        {
            get { return _sheet.ChartType; }
            set { _sheet.ChartType = value; }
        }

        /// <summary>
        /// DepthPercent, Elevation, GapDepth, HeightPercent and Perspective are long here and are
        /// forwarded without conversion or bounds checks.
        /// </summary>
        public long DepthPercent
        {
            get { return _sheet.DepthPercent; }
            set { _sheet.DepthPercent = value; }
        }

        public DisplayBlanksAs DisplayBlanksAs
        {
            get { return _sheet.DisplayBlanksAs; }
            set { _sheet.DisplayBlanksAs = value; }
        }

        public long Elevation
        {
            get { return _sheet.Elevation; }
            set { _sheet.Elevation = value; }
        }

        public Floor Floor
        {
            get 
            {
                return new Floor(_sheet.Floor); 
            }
        }

        public long GapDepth
        {
            get { return _sheet.GapDepth; }
            set { _sheet.GapDepth = value; }
        }

        public bool HasAxis
        {
            get { return _sheet.HasAxis; }
            set { _sheet.HasAxis = value; }
        }

        public bool HasLegend
        {
            get { return _sheet.HasLegend; }
            set { _sheet.HasLegend = value; }
        }

        public bool HasTitle
        {
            get { return _sheet.HasTitle; }
            set { _sheet.HasTitle = value; }
        }

        public long HeightPercent
        {
            get { return _sheet.HeightPercent; }
            set { _sheet.HeightPercent = value; }
        }
        
        public long Index
        {
            get { return _sheet.Index; }
        }

        public Legend Legend
        {
            get { return new Legend(_sheet.Legend); }
        }

        public PageSetupWrapper PageSetup
        {
            get { return new PageSetupWrapper(_sheet.PageSetup); }
        }

        public long Perspective
        {
            get { return _sheet.Perspective; }
            set { _sheet.Perspective = value; }
        }

        public StyleWrapper PlotArea
        {
            get { return new StyleWrapper(_sheet.PlotArea); }
        }

        public bool RightAngleAxes
        {
            get { return _sheet.RightAngleAxes; }
        }

        public float Rotation
        {
            get { return _sheet.Rotation; }
        }

        /// <summary>
        /// The four Axes overloads forward their arguments to the matching model overload. The
        /// three that name a type or a group wrap a single axis, and the parameterless one wraps
        /// the whole axis collection.
        /// </summary>
        public Axis Axes(AxisType type, AxisGroup axisGroup)
        {
            return new Axis(_sheet.Axes(type, axisGroup));
        }

        public Axis Axes(AxisType type)
        {
            return new Axis(_sheet.Axes(type));
        }

        public Axis Axes(AxisGroup axisGroup)
        {
            return new Axis(_sheet.Axes(axisGroup));
        }

        public AxisCollection Axes()
        {
            return new AxisCollection(_sheet.Axes());
        }

        /// <summary>
        /// Removes the chart model from its owning workbook; this facade still holds the model
        /// reference afterwards.
        /// </summary>
        public void Delete()
        {
            _sheet.Workbook.RemoveChart(_sheet);
        }

        /// <summary>
        /// Takes a one-based position, so SeriesCollection(1) reads the model's series at index 0.
        /// </summary>
        public ChartSeries2 SeriesCollection(int index)
        {
            return new ChartSeries2(_sheet.SeriesCollection(index - 1));
        }

        /// <summary>
        /// Without an index, this wraps the model's whole series collection instead of a single
        /// series.
        /// </summary>
        public ChartSeriesCollection SeriesCollection()
        {
            return new ChartSeriesCollection(_sheet.SeriesCollection());
        }


        /// <summary>
        /// Returns the model's result unchanged; the password check itself happens in the model.
        /// </summary>
        public bool Unprotect(string password)
        {
            return _sheet.Unprotect(password);
        }

        /// <summary>
        /// BubbleScale through VaryByCategories are plain pass-throughs. Values are handed to the
        /// model unchanged with no range checks in this class, so any validation is the model's.
        /// </summary>
        public int BubbleScale
        {
            get
            {
                return _sheet.BubbleScale;
            }
            set
            {
                _sheet.BubbleScale = value;
            }
        }

        public int DoughnutHoleSize
        {
            get
            {
                return _sheet.DoughnutHoleSize;
            }
            set
            {
                _sheet.DoughnutHoleSize = value;
            }
        }

        /// <summary>
        /// Wraps the model's DownBars in UpDownBars, while UpBars below is wrapped as a
        /// ChartElementFormat, so the two bar sets expose different members.
        /// </summary>
        public UpDownBars DownBars
        {
            get
            {
                return new UpDownBars(_sheet.DownBars);
            }
        }

        public DropLinesFormat DropLines
        {
            get
            {
                return new DropLinesFormat(_sheet.DropLines);
            }
        }

        public int FirstSliceAngle
        {
            get
            {
                return _sheet.FirstSliceAngle;
            }
            set
            {
                _sheet.FirstSliceAngle = value;
            }
        }

        public int GapWidth
        {
            get
            {
                return _sheet.GapWidth;
            }
            set
            {
                _sheet.GapWidth = value;
            }
        }

        public bool HasDropLines
        {
            get
            {
                return _sheet.HasDropLines;
            }
            set
            {
                _sheet.HasDropLines = value;
            }
        }

        public bool HasHiLoLines
        {
            get
            {
                return _sheet.HasHiLoLines;
            }
            set
            {
                _sheet.HasHiLoLines = value;
            }
        }

        public bool HasRadarAxisLabels
        {
            get
            {
                return _sheet.HasRadarAxisLabels;
            }
            set
            {
                _sheet.HasRadarAxisLabels = value;
            }
        }

        public bool HasSeriesLines
        {
            get
            {
                return _sheet.HasSeriesLines;
            }
            set
            {
                _sheet.HasSeriesLines = value;
            }
        }

        public bool HasUpDownBars
        {
            get
            {
                return _sheet.HasUpDownBars;
            }
            set
            {
                _sheet.HasUpDownBars = value;
            }
        }

        public HiLoLinesFormat HiLoLines
        {
            get
            {
                return new HiLoLinesFormat(_sheet.HiLoLines);
            }
        }


        public int Overlap
        {
            get
            {
                return _sheet.Overlap;
            }
            set
            {
                _sheet.Overlap = value;
            }
        }

        public DefinedName SeriesLines
        {
            get
            {
                return new DefinedName(_sheet.SeriesLines);
            }
        }

        public bool ShowNegativeBubbles
        {
            get
            {
                return _sheet.ShowNegativeBubbles;
            }
            set
            {
                _sheet.ShowNegativeBubbles = value;
            }
        }

        public SizeRepresents SizeRepresents
        {
            get
            {
                return _sheet.SizeRepresents;
            }
            set
            {
                _sheet.SizeRepresents = value;
            }
        }

        public ChartElementFormat UpBars
        {
            get
            {
                return new ChartElementFormat(_sheet.UpBars);
            }
        }

        public bool VaryByCategories
        {
            get
            {
                return _sheet.VaryByCategories;
            }
            set
            {
                _sheet.VaryByCategories = value;
            }
        }
    }
}
