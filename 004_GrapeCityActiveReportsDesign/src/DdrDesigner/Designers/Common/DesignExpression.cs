/*
 * DesignExpression wraps one ExpressionInfo from a list so it can be edited through a property
 * descriptor. When its Expression is set to a different value, it writes that value back into the
 * list at the index parsed from its site name and then calls the change callback.
 * DesignExpressionCollection creates these designers over its own list. Its callback raises an
 * ItemChanged ListChanged event for that index, so bound views refresh the row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.UI.Utilities;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
    internal class DesignExpression : ItemDesignerBase<ExpressionInfo>
    {
        private readonly IList<ExpressionInfo> _expressions;
        private readonly Action<int, DesignExpression> _itemChanged;
        
        /// <summary>
        /// Each access returns a new designer with no list, no callback and an empty-string
        /// expression. Because it has no site, setting its Expression only replaces Component.
        /// </summary>
        public static DesignExpression Null => new(null, ExpressionInfo.EmptyString, null);

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public PropertyDescriptor ExpressionProperty { get; private set; }

        public DesignExpression(IList<ExpressionInfo> expressions, ExpressionInfo expression, Action<int, DesignExpression> itemChanged = null)
            : base(expression)
        {
            _expressions = expressions;
            _itemChanged = itemChanged;
            Component = expression;

            // The descriptor is kept so callers can bind to Expression through
            // FieldsListStringExpressionInfoConverter.
            ExpressionProperty = this.AddProperty(this, x => x.Expression, new TypeConverterAttribute(typeof(FieldsListStringExpressionInfoConverter)));
        }

        /// <summary>
        /// Takes the text after the last dot of the site name and parses it, so "Items.3" gives 3
        /// and "5" gives 5. With no site it gives -1. A non-numeric suffix makes int.Parse throw.
        /// </summary>
        private int Index
        {
            get
            {
                if (Site == null)
                    return -1;

                int dot = Site.Name.LastIndexOf('.');
                return int.Parse((dot < 0 ? Site.Name : Site.Name.Substring(dot + 1)));
            }
        }

        [ExpressionBaseType(typeof(string))]
        public ExpressionInfo Expression
        {
            get => Component;
            set
            {
                // An equal value returns early, so the list is not written and no change event
                // fires.
                if (Equals(Component, value))
                    return;
                Component = value;

                int index = Index;
                // An unsited designer (index -1) updates only its own component.
                if ( index >= 0 )
                {
                    // The list is updated before the callback so handlers read the new value.
                    _expressions[index] = value;
                    _itemChanged?.Invoke(index, this);
                }
            }
        }

        public override string ToString() => Component.ToString();
    }

    internal class DesignExpressionCollection : DesignCollection<ExpressionInfo, DesignExpression>
    {
        private readonly IList<ExpressionInfo> _expressions;

        internal DesignExpressionCollection(IList<ExpressionInfo> expressions)
        {
            // A null list is rejected before Initialize uses it.
            _expressions = expressions ?? throw new ArgumentNullException(nameof(expressions));

            Initialize(expressions);
        }

        /// <inheritdoc />
        protected override ExpressionInfo CreateItem(Type type) => ExpressionInfo.FromString(string.Empty);

        /// <summary>
        /// Every designer shares this collection's list and reports edits through
        /// ExpressionChanged.
        /// </summary>
        public override DesignExpression CreateDesigner(ExpressionInfo item) =>
            new DesignExpression(_expressions, item, ExpressionChanged);

        /// <summary>
        /// Converts a designer's edit into a ListChanged notification at the same index.
        /// </summary>
        private void ExpressionChanged(int index, DesignExpression expressionInfo)
        {
            OnListChanged(ListChangedType.ItemChanged, index, expressionInfo);
        }
    }
}
