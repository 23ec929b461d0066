/*
 * Edits a chart's area collection using the componentless collection editor. Each new area is
 * created as ChartArea(true), and each removed Item gets Destroy(true) before the base removal
 * handling runs.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Chart;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    /// <summary>
    /// ChartAreasEditor
    /// </summary>
    internal sealed class ChartAreasEditor : ComponentlessCollectionEditor
    {
        public ChartAreasEditor(Type type)
            : base(type)
        { }

        protected override object CreateInstance(Type itemType)
        {
            return new ChartArea(true);
        }

        protected override void DestroyInstance(object instance)
        {
            var item = instance as Item;
            item?.Destroy(true);
            base.DestroyInstance(instance);
        }
    }
}
