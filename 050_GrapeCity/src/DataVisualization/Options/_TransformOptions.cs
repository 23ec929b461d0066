/*
 * Defines option objects for data transforms: an unpivot transform, a shared transform base, a
 * single aggregate entry and an aggregate transform holding a list of those entries. Each class
 * keeps its values in private fields behind properties whose setters usually pass the incoming
 * value through validate before storing it. JSON attributes on each property choose the converter
 * that is used when the object is read from JSON. Every constructor passes null up to its base, so
 * the base does no JSON reading. The constructor then sets its own defaults and transform type
 * before calling OptionSerializer.deserialize with its own class as the type argument.
 */
using GrapeCity.DataVisualization.Chart;
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Reuses the base names storage but declares its own validator arguments, and adds a category,
    /// a value field name and an output name.
    /// </summary>
    public class _UnpivotTransformOption : _TransformOption, IUnpivotTransformOption
    {
        private IUnpivotCategoryOption category_ = null;
        private string valueFieldAs_ = null;
        private string outputAs_ = null;

        /// <summary>
        /// The override exists to attach validator arguments that differ from the base's (true,
        /// false, false, false, 1 here against true, true). Both versions read and write the same
        /// protected ___names field.
        /// </summary>
        [Validator(typeof(_StringArrayValidator), true, false, false, false, 1)]
        [JsonConverter(typeof(_StringArrayConverter), true)]
        public override List<string> names
        {
            get
            {
                return base.___names;
            }
            set
            {
                // Validation runs before the comparison, so the value that gets compared and
                // stored is the one validate returns, not the raw argument.
                value = this.validate(value);
                // For a list this is a reference comparison, so assigning a new list with the same
                // contents still replaces the stored one.
                if (this.___names != value)
                    {
                    this.___names = value;
                }
            }
        }

        [Validator(typeof(_UnpivotCategoryOptionValidator), true)]
        [JsonConverter(typeof(_OptionConverter), false, "_UnpivotCategoryOption")]
        public IUnpivotCategoryOption category
        {
            get
            {
                return this.category_;
            }
            set
            {
                value = this.validate(value);
                // Reference comparison on the interface. An equal but separate category object is
                // stored anyway.
                if (this.category_ != value)
                    {
                    this.category_ = value;
                }
            }
        }

        [Validator(typeof(_StringValidator), true, false, true)]
        [JsonConverter(typeof(_StringConverter), true)]
        public string valueFieldAs
        {
            get
            {
                return this.valueFieldAs_;
            }
            set
            {
                value = this.validate(value);
                // String != compares contents, so assigning an equal string keeps the existing
                // instance.
                if (this.valueFieldAs_ != value)
                    {
                    this.valueFieldAs_ = value;
                }
            }
        }

        [Validator(typeof(_StringValidator), true, false, true)]
        [JsonConverter(typeof(_StringConverter), true)]
        public string outputAs
        {
            get
            {
                return this.outputAs_;
            }
            set
            {
                value = this.validate(value);
                if (this.outputAs_ != value)
                    {
                    this.outputAs_ = value;
                }
            }
        }

        public _UnpivotTransformOption(JsonElement? option = null, bool strictMode = false) :
            base(null, strictMode)
        {
            // The transform type is set before deserialization runs. It therefore already holds
            // Unpivot when the serializer receives this instance.
            this.type = TransformType.Unpivot;

            if (option.HasValue)
            {
                // Deserializing here rather than in the base means the serializer receives
                // _UnpivotTransformOption as the target type, not _TransformOption.
                OptionSerializer.deserialize<_UnpivotTransformOption>(this, option, null);
            }
        }
    }

    public class _TransformOption : _Option, ITransformOption
    {
        /// <summary>
        /// Protected so that derived classes overriding names can share the same storage.
        /// </summary>
        protected List<string> ___names = null;
        private TransformType? type_ = null;

        [Validator(typeof(_StringArrayValidator), true, true)]
        [JsonConverter(typeof(_StringArrayConverter), true)]
        public virtual List<string> names
        {
            get
            {
                return this.___names;
            }
            set
            {
                value = this.validate(value);
                if (this.___names != value)
                    {
                    this.___names = value;
                }
            }
        }

        [JsonConverter(typeof(_EnumConverter), true, typeof(TransformType))]
        public TransformType? type
        {
            get
            {
                return this.type_;
            }
            set
            {
                // Unlike the other setters, type skips validate and is only compared. Nullable
                // enum comparison treats two nulls as equal.
                if (this.type_ != value)
                    {
                    this.type_ = value;
                }
            }
        }

        public _TransformOption(JsonElement? option = null, bool strictMode = false) :
            base(null, strictMode)
        {
            // The constructor resets both fields so that a base instance built with no JSON has no
            // names and no type.
            this.___names = null;
            this.type_ = null;

            if (option.HasValue)
            {
                OptionSerializer.deserialize<_TransformOption>(this, option, null);
            }
        }
    }

    public class _AggregateOption : _Option, IAggregateOption
    {
        /// <summary>
        /// Count is the default operation, matching the default value given to the enum converter
        /// below.
        /// </summary>
        private Aggregate op_ = Aggregate.Count;
        private string field_ = null;
        private string outputAs_ = null;

        [JsonConverter(typeof(_EnumConverter), true, typeof(Aggregate), Aggregate.Count)]
        public Aggregate op
        {
            get
            {
                return this.op_;
            }
            set
            {
                // Stored unconditionally. op has no validator and no change check.
                this.op_ = value;
            }
        }

        [JsonConverter(typeof(_StringConverter), true)]
        public string field
        {
            get
            {
                return this.field_;
            }
            set
            {
                // field and outputAs carry no Validator attribute, so their setters store the
                // value without calling validate.
                if (this.field_ != value)
                    {
                    this.field_ = value;
                }
            }
        }

        [JsonConverter(typeof(_StringConverter), true)]
        public string outputAs
        {
            get
            {
                return this.outputAs_;
            }
            set
            {
                if (this.outputAs_ != value)
                    {
                    this.outputAs_ = value;
                }
            }
        }

        public _AggregateOption(JsonElement? option = null, bool strictMode = false) :
            base(null, strictMode)
        {
            // The constructor resets all three fields to the same defaults as the initializers
            // before any JSON is applied.
            this.op_ = Aggregate.Count;
            this.field_ = null;
            this.outputAs_ = null;

            if (option.HasValue)
            {
                OptionSerializer.deserialize<_AggregateOption>(this, option, null);
            }
        }
    }

    public class _AggregateTransformOption : _TransformOption, IAggregateTransformOption
    {
        /// <summary>
        /// aggregate starts as null while groupby starts as an empty list, so callers must handle a
        /// null aggregate list separately from an empty grouping.
        /// </summary>
        private List<IAggregateOption> aggregate_ = null;
        private List<string> groupby_ = new List<string>();
        /// <summary>
        /// concat is never left null. It starts as a concat option of type End.
        /// </summary>
        private IConcatOption concat_ = new _ConcatOption(null) { type = ConcatType.End };

        [Validator(typeof(_AggregateOptionValidator), true)]
        [JsonConverter(typeof(_ArrayOptionConverter), false, "_AggregateOption")]
        public List<IAggregateOption> aggregate
        {
            get
            {
                return this.aggregate_;
            }
            set
            {
                value = this.validate(value);
                if (this.aggregate_ != value)
                    {
                    this.aggregate_ = value;
                }
            }
        }

        [Validator(typeof(_StringArrayValidator), true, false, true)]
        [JsonConverter(typeof(_StringArrayConverter), true)]
        public List<string> groupby
        {
            get
            {
                return this.groupby_;
            }
            set
            {
                value = this.validate(value);
                if (this.groupby_ != value)
                    {
                    this.groupby_ = value;
                }
            }
        }

        [JsonConverter(typeof(_ConcatOptionConverter), true)]
        public IConcatOption concat
        {
            get
            {
                return this.concat_;
            }
            set
            {
                // Assigning null replaces concat with a fresh End-type option rather than clearing
                // it. For example, setting concat to null and then reading concat.type gives End,
                // and each null assignment creates a new instance.
                if (value == null)
                    {
                    this.concat_ = new _ConcatOption(null) { type = ConcatType.End };
                    return;
                }
                if (this.concat_ != value)
                    {
                    this.concat_ = value;
                }
            }
        }

        public _AggregateTransformOption(JsonElement? option = null, bool strictMode = false) :
            base(null, strictMode)
        {
            this.aggregate_ = null;
            // The constructor creates new default objects again, so the instances produced by the
            // field initializers are replaced before any JSON is read.
            this.groupby_ = new List<string>();
            this.concat_ = new _ConcatOption(null) { type = ConcatType.End };

            // The type is set to Aggregate before deserialization, just as the unpivot constructor
            // sets Unpivot.
            this.type = TransformType.Aggregate;

            if (option.HasValue)
            {
                OptionSerializer.deserialize<_AggregateTransformOption>(this, option, null);
            }
        }
    }
}
