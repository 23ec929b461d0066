/*
 * Presents one expression from a shared list as an editable designer object whose Expression
 * property writes back into that list. The designer's position in the list comes from its site
 * name. Each change updates its own component and the list slot, then reports the index through an
 * optional callback so an owning collection can raise a change notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
    internal class DesignExpression : ItemDesignerBase<ExpressionInfo>
    {
        private readonly IList<ExpressionInfo> _expressions;
        private readonly Action<int, DesignExpression> _itemChanged;

        /// <summary>
        /// Creates a new unsited designer over an empty string expression with no list. While it
        /// has no site, setting Expression changes only the component.
        /// </summary>
        public static DesignExpression Null => new DesignExpression(null, ExpressionInfo.EmptyString);

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public PropertyDescriptor ExpressionProperty { get; private set; }

        public DesignExpression(IList<ExpressionInfo> expressions, ExpressionInfo info, Action<int, DesignExpression> itemChanged = null) : base(info)
        {
            _expressions = expressions;
            _itemChanged = itemChanged;
            Component = info;
            ExpressionProperty = this.AddProperty<DesignExpression>(this, x => x.Expression, new TypeConverterAttribute(typeof(FieldsListStringExpressionInfoConverter)));
        }

        /// <summary>
        /// Parses the trailing number of the site name. For "Items.2" the last dot is at 5, which
        /// yields 2. A name without a dot is parsed whole, and an unsited designer gives -1. A name
        /// that does not end in an integer makes int.Parse throw.
        /// </summary>
        private int Index
        {
            get
            {
                if (Site == null)
                {
                    return -1;
                }

                var i = Site.Name.LastIndexOf('.');
                return int.Parse(i < 0 ? Site.Name : Site.Name.Substring(i + 1));
            }
        }
        
        [ExpressionBaseType(typeof(string))]
        public ExpressionInfo Expression
        {
            get => Component;
            set
            {
                // Assigning an equal value returns early, so the list is not written and the
                // change callback is not raised.
                if (Equals(Component, value))
                {
                    return;
                }               

                Component = value;

                // The component is set before the list write and the callback, so listeners see
                // the new value.
                int index = Index;
                if (index >= 0)
                {
                    _expressions[index] = value;
                    _itemChanged?.Invoke(index, this);
                }
            }
        }

        public override string ToString() => Component.ToString();
    }
}
