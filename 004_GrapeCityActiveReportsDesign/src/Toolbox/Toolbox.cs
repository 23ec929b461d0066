using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
    /// <summary>
    /// Provides a control containing a set of items located on the groups.
    /// </summary>
    [Serializable]
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(CommonResources), "CommonResources.Toolbox.bmp")]
    [LocalizedDescription("Desc_Toolbox")]
    public sealed class Toolbox : BaseToolbox
    {
        /// <summary>
        /// Creates an instance of the <see cref="Toolbox"/> class.
        /// </summary>
        public Toolbox()
        {
        }

        /// <summary>
        /// Plain check-style buttons that show only the item's display name.
        /// </summary>
        internal override Button CreateButton(System.Drawing.Design.ToolboxItem item)
        {
            return new Button
            {
                Text = item.DisplayName,
                ButtonStyle = ButtonStyle.Check,
                ToolboxItem = item
            };
        }
    }
}
