/*
 * Presents one sort rule in the property grid: its sort expression, offered with a field-list
 * converter, its direction, and a read-only label numbered from a counter shared by all instances.
 * Creating a designer raises the counter, and disposing one lowers it, at most once per instance.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Design.Resources.Ddr;
    using System;
    using System.ComponentModel;

    using ardc = GrapeCity.ActiveReports.PageReportModel;

    internal sealed class SortByDesigner : ItemDesignerBase<ardc.SortBy>
    {
        #region Fields
        /// <summary>
        /// Shared by every instance, so labels are numbered across all sort collections alive at
        /// the same time, not per collection.
        /// </summary>
        private static int _id;
        private bool _disposed;
        #endregion

        #region Constructors
        public SortByDesigner(SortBy item)
            : base(item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            this.Component = item;
            this.AddProperty(
                item,
                propertyExpression: x => x.SortExpression,
                attributes: new Attribute[]
                    {
                        Categories.Data,
                        new TypeConverterAttribute(typeof(FieldsListStringExpressionInfoConverter)),
                        new DisplayNameAttribute(Resources.SortByDesigner_SortExpression_DisplayName),
                        new DescriptionAttribute(Resources.SortByDesigner_SortExpression_Description),
                    });
            this.AddProperty(
                item,
                propertyExpression: x => x.Direction,
                attributes: new Attribute[]
                    {
                        Categories.Data,
                        new DisplayNameAttribute(Resources.SortByDesigner_Direction_DisplayName),
                        new DescriptionAttribute(Resources.SortByDesigner_Direction_Description),
                    });
            // The first designer gets SortExpression1; after two are created and one is disposed,
            // the next is labelled SortExpression2.
            this.Name = $"SortExpression{++_id}";
            this.AddProperty(
                this,
                propertyExpression: x => x.Name,
                attributes: new Attribute[]
                {
                        Categories.Data,
                });
        }
        #endregion

        #region Methods
        public override void Dispose()
        {
            // Stops repeated Dispose calls from lowering the counter more than once.
            if (this._disposed)
            {
                return;
            }
            _id--;
            base.Dispose();
            this._disposed = true;
        }
        #endregion

        /// <summary>
        /// Fixed at construction; later changes to the counter do not rename it.
        /// </summary>
        [ReadOnly(true)]
        public string Name { get; }
    }
}
