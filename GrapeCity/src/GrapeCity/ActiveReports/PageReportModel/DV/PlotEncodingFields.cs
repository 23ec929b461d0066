/*
 * Models the fields bound to a chart encoding in two shapes: SimpleField keeps an ordered list of
 * FieldItem entries, and ComplexField keeps FieldItem entries keyed by subfield name. Each shape
 * also keeps a second store of bare expressions. Its Items setter rebuilds that store from the
 * assigned items, and its Items getter can rebuild the items from the store when a flag is set.
 * Equality starts in EncodingField, which matches on field kind, and ends in FieldItem, which
 * matches caption and expression.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    public abstract class EncodingField
    {
        public abstract FieldType Type { get; }

        public enum FieldType
        {
            Simple,
            Complex
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as EncodingField);
        }

        protected bool Equals(EncodingField other)
        {
            return other != null &&
                   Type == other.Type;
        }

        /// <summary>
        /// Hashing on the kind alone (Simple gives 0, Complex gives 1) stays consistent with the
        /// subclasses' stricter Equals, because objects they call equal always share a kind.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)Type;
        }
    }

    public class SimpleField : EncodingField
    {
        public SimpleField()
        {
            _items = new Collection<FieldItem>();
            _Values = new ExpressionInfoCollection();
        }

        private Collection<FieldItem> _items;
        private ExpressionInfoCollection _Values;

        public Collection<FieldItem> Items
        {
            get
            {
                // The flag is set only by the add and remove handlers wired in UpdateValues. While
                // it is true, every read rebuilds the list from _Values, and the items rebuilt
                // this way carry an expression and an empty caption.
                if(updateFieldItems)
                {
                    UpdateEncodingItems();
                }
                return _items;
            }
            set
            {
                // Assigning replaces the list wholesale, then re-derives _Values from it and
                // subscribes to the new collection's events; the previous _Values is dropped.
                _items = value;
                UpdateValues();
            }
        }

        private bool updateFieldItems = false;

        public override FieldType Type => FieldType.Simple;

        private void UpdateEncodingItems()
        {
            var v = new Collection<FieldItem>();
            foreach (var f in _Values.Select(x => new FieldItem(x)))
            {
                v.Add(f);
            }
            _items = v;
        }

        private void UpdateValues()
        {
            var v = new ExpressionInfoCollection();
            foreach (var f in _items.Select(x => x.Value))
            {
                v.Add(f);
            }
            _Values = v;
            _Values.ItemAdded += delegate { updateFieldItems = true; };
            _Values.ItemRemoved += delegate { updateFieldItems = true; };
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SimpleField);
        }

        private bool Equals(SimpleField other)
        {
            // base.Equals resolves to the protected EncodingField overload, which also rejects
            // null. The items are then compared in order, so the same items in a different order
            // make the fields unequal.
            return base.Equals(other) &&
                   Type == other.Type &&
                   EqualItems(Items, other.Items);
        }

        /// <summary>
        /// The counts must match first. Then position i of one list must equal position i of the
        /// other, so [A, B] against [B, A] fails at index 0.
        /// </summary>
        private static bool EqualItems(Collection<FieldItem> items1, Collection<FieldItem> items2)
        {
            if (items1.Count != items2.Count)
                return false;

            for (var i = 0; i < items1.Count; i++)
            {
                if (!items1[i].Equals(items2[i]))
                    return false;
            }

            return true;
        }
    }

    public class ComplexField : EncodingField
    {
        public ComplexField()
        {
            _Items = new Dictionary<string, FieldItem>();
            _Subfields = new Dictionary<string, ExpressionInfo>();

        }

        private Dictionary<string, FieldItem> _Items;
        private Dictionary<string, ExpressionInfo> _Subfields;

        private bool updateFieldItems = false;

        public Dictionary<string, FieldItem> Items
        {
            get
            {
                if (updateFieldItems)
                {
                    UpdateEncodingSubfields();
                }
                return _Items;
            }
            set
            {
                _Items = value;
                UpdateSubfields();
            }
        }

        public override FieldType Type => FieldType.Complex;

        private void UpdateEncodingSubfields()
        {
            var i = new Dictionary<string, FieldItem>();
            foreach (var f in _Subfields.Keys)
            {
                i.Add(f, new FieldItem(_Subfields[f]));
            }
            _Items = i;
        }
        private void UpdateSubfields()
        {
            var v = new Dictionary<string, ExpressionInfo>();
            foreach (var f in Items.Keys)
            {
                // Each item's Value is cast to string and parsed back into an ExpressionInfo, so
                // the subfield map holds freshly parsed expressions under the same keys as Items.
                v.Add(f, ExpressionInfo.Parse((string)Items[f].Value));
            }
            _Subfields = v;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ComplexField);
        }

        private bool Equals(ComplexField other)
        {
            return base.Equals(other) &&
                   Type == other.Type &&
                   EqualItems(Items, other.Items);
        }

        /// <summary>
        /// Unlike the list comparison, ordering is ignored here. Every key of the first map must
        /// exist in the second with an equal item, and equal counts mean the second map has no
        /// extra keys.
        /// </summary>
        private static bool EqualItems(Dictionary<string, FieldItem> items1, Dictionary<string, FieldItem> items2)
        {
            if (items1.Count != items2.Count)
                return false;

            foreach (var i in items1)
            {
                if (!items2.TryGetValue(i.Key, out FieldItem v))
                    return false;

                if (!i.Value.Equals(v))
                    return false;
            }

            return true;
        }
    }

    public class FieldItem
    {
        public FieldItem(ExpressionInfo value)
        {
            Value = value;
        }

        public FieldItem(ExpressionInfo value, string name) : this(value)
        {
            Caption = name;
        }

        public ExpressionInfo Value { get; set; }
        public string Caption { get; set; } = string.Empty;

        public override bool Equals(object obj)
        {
            return Equals(obj as FieldItem);
        }

        public bool Equals(FieldItem other)
        {
            // Captions compare as ordinal strings and expressions through ExpressionInfo.Equals.
            return other != null &&
                   Caption == other.Caption &&
                   Value.Equals(other.Value);
        }

        public override int GetHashCode()
        {
            return (Caption + Value.Expression).GetHashCode();
        }

    }
}
