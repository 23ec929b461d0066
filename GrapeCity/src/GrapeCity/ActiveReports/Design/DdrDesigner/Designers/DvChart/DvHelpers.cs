/*
 * Wraps chart encoding model objects (detail, colour and aggregate encodings, text encodings,
 * single field expressions and gauge pointers) in designer objects that the report designer's
 * property grid can edit. Each designer registers chosen model properties with default values,
 * editors and converters, and adds computed properties that read or write the encoding's
 * Field.Items list, often only its first item. The collection classes create one designer per
 * model item and build new items whose names come from DvUtils, so they do not clash with existing
 * names. DesignExpressionCollection and ExpressionDesigner take plot and item indices from the
 * designer site name, so both need a site whose name follows that dotted pattern.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel.DV;
using static GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System.ComponentModel.Design;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using Plot=GrapeCity.ActiveReports.PageReportModel.DV.Plot;
using GrapeCity.ActiveReports.PageReportModel;
using System.Linq;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using FieldItem = GrapeCity.ActiveReports.PageReportModel.DV.FieldItem;
using LegendType = GrapeCity.DataVisualization.Options.LegendType;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using Resources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
    using Chart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;
    /// <summary>
    /// Designer for a detail encoding; its Values collection edits the same Field.Items list that
    /// the model holds, not a copy of it.
    /// </summary>
    internal class DetailEncodingDesigner : ItemDesignerBase<DetailEncoding>, IReportItemChild
    {
        public DetailEncodingDesigner(DetailEncoding details, ReportItem parent) : base(details)
        {
            Parent = parent;
            // Registering default values lets the property grid tell changed values from defaults
            // and offer to reset them.
            ComponentProperty(x => x.ExcludeNulls, new DefaultValueAttribute(false));
            ComponentProperty(x => x.Group, new DefaultValueAttribute(DetailEncoding.GroupType.None));

            // The sorting field gets a converter that offers the report's fields, and the node
            // names "Aggregate" and "Document Map" are passed to an expression node filter.
            ComponentProperty(x => x.SortingField, new TypeConverterAttribute(typeof(FieldsListStringExpressionInfoConverter)), new ExpressionNodeFilterAttribute(new[] { "Aggregate", "Document Map" }));

            ComponentProperty(x => x.Sort, new DefaultValueAttribute(SortType.None));
            ComponentProperty(x => x.SortingAggregate, new DefaultValueAttribute(AggregateType.None));

            // "Detail" is passed to the collection's base type and is read back as the prefix when
            // CreateItem names a new value.
            Values = new DesignExpressionCollection(details.Field.Items, Parent, "Detail");
            this.AddProperty(this, x => x.Values,
                new EditorAttribute(typeof(DisplayTextCollectionEditor), typeof(UITypeEditor)),
                new DescriptionAttribute(Resources.PropertyDvChartDetailValuesDescription));
        }

        public DesignExpressionCollection Values { get; }

        public ReportItem Parent { get; }

        public override string ToString()
        {
            return Component.Field.Items.DisplayName();
        }
    }

    /// <summary>
    /// Passes "Color" to the base constructor, which parses it into the LegendType that the Action
    /// editor sends with the Edit command.
    /// </summary>
    internal class ColorEncodingDesigner : AggregateEncodingDesigner
    {
        public ColorEncodingDesigner(AggregateEncoding color, ReportItem parent) : base(color, parent, "Color")
        {
                AddProperty(this, x => x.ShowValuesName);
        }


        /// <summary>
        /// RefreshProperties.All makes the grid query every property again after a change, so the
        /// Values display follows the switch.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        public bool ShowValuesName
        {
            // True when any item's expression text contains "VALUESNAME" anywhere, by a
            // case-sensitive substring test, so an expression such as "=VALUESNAME" counts too.
            get { return Component.Field.Items.Where(a => a.Value.Expression.Contains("VALUESNAME")).Any(); }
            set
            {
                // Either setting first removes every value, not only the VALUESNAME one: true
                // leaves exactly one VALUESNAME item and false leaves the list empty.
                Values.Clear();
                if (value)
                {
                    // The host is passed on so the new expression designer is also added to the
                    // designer container.
                    Values.AddItem(new FieldItem("VALUESNAME"), DesignerHost);
                }
            }
        }

        private IDesignerHost DesignerHost
        {
            // Gives null when the parent's site offers no IDesignerHost, because of the as cast.
            get { return Parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost; }
        }
    }

    /// <summary>
    /// Designer shared by aggregate encodings; the type string selects both the name prefix for new
    /// values and the legend type used when the Action is edited.
    /// </summary>
    internal class AggregateEncodingDesigner : ItemDesignerBase<AggregateEncoding>, IReportItemChild
    {
        /// <summary>
        /// Modal editor for the Action property; it opens the parent item's edit command instead of
        /// editing the value on the spot.
        /// </summary>
        private class AggregateEncodingActionUITypeEditor : UITypeEditor
        {
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // When the instance is not a component, the base UITypeEditor gives the value back
                // unchanged.
                if (!(context?.Instance is IComponent))
                {
                    return base.EditValue(context, provider, value);
                }

                // Finds the designer currently selected through the property item provider; any
                // other kind of designer aborts the edit with an exception.
                var propertyItemProvider = PropertyItemProvider.Create((IComponent)context.Instance);
                var aggregateEncodingDesigner = propertyItemProvider.CurrentComponent as AggregateEncodingDesigner;
                
                if (aggregateEncodingDesigner == null)
                {
                    throw new Exception("Invalid current component.");
                }
                // Runs the Edit command on the parent chart and passes this encoding's legend
                // type, so the command knows which part to open; the designers it returns are not
                // used.
                propertyItemProvider.ExecuteCommand(ReportDesignerCommands.Edit, (IComponent)aggregateEncodingDesigner.Parent, new[] { aggregateEncodingDesigner._type }, out var designers);
                var expressionValue = context.Instance as ReportItem;
                // Returns the Action of the instance when that instance is a ReportItem; otherwise
                // it returns the value it was given.
                return expressionValue != null ? expressionValue.Action : value;
            }
        }

        private LegendType _type;

        public AggregateEncodingDesigner(AggregateEncoding component, ReportItem parent, string type) : base(component)
        {
            Parent = parent;
            // The parse ignores case; when the string names no LegendType member, _type keeps its
            // default value.
            Enum.TryParse(type, true, out _type);

            ComponentProperty(x => x.Aggregate, new DefaultValueAttribute(AggregateType.None));

            // The Action appears in the Common category, with the modal editor above and
            // ActionRootConverter for its display.
            ComponentProperty(x => x.Action, Categories.Common, new EditorAttribute(typeof(AggregateEncodingActionUITypeEditor), typeof(UITypeEditor)), new TypeConverterAttribute(typeof(ActionRootConverter)));
            Values  = new DesignExpressionCollection(component.Field.Items, Parent, type);
            this.AddProperty(this, x => x.Values,
                new EditorAttribute(typeof(DisplayTextCollectionEditor), typeof(UITypeEditor)));
        }

        public DesignExpressionCollection Values { get; }

        /// <summary>
        /// The new keyword hides a Parent member of the base type; code that holds the base type
        /// sees that member, not this property.
        /// </summary>
        new public ReportItem Parent { get; private set; }

        public override string ToString()
        {
            // Shows an empty string when the encoding has no items.
            return Component.Field.Items.Count <= 0 ? string.Empty : Component.Field.Items.DisplayName();
        }

    }

    /// <summary>
    /// Designer for a text encoding; it exposes the first field item's value as Value and that
    /// item's caption as Key, so the encoding must hold at least one item.
    /// </summary>
    internal class TextAggregateEncodingDesigner : ItemDesignerBase<TextAggregateEncoding>, IReportItemChild
    {
        public TextAggregateEncodingDesigner(TextAggregateEncoding component, ReportItem parent) : base(component)
        {
            Parent = parent;
            ComponentProperty(x => x.Aggregate);
            ComponentProperty(x => x.Target, new DescriptionAttribute(Resources.PropertyDvChartTextEncodingTargetDescription));
            this.AddProperty(this, x => x.Value, new TypeConverterAttribute(typeof(FieldsListStringExpressionInfoConverter)), new ExpressionNodeFilterAttribute(new[] { "Aggregate", "Document Map" }));
            this.AddProperty(this, x => x.Key, new DisplayNameAttribute(Resources.PropertyDvChartTemplateKeyName), new DescriptionAttribute(Resources.PropertyDvChartTemplateKeyDescription));
        }

        public ReportItem Parent { get; private set; }

        public ExpressionInfo Value
        {
            // First() throws on an empty list; items made by
            // TextAggregateEncodingCollection.CreateItem start with exactly one item.
            get { return Component.Field.Items.First().Value; }
            set { Component.Field.Items.First().Value = value; }
        }

        public string Key
        {
            get { return Component.Field.Items.First().Caption; }
            set
            {
                // The value is trimmed before checking and storing, so "  Label1 " is saved as
                // "Label1".
                value = value.Trim();
                ValidateKey(value);
                Component.Field.Items.First().Caption = value;
            }
        }

        public override string ToString()
        {
            return Component.Field.Items.First().Caption;
        }

        /// <summary>
        /// The checks run in order (blank, character set, reserved word, uniqueness), and the first
        /// one that fails throws an exception carrying a resource message.
        /// </summary>
        private void ValidateKey(string value)
        {
            var keywords = new[] { "lower", "upper", "high", "low", "open", "close" };

            if (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value))
                throw new Exception(Resources.PropertyDvChartTemplateKeyNullOrEmpty);
            // Only letters of any script, decimal digits and the Devanagari and Georgian blocks
            // are allowed: "Label1" passes, while "my key" and "a_b" fail.
            if (!System.Text.RegularExpressions.Regex.IsMatch(value, @"^[\p{L}\d\u0900-\u097F\u10A0-\u10FF]*$"))
                throw new Exception(Resources.PropertyDvChartTemplateKeyNotAlphaNumeric);
            // Reserved words are compared in lower case, so "High" or "OPEN" are rejected as well.
            if (keywords.Contains(value.ToLower()))
                throw new Exception(string.Format(Resources.PropertyDvChartTemplateKeyIsReserved, value));

            // Collects the first-item caption of every Text encoding in every plot of the chart
            // and leaves out those equal to this encoding's current caption; Parent must be a
            // Chart.
            var keys = (Parent as Chart).Plots.SelectMany((Plot a) => a.Encodings.Texts.Select((TextAggregateEncoding b) => b.Field.Items[0].Caption)).Where(a => a != Component.Field.Items.First().Caption);
            CheckKeyByEncoding(value, keys, "Text");
        }

        private void CheckKeyByEncoding(string value, IEnumerable<string> keys, string encodingName)
        {
            // The comparison ignores case under the invariant culture, so "Text1" and "TEXT1"
            // count as the same key.
            foreach (var item in keys)
                if (item.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                    throw new Exception(string.Format(Resources.PropertyDvChartTemplateKeyNotUnique, encodingName));
        }
    }

    /// <summary>
    /// Creates a TextAggregateEncodingDesigner for each text encoding and builds new encodings with
    /// unique generated keys.
    /// </summary>
    internal sealed class TextAggregateEncodingCollection : DesignCollection<TextAggregateEncoding, TextAggregateEncodingDesigner>
    {
        private readonly ReportItem _parent;

        public TextAggregateEncodingCollection(Collection<TextAggregateEncoding> component, ReportItem parent) : base("Text")
        {
            _parent = parent;
            Initialize(component);
        }

        public override TextAggregateEncodingDesigner CreateDesigner(TextAggregateEncoding component)
        {
            return new TextAggregateEncodingDesigner(component, _parent);
        }

        protected override TextAggregateEncoding CreateItem(Type itemType)
        {
            // Reads the keys of the designers already in this collection, so the new name avoids
            // them.
            var lista = this.Select(cc => cc.Key);

            string otherCaption = DvUtils.GetNextTextItemName("Text", lista);
            // The new encoding holds one field item built with the generated name for both
            // constructor arguments, targets the label and uses no aggregate.
            return new TextAggregateEncoding
            {
                Field = new SimpleField
                {
                    Items =
                            new Collection<FieldItem>
                            {
                                new FieldItem(otherCaption, otherCaption)
                            }
                },
                Target = TextEncodingTarget.Label,
                Aggregate = AggregateType.None
            };
        }
    }

    internal sealed class TextAggregateEncodingCollectionEditor : ReportCollectionEditor
    {
        public TextAggregateEncodingCollectionEditor(Type type) : base(type)
        {
        }

        override protected string GetDisplayText(object value)
        {
            // Gives null when the value is not a text encoding designer.
            return (value as TextAggregateEncodingDesigner)?.Component.Field.Items[0].Caption;
        }
    }

    /// <summary>
    /// Edits a list of field items through one ExpressionDesigner per item, and that designer
    /// writes its changes back into the same list.
    /// </summary>
    internal sealed class DesignExpressionCollection : DesignCollection<FieldItem, ExpressionDesigner>
    {
        private readonly Collection<FieldItem> _expressions;
        private readonly ReportItem _parent;
        /// <summary>
        /// Passed to every designer that is created, where it decides whether a Caption property is
        /// offered.
        /// </summary>
        private bool _allowNameEdit = false;

        internal DesignExpressionCollection(Collection<FieldItem> expressions, ReportItem parent, string type = null, bool showItemName = false) : base(type)
        {
            // A null list is rejected at once.
            _expressions = expressions ?? throw new ArgumentNullException("expressions");
            _parent = parent;
            _allowNameEdit = showItemName;
            Initialize(expressions);
        }
        protected override FieldItem CreateItem(Type itemType)
        {
            // The new name must avoid the values of every encoding in the same plot (see
            // GetItems), not only those in this collection.
            return new FieldItem(ExpressionInfo.FromString(DvUtils.GetNextItemName(((IDesignCollectionInternal)this).Prefix, GetItems().Select(cc => cc.Value))));
        }

        public override ExpressionDesigner CreateDesigner(FieldItem component)
        {
            return new ExpressionDesigner(_expressions, component, _parent, _allowNameEdit);
        }
        /// <summary>
        /// Creates a designer, adds it with change notification and then puts it into the host's
        /// container.
        /// </summary>
        public void AddItem(FieldItem expr, IDesignerHost host)
        {
            var designer = CreateDesigner(expr);
            AddWithNotify(designer);
            host.Container.Add(designer);
        }

        public override string ToString()
        {
            return _expressions.DisplayName();
        }

        private IEnumerable<FieldItem> GetItems()
        {
            const string plotsField = "Plots";
            // Takes the plot index from the site name: for "Chart1.Plots2.Encodings.Values.0" the
            // text from "Plots" is split at dots, the first part "Plots2" loses its prefix and 2
            // remains. The name must contain "Plots" followed by digits, or the call throws.
            int plotIndex = int.Parse(Site.Name.Substring(Site.Name.IndexOf(plotsField)).Split('.')[0].Substring(plotsField.Length));
            return (_parent as Chart).Plots[plotIndex].Encodings.GetFieldItems();
        }
    }

    /// <summary>
    /// Designer for one field item; it changes the item object and also keeps the matching slot in
    /// the owning list in step.
    /// </summary>
    internal sealed class ExpressionDesigner : ItemDesignerBase, IItemDesigner<FieldItem>, IReportItemChild
    {
        private readonly Collection<FieldItem> _expressions;

        /// <summary>
        /// Takes the part after the last dot of the site name as the list position, so
        /// "...Values.3" gives 3; it gives -1 when there is no site or no dot.
        /// </summary>
        private int Index
        {
            get
            {
                if (Site == null)
                {
                    return -1;
                }

                var separator = Site.Name.LastIndexOf('.');
                return separator < 0 ? -1 : int.Parse(Site.Name.Substring(separator + 1));
            }
        }

        public PropertyDescriptor ExpressionProperty { get; }

        public PropertyDescriptor ExpressionNameProperty { get; }

        public ReportItem Parent { get; }

        public ExpressionDesigner(Collection<FieldItem> expressions, FieldItem expression, ReportItem parent, bool showItemName = false)
        {
            Parent = parent;
            _expressions = expressions;
            Component = expression;
            // The descriptor is kept so other code can reach the Expression property directly.
            ExpressionProperty = AddProperty(this, x => x.Expression,
                new TypeConverterAttribute(typeof(FieldsListStringExpressionInfoConverter)), new ExpressionNodeFilterAttribute(new[] { "Aggregate", "Document Map" }));
            // The caption can be edited only when the collection allowed item names.
            if (showItemName)
            {
                AddProperty(this, x => x.Caption, new EditorAttribute(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ExpressionInfoUITypeEditor), typeof(UITypeEditor)), new DescriptionAttribute(Resources.DvDataFieldName));
            }
        }

        [Browsable(false)]
        public FieldItem Component { get; private set; }

        [ExpressionBaseType(typeof(string))]
        public ExpressionInfo Expression
        {
            get { return Component.Value; }
            set
            {
                if (Equals(Component, value))
                    return;

                Component.Value = value;

                // With no usable index (-1), only the field item object changes and the list slot
                // is left as it was.
                if (Index >= 0)
                {
                    // The backing list slot is replaced with a new FieldItem carrying the value
                    // and the caption stored in that slot.
                    _expressions[Index] = new FieldItem(value) { Caption = _expressions[Index].Caption };
                }
            }
        }

        [ExpressionBaseType(typeof(string))]
        public ExpressionInfo Caption
        {
            get { return Component.Caption; }
            set
            {
                if (Equals(Component, value))
                    return;

                // The caption is written both to the component and, in place, to the item in the
                // list slot, whereas the Expression setter replaces the slot with a new item.
                Component.Caption = value;
                if (Index >= 0)
                {
                    _expressions[Index].Caption = value;
                }
            }
        }

        public override string ToString()
        {
            return Component.Value.GetDisplayName();
        }
    }

    /// <summary>
    /// Designer for a gauge pointer; it shows the End, NeedleWidth and NeedlePinWidth properties
    /// and a background-colour style.
    /// </summary>
    internal class PointerDesigner : ItemDesignerBase<Pointer>, IReportItemChild
    {
        private Plot _plot;
        private ReportItem _parent;

        public PointerDesigner(Pointer component, ReportItem parent, Plot plot) : base(component)
        {
            _parent = parent;
            _plot = plot;
            // The style designer is limited to the background colour, and its properties are then
            // handed to GrabProperties.
            BackgroundColor = new StyleDesigner(component.Style, new[] { Styles.BackgroundColor }, false);
            InitProperties(component, new[] { "End", "NeedleWidth", "NeedlePinWidth" });
            GrabProperties(BackgroundColor);
        }

        private void InitProperties(Pointer pointer, string[] properties)
        {
            // Each name is registered in the Config category, with a description looked up under
            // "DvPointer" plus that name, for example "DvPointerEnd".
            properties.ForEach(x => AddProperty(pointer, x, null, null, Categories.Config, new DescriptionAttribute(Resources.ResourceManager.GetString("DvPointer" + x))));
        }

        public ReportItem Parent
        {
            get { return _parent; }
        }

        public StyleDesigner BackgroundColor { get; set; }

        /// <summary>
        /// Name and ToString both show the display name of the pointer's End.
        /// </summary>
        public string Name
        {
            get
            {
                return Component.End.GetDisplayName();
            }
        }

        public override string ToString()
        {
            return Component.End.GetDisplayName();
        }
    }

    /// <summary>
    /// Creates pointer designers for a plot and builds new pointers whose names avoid those already
    /// in the plot's configuration.
    /// </summary>
    internal sealed class PointerCollection : DesignCollection<Pointer, PointerDesigner>
    {
        private ReportItem _parent;
        private Plot _plot;

        public PointerCollection(Collection<Pointer> component, ReportItem parent, Plot plot)
        {
            _parent = parent;
            _plot = plot;
            Initialize(component);
        }

        public ReportItem Parent => _parent;

        protected override Pointer CreateItem(Type type)
        {
            // A new pointer starts with a black background and an End named from the "Pointer"
            // prefix, avoiding every End already set in the plot's Config.Pointers.
            return new Pointer
            {
                Style = { BackgroundColor = ExpressionInfo.Parse("Black") },
                End = DvUtils.GetNextItemName("Pointer", _plot.Config.Pointers.Select(by => by.End))
            };
        }

        public override PointerDesigner CreateDesigner(Pointer path)
        {
            return new PointerDesigner(path, _parent, _plot);
        }
    }

    internal sealed class PointerCollectionEditor : ReportCollectionEditor
    {
        public PointerCollectionEditor(Type type) : base(type)
        {
        }

        override protected string GetDisplayText(object value)
        {
            // The label is "Pointer" followed by the item's index in the pointer list of the plot
            // designer being edited; Context.Instance must be a PlotDesigner.
            return $"Pointer{((PlotDesigner)Context.Instance).Config.Pointers.IndexOf<object>(value)}";
        }
    }
}
