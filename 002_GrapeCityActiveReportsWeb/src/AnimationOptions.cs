using GrapeCity.ActiveReports.Web.Internal;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;

namespace GrapeCity.ActiveReports.Web
{
    /// <summary>
    /// The options to control animation effects while loading or updating chart or table.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class AnimationOptions
    {
        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public override string ToString() => string.Empty;

        /// <summary>
        /// The options to control animation effects while loading the chart.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public LoadChartAnimationOptions LoadChart { get; set; } = new LoadChartAnimationOptions();

        /// <summary>
        /// The options to control animation effects while updating the chart.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public HoverChartAnimationOptions HoverChart { get; set; } = new HoverChartAnimationOptions();

        /// <summary>
        /// The options to control animation effects while updating the table.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        public HoverTableAnimationOptions HoverTable { get; set; } = new HoverTableAnimationOptions();
    }

    /// <summary>
    /// The options to control animation effects while loading the chart.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class LoadChartAnimationOptions
    {
        /// <summary>
        /// Whether to use animation when loading the chart.
        /// </summary>
        [LocalizedDescription("Properties_AnimationOptions_LoadChart_Enabled")]
        [NotifyParentProperty(true)]
        [DefaultValue(false)]
        public bool Enabled { get; set; }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public override string ToString() => string.Empty;
    }

    /// <summary>
    /// The options to control animation effects while updating the chart.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class HoverChartAnimationOptions
    {
        /// <summary>
        /// Whether to use animation when Updating the chart.
        /// </summary>
        [LocalizedDescription("Properties_AnimationOptions_HoverChart_Enabled")]
        [NotifyParentProperty(true)]
        [DefaultValue(false)]
        public bool Enabled { get; set; }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public override string ToString() => string.Empty;
    }

    /// <summary>
    /// The options to control animation effects while updating the table.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class HoverTableAnimationOptions
    {
        /// <summary>
        /// Whether to use animation when hovering on the table.
        /// </summary>
        [LocalizedDescription("Properties_AnimationOptions_HoverTable_Enabled")]
        [NotifyParentProperty(true)]
        [DefaultValue(false)]
        public bool Enabled { get; set; }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public override string ToString() => string.Empty;

        /// <summary>
        /// The text color of the table when hovering on it.
        /// </summary>
        [LocalizedDescription("Properties_AnimationOptions_HoverTable_TextColor")]
        [NotifyParentProperty(true)]
        [DefaultValue(typeof(Color), "Black")]
        public Color TextColor { get; set; } = Color.Black;
        
        /// <summary>
        /// The background color of the table when hovering on it.
        /// </summary>
        [LocalizedDescription("Properties_AnimationOptions_HoverTable_BackgroundColor")]
        [NotifyParentProperty(true)]
        [DefaultValue(typeof(Color), "Gray")]
        public Color BackgroundColor { get; set; } = Color.Gray;
    }
}
