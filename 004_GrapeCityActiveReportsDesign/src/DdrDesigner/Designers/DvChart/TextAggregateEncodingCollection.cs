/*
 * Manages a chart's text encodings in the designer. The collection creates each new encoding with
 * a single field item whose expression and caption are a generated Text key. It wraps each
 * encoding in a designer that exposes that item's value expression and caption. The caption serves
 * as the template key, so the designer checks new keys for allowed characters, reserved words, and
 * uniqueness across the text encodings of every plot in the parent chart.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel.Design;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using AggregateType = GrapeCity.ActiveReports.PageReportModel.DV.AggregateType;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using TextAggregateEncoding = GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding.TextAggregateEncoding;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using System.Collections.Generic;
    using Chart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;
    using Resources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;

    internal sealed class TextAggregateEncodingCollection : DesignCollection<TextAggregateEncoding, TextAggregateEncodingDesigner>
    {
        private readonly ReportItem _parent;

        public TextAggregateEncodingCollection(Collection<TextAggregateEncoding> items, ReportItem parent) : base("Text")
        {
            _parent = parent;
            Initialize(items);
        }

        public override TextAggregateEncodingDesigner CreateDesigner(TextAggregateEncoding item) => new TextAggregateEncodingDesigner(item, _parent);

        protected override TextAggregateEncoding CreateItem(Type item)
        {
            // The existing keys come from the designers in this collection only, while the key
            // setter later checks the whole chart.
            var keys = this.Select(d => d.Key);
            var textKey = DvUtils.GetNextTextItemName("Text", keys);
            // The expression and the caption both start as the generated key. The designer reads
            // the first field item, so every encoding made here must keep at least one item.
            var fieldItem = new FieldItem((ExpressionInfo)textKey, textKey);
            return new TextAggregateEncoding
            {
                Field = new SimpleField
                {
                    Items = new Collection<FieldItem>{ fieldItem }
                },
                Target = TextEncodingTarget.Point,
                Aggregate = AggregateType.None
            };
        }
    }

    internal class TextAggregateEncodingDesigner : ItemDesignerBase<TextAggregateEncoding>, IReportItemChild
    {
        public TextAggregateEncodingDesigner(TextAggregateEncoding encoding, ReportItem parent) : base(encoding)
        {
            Parent = parent;
            this.ComponentProperty(x => x.Aggregate);
            this.ComponentProperty(x => x.Target, new System.ComponentModel.DescriptionAttribute(Resources.PropertyDvChartTextEncodingTargetDescription));

            this.AddProperty(this, x => x.Value, new TypeConverterAttribute(typeof(FieldsListStringExpressionInfoConverter)),
                new ExpressionNodeFilterAttribute("Aggregate", "Document Map"));

            this.AddProperty(this, x => x.Key, new DisplayNameAttribute(Resources.PropertyDvChartTemplateKeyName),
                new System.ComponentModel.DescriptionAttribute(Resources.PropertyDvChartTemplateKeyDescription));
        }

        public ReportItem Parent { get; }

        public ExpressionInfo Value
        {
            // Value, Key and ToString all go through First(), which throws if the field item list
            // is empty.
            get => Component.Field.Items.First().Value;
            set => Component.Field.Items.First().Value = value;
        }

        public string Key
        {
            get => Component.Field.Items.First().Caption;
            set
            {
                // The key is trimmed before the checks and stored trimmed, so " Sales " is saved
                // as Sales.
                var key = value.Trim();
                ValidateKey(key);
                Component.Field.Items.First().Caption = key;
            }
        }

        public override string ToString() => Component.Field.Items.First().Caption;

        private void ValidateKey(string key)
        {
            var unvalidKeys = new[] { "lower", "upper", "high", "low", "open", "close" };
            if (string.IsNullOrEmpty(key) || string.IsNullOrWhiteSpace(key))
                throw new Exception(Resources.PropertyDvChartTemplateKeyNullOrEmpty);
            // Only letters, Unicode digits and the Devanagari and Georgian blocks pass, so spaces,
            // underscores and punctuation are rejected. The Devanagari range also admits its vowel
            // signs, which are not letters.
            if (!Regex.IsMatch(key, "^[\\p{L}\\d\\u0900-\\u097F\\u10A0-\\u10FF]*$")) // English char, digits, Georgian char and etc.)
                throw new Exception(Resources.PropertyDvChartTemplateKeyNotAlphaNumeric);
            // Reserved words are compared in lower case, so High or CLOSE is refused too.
            if (unvalidKeys.Contains(key.ToLower()))
                throw new Exception(string.Format(Resources.PropertyDvChartTemplateKeyIsReserved, key));

            // The key's own current caption is left out of the list, so entering the same key
            // again, or changing only its case, passes.
            var existKeys = (Parent as Chart).Plots
                .SelectMany(e => e.Encodings.Texts.Select(c => c.Field.Items[0].Caption))
                .Where(f => f != Component.Field.Items.First().Caption);

            CheckKeyByEncoding(key, existKeys, "Text");
        }
        
        private void CheckKeyByEncoding(string key, IEnumerable<string> existKeys, string currentEncodingName)
        {
            foreach (var existKey in existKeys)
            {
                // Matching ignores case, so if another text encoding already uses Sales, the key
                // sales is refused. The message names the encoding kind passed in.
                if (existKey.Equals(key, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new Exception(string.Format(Resources.PropertyDvChartTemplateKeyNotUnique, currentEncodingName));
                }
            }
        }
    }
}
