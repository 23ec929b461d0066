using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using System;

namespace GrapeCity.ActiveReports.Rendering.Components.Bullet
{
    /// <summary>
    /// Represents a BulletChart style.
    /// </summary>
    public enum BulletType
    {
        /// <summary>
        /// Represents a horizontal rendering of a BulletChart.
        /// </summary>
        Horizontal,
        /// <summary>
        /// Represents a vertical rendering of a BulletChart.
        /// </summary>
        Vertical
    }
     /// <summary>
     /// Defines the shape of Bullet marker.
     /// </summary>
    public enum MarkerShape
    {
        /// <summary>
        /// Represents the line style marker shape.
        /// </summary>
        Line,
        /// <summary>
        /// Represents the dot style marker shape.
        /// </summary>
        Dot,
        /// <summary>
        /// Represents the square style marker shape.
        /// </summary>
        Square
    }

    /// <summary>
    /// Represents a BulletChart tick mark style.
    /// </summary>
    public enum TickMark
    {
        /// <summary>
        /// Represents a TickMark that isn't visible.
        /// </summary>
        None,
        /// <summary>
        /// Represents a TickMark that is shown inside the axis, or pointing towards the Bar.
        /// </summary>
        Inside,
        /// <summary>
        /// Represents a TickMark that is shown outside the axis.
        /// </summary>
        Outside
    }

    /// <summary>
    ///Represents the Bullet Chart item.
    /// </summary>
    public interface IBulletChart
    {
        /// <summary>
        /// Gets the type of a BulletChart item.
        /// </summary>
        BulletType BulletType { get; }

        /// <summary>
        /// Gets the value of Bulletchart item.
        /// </summary>
        double Value { get;  }

        /// <summary>
        /// Gets a Boolean value that determines whether the BulletChart has a value.
        /// </summary>
        bool HasValue { get;  }

        /// <summary>
        /// Gets the Marker value of a bullet chart item.
        /// </summary>
        double? MarkerValue { get; }

        /// <summary>
        /// Gets a <see cref="MarkerShape"/> value that determines the shape of the Marker.
        /// </summary>
        MarkerShape MarkerShape { get; }

        /// <summary>
        /// Gets the color of a Value objects.
        /// </summary>
        System.Drawing.Color ValueColor { get;  }

        /// <summary>
        ///Gets the background color.
        /// </summary>
        System.Drawing.Color BackgroundColor { get; }

        /// <summary>
        /// Gets the <see cref="LineStyle"/> Properties of the Marker.
        /// </summary>
        LineStyle MarkerStyle { get; }

        /// <summary>
        /// Gets the Collection of <see cref="Range"/> defined in a BulletChart item.
        /// </summary>
        RangeCollection Ranges { get; }

        /// <summary>
        /// Gets the Min value of a Bullet chart.
        /// </summary>
        double? Min { get; }

        /// <summary>
        /// Gets the Max value of a Bullet chart.
        /// </summary>
        double? Max { get; }

        /// <summary>
        /// Gets the Interval value of a Bullet chart.
        /// </summary>
        double? Interval { get; }

        /// <summary>
        /// Gets the <see cref="LineStyle"/> properties of a TickLine.
        /// </summary>
        LineStyle TickLineStyle { get; }

        /// <summary>
        /// Gets the <see cref="TickMark"/> style of a TickMark.
        /// </summary>
        TickMark TickMark { get; }

        /// <summary>
        /// Gets a Boolean value that determines whether the Labels associated with the TickMarks are shwon or not.
        /// </summary>
        bool ShowLabels { get; }

        /// <summary>
        /// Gets the label format of a BulletChart item. 
        /// </summary>
        string LabelFormat { get; }

        /// <summary>
        /// Gets the  <see cref="TextStyle"/> properties of a BulletChart Label.
        /// </summary>
        TextStyle LabelStyle { get; }
    }
}
