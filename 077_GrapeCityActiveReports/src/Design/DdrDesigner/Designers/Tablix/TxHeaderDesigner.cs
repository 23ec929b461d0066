/*
 * Wraps a tablix header for the designer: it registers hidden (non-browsable) property descriptors
 * for the header's size, its cell contents and its visibility Hidden expression. SetSize and
 * SetHidden write through those descriptors rather than assigning the model fields directly.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    internal sealed class TxHeaderDesigner : ItemDesignerBase, IItemDesigner<TablixHeader>
    {
        public readonly PropertyDescriptor SizeProperty;
        public readonly PropertyDescriptor HiddenProperty;

        public TxHeaderDesigner(TablixHeader tablixHeader)
        {
            if (tablixHeader == null)
                throw new ArgumentException(nameof(tablixHeader));
            Component = tablixHeader;
            CellContents = new CellContentsDesigner(tablixHeader.CellContents);
            // Kept in a field so SetSize can reuse the same descriptor for every size change.
            SizeProperty = AddProperty(tablixHeader, x => x.Size, new Attribute[] { BrowsableAttribute.No });
            AddProperty(this, x => x.CellContents, new Attribute[] { BrowsableAttribute.No });
            // A missing Visibility is created here because the Hidden descriptor below is bound to
            // this instance; SetHidden later writes to whatever Component.Visibility holds.
            if (tablixHeader.Visibility == null)
                tablixHeader.Visibility = new Visibility();
            HiddenProperty = AddProperty(tablixHeader.Visibility, x => x.Hidden, new Attribute[] { BrowsableAttribute.No });
        }

        [Browsable(false)]
        public TablixHeader Component { get; private set; }

        public CellContentsDesigner CellContents { get; private set; }

        public override bool SkipComponentChanged => true;
        public void SetSize(Length size)
        {
            SizeProperty.SetValue(Component, size);
        }

        public void SetHidden(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo info)
        {
            HiddenProperty.SetValue(Component.Visibility, info);
        }
    }
}
