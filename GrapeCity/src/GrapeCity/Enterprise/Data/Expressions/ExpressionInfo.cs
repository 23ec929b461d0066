/*
 * Turns text into typed expression objects and back. Parse keeps text without a leading '=' as a
 * constant shaped by the requested result type. Text that starts with '=' is flattened to one
 * line, parsed into an ExpressionNode tree, and walked by GenerateExpressionInfo, which sends each
 * node kind to a builder that slices the node's own source text and recurses into its children.
 * Operator nodes get their result type from DetermineResultType and its five lookup tables. Errors
 * are stored per instance, copied upward from operands and call arguments, traced, and reported
 * through Validate. Equality, hashing, ordering, string conversion and the type converter all work
 * on the stored text together with the IsExpression flag.
 */
namespace GrapeCity.Enterprise.Data.Expressions {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using GrapeCity.Enterprise.Data.Expressions;
    using GrapeCity.Enterprise.Data.Expressions.Parser;
    using GrapeCity.Enterprise.Data.Expressions.Parser.Trees;
    using GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions;
    using GrapeCity.Data.ExpressionInfo.Compilation;

    /// <summary>
    /// Serves as the abstract base class from which all expressions like parsed expressions, constant expressions etc.,
    /// are derived.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpressionInfo.ExpressionInfoConverter))]
    public abstract class ExpressionInfo : IComparable {
        #region trace
        /// <summary>
        /// Every error recorded through SetErrorInfo is written to this source as an Error event.
        /// SourceLevels.All lets events of every level through, so any filtering is left to the
        /// attached listeners.
        /// </summary>
        private static TraceSource _trace = new TraceSource("ExpressionInfo", SourceLevels.All);
        /// <summary>
        /// The static constructor runs once, before the type is first used, so the listener setup
        /// below happens before any error can be traced.
        /// </summary>
        static ExpressionInfo() {
            // AddRange copies the listeners registered on System.Diagnostics.Trace at this moment.
            // Listeners added to Trace later are not attached to this source and receive none of
            // these error events.
            _trace.Listeners.AddRange(System.Diagnostics.Trace.Listeners);
        }

        #endregion

        #region CONSTANTS - fields
        /// <summary>
        /// Parse compares plain input with this word using string.Equals, which is ordinal and
        /// case-sensitive. The default branch tests the untrimmed text, so "inherit" or " Inherit"
        /// become ordinary String constants rather than the shared instance.
        /// </summary>
        private const string InheritedValue = "Inherit";

        /// <summary>
        /// Its text and value are both the word, its type is String and its last flag is false.
        /// Parse returns this one object for every plain "Inherit" input under the String or
        /// default subtypes, so all such results are the same instance.
        /// </summary>
        internal static readonly ConstantExpressionInfo InheritString = new ConstantExpressionInfo(InheritedValue, InheritedValue, ExpressionResultType.String, false);
        /// <summary>
        /// Holds the reference read from ConstantExpressionInfo.EmptyString when this type
        /// initializes. Parse returns it for null input, and for empty text under the Float,
        /// DateTime and default subtypes. Constant returns it for null, the instance-reference
        /// builder returns it for non-Instance kinds, and IsEmptyString and the type converter
        /// compare against it.
        /// </summary>
        public static readonly ExpressionInfo EmptyString = ConstantExpressionInfo.EmptyString;
        /// <summary>
        /// The constant expression "false" (the report defaults' value for flags that are off).
        /// </summary>
        public static ExpressionInfo FalseConst => FromString("false");
        #endregion

        /// <summary>
        /// Holds the text without any '=' prefix. The constructor replaces null with empty. For
        /// nodes built from parsed text it is the trimmed slice of source that the node's span
        /// covers. Equals, GetHashCode, CompareTo and ToString all read it.
        /// </summary>
        private string _expression;
        /// <summary>
        /// Fixed at construction. Because it cannot change later, the binary-operator builder
        /// creates a second compound node once the operand types have been checked, instead of
        /// updating the first one.
        /// </summary>
        private readonly ExpressionResultType _resultType;
        /// <summary>
        /// Null until the first error. SetErrorInfo and AddErrors replace it with a longer array
        /// instead of writing into the old one. The operator builders read this field directly on
        /// child instances to lift their errors onto the parent node.
        /// </summary>
        private ValidationResults.ErrorInformation[] _errors;

        #region TABLES - fields

        /// <summary>
        /// Result types for Plus. The row is the integer value of the left ExpressionResultType and
        /// the column is the right one. Every table here is 9 by 9, so both values must lie between
        /// 0 and 8. Each table is symmetric about its diagonal, so swapping the operands never
        /// changes the result. Compared with ArithExpressionResults, this table also accepts index
        /// 3 with 6 or 7 and index 0 with 5 or 7, and any pair drawn from indices 0 and 3 gives
        /// String.
        /// </summary>
        private static ExpressionResultType[][] PlusExpressionResults = 
            new[]
            {
                new[]{
                    ExpressionResultType.String,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.String,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Error,
                    ExpressionResultType.Float,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Error,
                    ExpressionResultType.Float,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.String,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.String,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Float,
                    ExpressionResultType.Float,
                    ExpressionResultType.Error,
                    ExpressionResultType.Float,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },

                 new[]{
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },

                new[]{
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error }
            };


        /// <summary>
        /// Result types for Divide and Power. The table matches ArithExpressionResults except for
        /// the four cells that pair index 1 or 2 with index 1 or 2. Those cells give Float rather
        /// than Integer, so DivPowExpressionResults[1][2] is Float where the arithmetic table gives
        /// Integer.
        /// </summary>
        private static ExpressionResultType[][] DivPowExpressionResults = 
            new[]
            {
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Float,
                    ExpressionResultType.Float,
                    ExpressionResultType.Error,
                    ExpressionResultType.Float,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Float,
                    ExpressionResultType.Float,
                    ExpressionResultType.Error,
                    ExpressionResultType.Float,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Float,
                    ExpressionResultType.Float,
                    ExpressionResultType.Error,
                    ExpressionResultType.Float,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },

                 new[]{
                    ExpressionResultType.Error,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },

                new[]{
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error }
            };


        /// <summary>
        /// Result types for Minus, Multiply and Modulus, and the table the division and logical
        /// tables are compared with. Rows and columns 3 and 8 are all Error, so an operand of
        /// either type is rejected whatever the other side is. Index 6 paired with 0, 1, 2, 4, 5 or
        /// 6 gives Variant, and index 7 paired with 1, 2, 4, 5, 6 or 7 gives VariantArray.
        /// </summary>
        private static ExpressionResultType[][] ArithExpressionResults = 
            new[]
            {
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Error,
                    ExpressionResultType.Float,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Error,
                    ExpressionResultType.Float,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Float,
                    ExpressionResultType.Float,
                    ExpressionResultType.Error,
                    ExpressionResultType.Float,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },

                 new[]{
                    ExpressionResultType.Error,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },

                new[]{
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error }
            };


        /// <summary>
        /// Result types for IntegralDivide. The table matches ArithExpressionResults except that
        /// any pair drawn from indices 1, 2 and 4 gives Integer. For example
        /// DivIntExpressionResults[4][4] is Integer, where the arithmetic table gives Float.
        /// </summary>
        private static ExpressionResultType[][] DivIntExpressionResults = 
            new[]
            {
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Error,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Error,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Error,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },

                 new[]{
                    ExpressionResultType.Error,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },

                new[]{
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error }
            };

        /// <summary>
        /// Result types for Or, And and Xor. The table equals DivIntExpressionResults with one
        /// change: cell [1][1] gives Boolean. Only that pairing yields Boolean, and every other
        /// accepted mix of indices 1, 2 and 4 gives Integer.
        /// </summary>
        private static ExpressionResultType[][] LogicalExpressionResults = 
            new[]
            {
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Boolean,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Error,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Error,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Error,
                    ExpressionResultType.Integer,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },
                new[]{
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Error,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.Variant,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },

                 new[]{
                    ExpressionResultType.Error,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.VariantArray,
                    ExpressionResultType.Error },

                new[]{
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error,
                    ExpressionResultType.Error }
            };



        #endregion

        /// <summary>
        /// Only derived types can call this, passing their text and result type. A null text is
        /// stored as empty, so an instance fresh from construction always has non-null text for
        /// Equals, GetHashCode and ToString.
        /// </summary>
        protected ExpressionInfo(string expression, ExpressionResultType resultType) {
            _expression = expression ?? string.Empty;
            _resultType = resultType;
        }

        /// <summary>
        /// Errors accumulate in order of arrival. Each call copies the array into one that is a
        /// single element longer, so the array held before a call is never modified.
        /// </summary>
        internal void SetErrorInfo(string errorMessage, Span errorSpan) {
            // The first error creates a one-element array. Later errors take the copying path
            // below.
            if (_errors == null) {
                _errors = new[] { new ValidationResults.ErrorInformation(errorMessage, errorSpan) };
            }
            else {
                var errors = new ValidationResults.ErrorInformation[_errors.Length + 1];
                _errors.CopyTo(errors, 0);
                errors[_errors.Length] = new ValidationResults.ErrorInformation(errorMessage, errorSpan);
                _errors = errors;
            }
            // Each recorded error is also traced with the current text and span. Argument errors
            // that the call builder copies onto its function node pass through here a second time,
            // so one source error can appear in the trace more than once. Errors lifted through
            // AddErrors are not traced again.
            _trace.TraceEvent(TraceEventType.Error, 0, "Error in expression '" + Expression + "': " + errorMessage + " at " + errorSpan);
        }

        /// <summary>
        /// The unary and binary builders call this with a child's _errors array. That array is
        /// non-null, because they check IsValid first. The child's own array is read but not
        /// modified.
        /// </summary>
        private void AddErrors(System.Collections.Generic.IEnumerable<ValidationResults.ErrorInformation> errors) {
            // This appends the whole sequence at once. An empty sequence still turns a null
            // _errors into an empty array, and IsValid treats that as valid.
            _errors = _errors == null ? errors.ToArray() : _errors.Concat(errors).ToArray();
        }

        /// <summary>
        /// Reports only the errors stored on this instance and does not visit children. The unary,
        /// binary and call builders copy operand and argument errors onto the parent when they
        /// build it, so those reach a top-level Validate. Errors set inside casts, New arguments,
        /// qualifiers and lookups stay on the node where they were set. A null array and an empty
        /// array both yield the shared ValidationResults.Valid.
        /// </summary>
        public ValidationResults Validate() {
            if (_errors != null && _errors.Length > 0)
                return new ValidationResults(_errors);
            return ValidationResults.Valid;
        }

        /// <summary>
        /// This property is private, yet the builders below read it on child instances, because C#
        /// checks access per type rather than per instance.
        /// </summary>
        private bool IsValid {
            get {
                return _errors == null || _errors.Length == 0;
            }
        }

        #region common properties and Methods
        /// <summary>
        /// For the node that Parse returns, this is the trimmed single-line text after the '='. For
        /// inner nodes it is the slice of that text that their span covers. The protected setter
        /// lets derived types replace it after construction.
        /// </summary>
        public string Expression {
            get { return _expression; }
            protected set {
                _expression = value;
            }
        }

        /// <summary>
        /// Assigned only by the constructor. For binary operator nodes that carry errors it is
        /// Variant; otherwise it is the type DetermineResultType computed, or the type the builder
        /// chose.
        /// </summary>
        public ExpressionResultType ResultType {
            get { return _resultType; }
        }

        public override string ToString() {
            // The "=" prefix is added only when printing. Expression itself holds the parsed text
            // without the prefix, so round-tripping "=a+b" through ToString and Parse gives the
            // same text.
            return IsExpression ? "=" + Expression : Expression;
        }

        #endregion common properties and Methods

        /// <summary>
        /// The base returns an empty sequence, so an instance that does not override this reports
        /// no children.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerable<ExpressionInfo> Children() {
            return Enumerable.Empty<ExpressionInfo>();
        }
        #region static constructors
        /// <summary>
        /// Constructs an ExpressionInfo from the input string.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static ExpressionInfo FromString(string expressionString) {
            // Same as Parse with the String subtype. Text without '=' becomes a String constant,
            // "Inherit" becomes the shared InheritString, and empty text becomes EmptyString.
            return ExpressionInfo.Parse(expressionString);
        }

        /// <summary>
        /// Constructs an ExpressionInfo from the input string, a constant taking the given result type.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static ExpressionInfo FromString(string expressionString, ExpressionResultType subType) {
            // Forwards to Parse. subType matters only when the text does not start with '='.
            return ExpressionInfo.Parse(expressionString, subType);
        }

        /// <summary>
        /// returns an instance of child ExpressionInfo class with the corresponding result type.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static ExpressionInfo Constant(object value) {
            // A null value maps to the shared empty constant rather than to a constant that holds
            // null.
            if (value == null) {
                return EmptyString;
            }
            // Only string, int, float, double and bool get a specific result type. Any other
            // value, including long and DateTime, is typed as Variant. The expression text is
            // empty and the constant is marked as an expression.
            ExpressionResultType resultType = (value is string) ? ExpressionResultType.String : (value is int) ? ExpressionResultType.Integer : (value is float || value is double) ? ExpressionResultType.Float : (value is bool) ? ExpressionResultType.Boolean : ExpressionResultType.Variant;
            // The last argument is true here, unlike the constants Parse builds from plain text,
            // which pass false.
            return new ConstantExpressionInfo("", value, resultType, true);
        }

        /// <summary>
        /// Parses the expression string and constructs a child instance of ExpressionInfo, with the resulttype - string.
        /// </summary>
        public static ExpressionInfo Parse(string expressionString) {
            // Uses the String subtype, which sends plain text to the default branch of the subtype
            // switch.
            return ExpressionInfo.Parse(expressionString, ExpressionResultType.String);
        }

        /// <summary>
        /// Parses the expression string and constructs a child instance of ExpressionInfo.
        /// </summary>
        public static ExpressionInfo Parse(string expressionString, ExpressionResultType subType) {
            // A null input is treated as an empty constant. Only text whose first non-blank
            // character is '=' is parsed as an expression. Everything else becomes a constant
            // shaped by subType.
            if (expressionString == null) {
                // Null returns before subType is consulted, so every subtype gives the same
                // EmptyString.
                return ExpressionInfo.EmptyString;
            }
            // Leading whitespace is ignored only for the '=' test and for the Boolean, Integer and
            // Variant constants below. The Float, DateTime and default branches use the original
            // text.
            string evalString = expressionString.TrimStart();
            // For example "  =a+b" is parsed as the expression a+b. "a=b" stays plain text,
            // because '=' is not its first non-blank character.
            if (!string.IsNullOrEmpty(evalString) && evalString[0] == '=') {
                //process the expression 
                evalString = evalString.Substring(1);

                // Newlines are removed, not replaced by spaces, so "a\n+b" becomes "a+b". Tabs
                // become spaces. The result is a single line, which the column-only span slicing
                // in the node handlers depends on.
                evalString = evalString.Replace("\n", "");
                evalString = evalString.Replace("\r", "");
                evalString = evalString.Replace("\t", " ");
                // Trimming after the replacements means the parser reports spans relative to this
                // final string. It is also the string every node builder slices, so the two must
                // stay identical.
                evalString = evalString.Trim();
                try {
                    ArrayList issues = new ArrayList();
                    // The reader is disposed when parsing and tree conversion finish, including
                    // when an exception leaves the block.
                    using (var reader = new ExpressionStringReader(evalString)) {
                        var expressionParser = new ExpressionParser();
                        // Success is judged below by how far the returned node's span reaches into
                        // the text.
                        ExpressionNode expression = expressionParser.ParseExpression(reader, issues);
                        // This would happen if the parsing terminated prematurely. The rest of the expression cannot be parsed.
                        if (expression.Span.Finish.Index < evalString.Trim().Length) {
                            // The whole text becomes one Variant constant with a null value and a
                            // single error spanning columns 1 to its length. For a three-character
                            // text whose parse stops at index 1, the test 1 < 3 holds and this
                            // branch runs.
                            var constExprInfo = new ConstantExpressionInfo(evalString, null, ExpressionResultType.Variant, true);
                            constExprInfo.SetErrorInfo("Error parsing expression: Unable to parse entire string.", new Span(new Location(1, 1, 1), new Location(1, 1, evalString.Length)));

                            return constExprInfo;
                        }

                        // Both the tree and the final text are passed on, so each node builder can
                        // cut its own source slice from the same string.
                        return GenerateExpressionInfo(expression, evalString);
                    }
                }
                catch (OverflowException ex) {
                    //We create a dummy Location and Span.
                    var expressionInfo = ConstantExpressionInfo.Recognize(evalString, true);
                    // Only OverflowException is handled here. It covers overflow raised while
                    // parsing or while building nodes. Any other exception, including the
                    // InvalidOperationException that GenerateExpressionInfo throws for unknown
                    // nodes, reaches the caller. The text is recognized as an expression constant,
                    // and the error spans the whole text.
                    expressionInfo.SetErrorInfo("Error parsing expression: " + ex.Message, new Span(new Location(1, 1, 1), new Location(1, 1, evalString.Length)));

                    return expressionInfo;
                }
            }

            // this is where a SubType is introduced... this determines whether the constant expression info is
            // declared as an expression. If it's an expression then it has to be parsed.
            switch (subType) {
                case ExpressionResultType.Boolean:
                case ExpressionResultType.Integer:
                case ExpressionResultType.Variant:
                    // Boolean, Integer and Variant share one path. The left-trimmed text is
                    // recognized as a constant, and Variant accepts whatever type results.
                    var expressionInfo2 = ConstantExpressionInfo.Recognize(evalString, false);
                    // The text is recognized a second time so the error is set on a fresh
                    // instance. The instance returned to the caller carries the error, while the
                    // first result is used only for its type.
                    if ((subType != ExpressionResultType.Variant) && (expressionInfo2.ResultType != subType)) {
                        //We create a dummy Location and Span.
                        var expressionInfo = ConstantExpressionInfo.Recognize(evalString, false);
                        // If subType is Integer and the text is recognized as String, the message
                        // ends "sub type of Integer does not match actual result type of String."
                        // The returned constant keeps the recognized type, not subType, and the
                        // error spans the whole text.
                        expressionInfo.SetErrorInfo("Error parsing expression: sub type of " + subType.ToString() + " does not match actual result type of " + expressionInfo2.ResultType.ToString() + ".", new Span(new Location(1, 1, 1), new Location(1, 1, evalString.Length)));

                        return expressionInfo;
                    }
                    // Reached when the types match or Variant was requested; the first result is
                    // returned unchanged.
                    return expressionInfo2;
                case ExpressionResultType.Float:
                    // These branches test the untrimmed input, while evalString has its leading
                    // whitespace removed. A string of spaces is therefore not treated as empty
                    // here.
                    if (string.IsNullOrEmpty(expressionString)) return EmptyString;
                    float floatval;
                    // Commas are turned into the invariant decimal point, so "1,5" parses as 1.5.
                    // Text that fails to parse falls back to a String constant and is not recorded
                    // as an error.
                    if (float.TryParse(expressionString.Replace(",", CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator),
                                        NumberStyles.Float, CultureInfo.InvariantCulture, out floatval)) {
                        // Expression keeps the untrimmed input, not the comma-replaced form, while
                        // the value is the parsed float.
                        return new ConstantExpressionInfo(expressionString, floatval, ExpressionResultType.Float, false);
                    }
                    else {
                        // For "1,234.5" the replacement yields "1.234.5", which does not parse, so
                        // the text becomes a String constant instead of a Float.
                        return new ConstantExpressionInfo(expressionString, expressionString, ExpressionResultType.String, false);
                    }
                case ExpressionResultType.DateTime:
                    if (string.IsNullOrEmpty(expressionString)) return EmptyString;
                    DateTime datetimeval;
                    // This parse uses the current culture, unlike the Float branch, so the same
                    // text can give different dates on different machines.
                    if (DateTime.TryParse(expressionString, out datetimeval)) {
                        // The parsed DateTime is stored as the value, and the original text as
                        // Expression.
                        return new ConstantExpressionInfo(expressionString, datetimeval, ExpressionResultType.DateTime, false);
                    }
                    else {
                        return new ConstantExpressionInfo(expressionString, expressionString, ExpressionResultType.String, false);
                    }
                default:
                    // Reached by the String subtype and by any subtype without its own case.
                    if (string.IsNullOrEmpty(expressionString)) return ExpressionInfo.EmptyString;
                    // The exact, case-sensitive word "Inherit" maps to the shared InheritString
                    // instance, so callers can compare against it by reference.
                    if(expressionString.Equals(InheritedValue)) {
                        return InheritString;
                    }
                    // Plain text other than "Inherit" becomes a new String constant whose value
                    // equals its text.
                    return new ConstantExpressionInfo(expressionString, expressionString, ExpressionResultType.String, false);

            }
        }

        /// <summary>
        /// Null converts to empty text, not null. The cast to object avoids the overloaded ==
        /// operator, which would route through Equals. Non-null instances go through ToString, so
        /// an expression whose text is a+b converts to "=a+b".
        /// </summary>
        public static implicit operator string(ExpressionInfo expression) {
            return (object)expression != null ? expression.ToString() : string.Empty;
        }

        /// <summary>
        /// Every string assigned to an ExpressionInfo goes through Parse with the String subtype.
        /// "=1+2" becomes a parsed expression, and other text becomes a String constant or one of
        /// the shared instances.
        /// </summary>
        public static implicit operator ExpressionInfo(string expressionString) {
            return ExpressionInfo.FromString(expressionString);
        }

        #endregion static constructors

        #region properties
        public virtual bool IsConstant {
            get {
                return false;
            }
        }

        /// <summary>
        /// Base default. ToString, Equals, GetHashCode and CompareTo all depend on it, so an
        /// override changes how an instance prints, compares, hashes and sorts.
        /// </summary>
        public virtual bool IsExpression {
            get {
                return true;
            }
        }
        #endregion

        #region internal helper static functions
        /// <summary>
        /// Node types are tried in a fixed order and the first match wins. A derived node type
        /// listed after its base would never be reached.
        /// </summary>
        internal static ExpressionInfo GenerateExpressionInfo(ExpressionNode expression, string originalExpression) {
            ExpressionInfo expressionInfo;

            // A null tree yields an error constant with Span.Empty, because there is no node whose
            // position could be reported.
            if (expression == null) {
                expressionInfo = new ConstantExpressionInfo(originalExpression, null, ExpressionResultType.Variant, true);
                expressionInfo.SetErrorInfo("Syntax Error In Expression.", Span.Empty);
                return expressionInfo;
            }
            // A node the parser marked bad keeps its own span, so the error points at the faulty
            // part rather than at the whole text.
            if (expression.IsBad) {
                expressionInfo = new ConstantExpressionInfo(originalExpression, null, ExpressionResultType.Variant, true);
                expressionInfo.SetErrorInfo("Syntax Error In Expression.", expression.Span);
                return expressionInfo;
            }
            // Each test below casts with as and dispatches on the first type that matches. Every
            // builder receives the same originalExpression for span slicing.
            SimpleNameNode expressionOutput = expression as SimpleNameNode;
            if (expressionOutput != null) {
                return CreateExpressionInfoFromSimpleName(expression, originalExpression);
            }

            LiteralNode expressionOutput3 = expression as LiteralNode;
            if (expressionOutput3 != null) {
                return CreateExpressionInfoFromLiteral(expression, originalExpression);
            }

            // The binary builder takes the already-typed node; the other builders take the base
            // node and cast it themselves.
            BinaryOperatorNode expressionOutput5 = expression as BinaryOperatorNode;
            if (expressionOutput5 != null) {
                return CreateExpressionInfoFromBinaryOperator(expressionOutput5, originalExpression);
            }

            UnaryOperatorNode expressionOutput6 = expression as UnaryOperatorNode;
            if (expressionOutput6 != null) {
                return CreateExpressionInfoFromUnaryOperator(expression, originalExpression);
            }

            ParenthesizedNode expressionOutput7 = expression as ParenthesizedNode;
            if (expressionOutput7 != null) {
                // Parentheses leave no node of their own; the inner expression stands in their
                // place. The source text for the result therefore excludes the parentheses.
                return GenerateExpressionInfo(expressionOutput7.Operand, originalExpression);
            }

            QualifiedNameNode expressionOutput8 = expression as QualifiedNameNode;
            if (expressionOutput8 != null) {
                return CreateExpressionInfoFromQualified(expression, originalExpression);
            }

            DictionaryLookupNode expressionOutput2 = expression as DictionaryLookupNode;
            if (expressionOutput2 != null) {
                return CreateExpressionInfoFromDictionaryLookup(expression, originalExpression);
            }

            CallOrIndexNode expressionOutput9 = expression as CallOrIndexNode;
            if (expressionOutput9 != null) {
                return CreateExpressionInfoFromCallOrIndex(expression, originalExpression);
            }

            NothingNode expressionOutput10 = expression as NothingNode;
            if (expressionOutput10 != null) {
                // A Nothing node does not depend on its source text, so no slice is taken.
                return NothingExpressionInfo.Create();
            }

            IntrinsicCastNode expressionOutput12 = expression as IntrinsicCastNode;
            if (expressionOutput12 != null) {
                return CreateExpressionInfoFromIntrinsicCastExpression(expression, originalExpression);
            }

            NewObjectNode expressionOutput13 = expression as NewObjectNode;
            if (expressionOutput13 != null) {
                return CreateExpressionInfoFromNew(expression, originalExpression);
            }

            TypeReferenceNode expressionOutput14 = expression as TypeReferenceNode;
            if (expressionOutput14 != null) {
                return CreateExpressionInfoFromTypeReference(expression, originalExpression);
            }

            InstanceReferenceNode expressionOutput11 = expression as InstanceReferenceNode;
            if (expressionOutput11 != null) {
                return CreateExpressionInfoFromInstanceReference(expression, originalExpression);
            }

            //Sometimes the expression can resolve to none when parsing the whole expression
            //In this case just use an empty constant expression.
            if (expression.Type == ExpressionNodeType.None) {
                // A None node is handled like a bad node: an error constant with the error at the
                // node's span.
                expressionInfo = new ConstantExpressionInfo(originalExpression, null, ExpressionResultType.Variant, true);
                expressionInfo.SetErrorInfo("Syntax Error In Expression.", expression.Span);
                return expressionInfo;
            }

            // Any other node kind throws. Parse catches only OverflowException, so this exception
            // reaches whoever called Parse.
            throw new InvalidOperationException(
                                                string.Format("Invalid expression: '{0}'.", expression));
        }

        /// <summary>
        /// Returns one entry per argument position, so the array length always equals
        /// arguments.Count, and an empty list yields an empty array.
        /// </summary>
        internal static ExpressionInfo[] CreateExpressionInfoArguments(ArgumentList arguments, string originalExpression) {
            int num = arguments.Count;
            var infoArray = new ExpressionInfo[num];
            for (int i = 0; i < num; i++) {
                // A missing argument, as in F(a,,b), becomes a Nothing value, so argument
                // positions are preserved.
                if (arguments[i] == null) {
                    infoArray[i] = NothingExpressionInfo.Create();
                }
                else {
                    // Each argument is converted with the same source text, so its span slices the
                    // correct characters of the whole expression.
                    infoArray[i] = GenerateExpressionInfo(arguments[i].Expression, originalExpression);
                }
            }
            return infoArray;
        }

        /// <summary>
        /// This maps the result types of the two operands to the operator's result type. For a
        /// binary operator, a non-Error result means the operation is accepted. Variant means the
        /// type is only known at run time.
        /// </summary>
        internal static ExpressionResultType DetermineResultType(ExpressionResultType leftResult, ExpressionResultType rightResult, OperatorType operatorType, ref string message, ref bool leftOperandInError) {


            // Callers decide whether an error occurred from message alone, not from the returned
            // type. The binary builder tests it for null, and the unary builder tests it for null
            // or empty.
            switch (operatorType) {
                case OperatorType.Plus:
                    // The row is the left operand and the column is the right. For example,
                    // PlusExpressionResults[1][4] gives Float and PlusExpressionResults[0][3]
                    // gives String. The ninth row and column are all Error, so that type is never
                    // accepted by any table-driven operator.
                    ExpressionResultType result = PlusExpressionResults[(int)leftResult][(int)rightResult];
                    // leftOperandInError is not touched in the table-driven cases. The binary
                    // builder's initial true therefore blames the left operand for every
                    // table-driven rejection.
                    if (result == ExpressionResultType.Error) message = "Operator is not valid for type " + leftResult + " and " + rightResult;
                    return result;
                case OperatorType.Minus:
                case OperatorType.Multiply:
                case OperatorType.Modulus:
                    // For example ArithExpressionResults[1][1] is Integer while [1][4] is Float,
                    // so mixing those indices widens the result.
                    result = ArithExpressionResults[(int)leftResult][(int)rightResult];
                    if (result == ExpressionResultType.Error) message = "Operator is not valid for type " + leftResult + " and " + rightResult;
                    return result;
                case OperatorType.UnaryPlus:
                case OperatorType.Negate:
                    // Unary plus and negation keep numeric types. A Boolean operand is promoted to
                    // Integer, and a String or Variant operand is deferred to run time as Variant.
                    if ((rightResult == ExpressionResultType.Integer) || (rightResult == ExpressionResultType.Float)) return rightResult;
                    if (rightResult == ExpressionResultType.Boolean) return ExpressionResultType.Integer;
                    if ((rightResult == ExpressionResultType.String) || (rightResult == ExpressionResultType.Variant)) return ExpressionResultType.Variant;
                    // For any other operand type, the message is set and leftOperandInError is
                    // cleared. The unary builder ignores that flag and records the error on its
                    // single operand.
                    message = "Operand must be of type integer or float";
                    leftOperandInError = false;
                    if (leftResult == ExpressionResultType.Variant) return ExpressionResultType.Variant;
                    if (rightResult == ExpressionResultType.Variant) return ExpressionResultType.Variant;
                    return ExpressionResultType.String;
                case OperatorType.Divide:
                case OperatorType.Power:
                    // DivPowExpressionResults[1][1] is Float, whereas the arithmetic table gives
                    // Integer for the same pair.
                    result = DivPowExpressionResults[(int)leftResult][(int)rightResult];
                    if (result == ExpressionResultType.Error) message = "Operator is not valid for type " + leftResult + " and " + rightResult;
                    return result;
                case OperatorType.IntegralDivide:
                    // DivIntExpressionResults[4][4] is Integer, whereas the arithmetic table gives
                    // Float for the same pair.
                    result = DivIntExpressionResults[(int)leftResult][(int)rightResult];
                    if (result == ExpressionResultType.Error) message = "Operator is not valid for type " + leftResult + " and " + rightResult;
                    return result;

                case OperatorType.Equals:
                case OperatorType.NotEquals:
                case OperatorType.LessThan:
                case OperatorType.LessThanEquals:
                case OperatorType.GreaterThan:
                case OperatorType.GreaterThanEquals:
                    // Comparisons are deferred as Variant if either side is Variant. Identical
                    // types always compare to Boolean. A DateTime compared with any other type is
                    // rejected and blamed on the left side. A String compared with any other type
                    // becomes Variant. Other mixed pairs give Boolean.
                    if ((leftResult == ExpressionResultType.Variant) || (rightResult == ExpressionResultType.Variant)) return ExpressionResultType.Variant;
                    // This equality test comes before the DateTime check, so DateTime compared
                    // with DateTime gives Boolean.
                    if (leftResult == rightResult) return ExpressionResultType.Boolean;
                    if ((leftResult == ExpressionResultType.DateTime) || (rightResult == ExpressionResultType.DateTime)) {
                        message = "Operator is not valid for type " + leftResult + " and " + rightResult;
                        leftOperandInError = true;
                        return ExpressionResultType.Error;
                    }
                    // For example Integer = String gives Variant, while Integer < Float reaches
                    // the last line and gives Boolean.
                    if ((leftResult == ExpressionResultType.String) || (rightResult == ExpressionResultType.String)) return ExpressionResultType.Variant;
                    return (ExpressionResultType.Boolean);
                case OperatorType.Is:
                    if ((leftResult != ExpressionResultType.String) && (leftResult != ExpressionResultType.Variant) && (leftResult != ExpressionResultType.VariantArray)) {
                        // The string.Concat results here are discarded, so message stays
                        // unchanged. 'Is' therefore always returns Boolean with no recorded error,
                        // and only leftOperandInError can change.
                        string.Concat(message, string.Format("'Is' requires operands that have reference types, but this operand has the value type '{0}'.", leftResult));
                        leftOperandInError = true;
                    }
                    if ((rightResult != ExpressionResultType.String) && (rightResult != ExpressionResultType.Variant) && (rightResult != ExpressionResultType.VariantArray)) {
                        string.Concat(message, string.Format("'Is' requires operands that have reference types, but this operand has the value type '{0}'.", rightResult));
                    }
                    return (ExpressionResultType.Boolean);

                case OperatorType.Like:
                    if ((leftResult == ExpressionResultType.Variant) || (rightResult == ExpressionResultType.Variant)) return ExpressionResultType.Variant;
                    if ((leftResult == ExpressionResultType.String) && (rightResult == ExpressionResultType.String)) {
                        return ExpressionResultType.Boolean;
                    }
                    message = "Both arguments must be of type string";
                    // Blame falls on whichever side is not String. Integer Like String marks the
                    // left operand, String Like Integer marks the right, and when neither side is
                    // String the left one is marked.
                    leftOperandInError = (leftResult != ExpressionResultType.String);
                    return ExpressionResultType.Error;

                // Concatenation accepts any pair of operand types and always yields String.
                case OperatorType.Concatenate:
                    return (ExpressionResultType.String);

                case OperatorType.Not:
                    // Not maps Boolean to Boolean and maps numbers, including Float, to Integer.
                    // For any other operand it breaks out of the switch to the shared fallback at
                    // the end, which returns String unless a side is Variant. The message is still
                    // set in that case.
                    if (rightResult == ExpressionResultType.Boolean) return ExpressionResultType.Boolean;
                    // A Float operand is typed Integer after Not, just like an Integer operand.
                    if ((rightResult == ExpressionResultType.Integer) || (rightResult == ExpressionResultType.Float)) return ExpressionResultType.Integer;
                    if ((rightResult == ExpressionResultType.String) || (rightResult == ExpressionResultType.Variant)) return ExpressionResultType.Variant;
                    message = "Operand type be either of type boolean or integer or float.";
                    leftOperandInError = false;
                    break;
                case OperatorType.Or:
                case OperatorType.And:
                case OperatorType.Xor:
                    // LogicalExpressionResults[1][1] gives Boolean; every other accepted numeric
                    // pair gives Integer, and rejected pairs keep the default left-side blame.
                    result = LogicalExpressionResults[(int)leftResult][(int)rightResult];
                    if (result == ExpressionResultType.Error) message = "Operator is not valid for type " + leftResult + " and " + rightResult;
                    return result;

                case OperatorType.OrElse:
                case OperatorType.AndAlso:
                    // These follow the comparison rules without the identical-type shortcut.
                    // DateTime AndAlso DateTime is rejected and String OrElse String is Variant,
                    // while Integer AndAlso Float gives Boolean.
                    if ((leftResult == ExpressionResultType.Variant) || (rightResult == ExpressionResultType.Variant)) return ExpressionResultType.Variant;
                    if ((leftResult == ExpressionResultType.DateTime) || (rightResult == ExpressionResultType.DateTime)) {
                        message = "Operator is not valid for type " + leftResult + " and " + rightResult;
                        leftOperandInError = true;
                        return ExpressionResultType.Error;
                    }
                    if ((leftResult == ExpressionResultType.String) || (rightResult == ExpressionResultType.String)) return ExpressionResultType.Variant;
                    return (ExpressionResultType.Boolean);

                case OperatorType.ShiftLeft:
                case OperatorType.ShiftRight:
                    // Both operands are checked before deciding. If either side sets a message,
                    // the result is Error even when the other side would have made it Variant. A
                    // left-side message overwrites a right-side one.
                    bool isVariant = false;
                    // Boolean and Float are accepted as shift operands along with Integer, and the
                    // result of an accepted shift is still typed Integer.
                    switch (rightResult) {
                        case ExpressionResultType.Integer:
                        case ExpressionResultType.Float:
                        case ExpressionResultType.Boolean:
                            break;
                        default:
                            if ((rightResult == ExpressionResultType.String) || (rightResult == ExpressionResultType.Variant))
                                isVariant = true;
                            else {
                                message = "Right argument must be an integer for a shift operator.";
                                leftOperandInError = false;
                            }
                            break;
                    }
                    switch (leftResult) {
                        case ExpressionResultType.Integer:
                        case ExpressionResultType.Float:
                        case ExpressionResultType.Boolean:
                            break;
                        default:
                            if ((leftResult == ExpressionResultType.String) || (leftResult == ExpressionResultType.Variant))
                                isVariant = true;
                            else {
                                message = "Left argument must be an integer for a shift operator.";
                                leftOperandInError = true;
                            }
                            break;
                    }
                    // This test assumes message arrived as null, which the binary builder ensures.
                    // A non-null message on entry would make every shift an Error.
                    if (message != null) return ExpressionResultType.Error;
                    if (isVariant) return ExpressionResultType.Variant;
                    return (ExpressionResultType.Integer);
            }

            // This fallback is reached only through the break in the Not case, and by operators
            // that no case handles.
            if (leftResult == ExpressionResultType.Variant) return ExpressionResultType.Variant;
            if (rightResult == ExpressionResultType.Variant) return ExpressionResultType.Variant;
            return ExpressionResultType.String;
        }

        private static ExpressionInfo CreateExpressionInfoFromCallOrIndex(ExpressionNode expression, string originalExpression) {
            CallOrIndexNode expressionOutput = (CallOrIndexNode)expression;
            // Every node handler recovers its source text by slicing originalExpression with the
            // node's span columns. Columns are taken as 1-based, so Start.Column - 1 is the start
            // offset and Finish.Column - Start.Column is the length. For "A + B" with B spanning
            // columns 5 to 6, the slice is Substring(4, 1), which is "B". The parsed text has its
            // newlines stripped before parsing, so everything lies on one line and only the
            // columns matter.
            string expressionString = originalExpression.Substring(Convert.ToInt32(expressionOutput.Span.Start.Column, CultureInfo.InvariantCulture) - 1, Convert.ToInt32(expressionOutput.Span.Finish.Column - expressionOutput.Span.Start.Column, CultureInfo.InvariantCulture)).Trim();
            // functionName and qualifier stay null unless the target is recognized below.
            string functionName = null;
            string message = null;
            Span span2 = default(Span);
            ExpressionInfo qualifier = null;
            // A plain name such as Sum in Sum(x) gives only a function name. A qualified target
            // such as a.Sum gives the name Sum and a qualifier built from a. A dictionary-lookup
            // target gives only a qualifier, and any other target gives neither.
            var targetExpression = expressionOutput.TargetExpression as SimpleNameNode;
            if (targetExpression != null) {
                functionName = targetExpression.Name.Name;
            }
            else {
                var expressionOutput4 = expressionOutput.TargetExpression as QualifiedNameNode;
                if (expressionOutput4 != null) {
                    functionName = expressionOutput4.Name.Name;
                    qualifier = GenerateExpressionInfo(expressionOutput4.Qualifier, originalExpression);
                }
                else if (expressionOutput.TargetExpression is DictionaryLookupNode) {
                    qualifier = GenerateExpressionInfo(expressionOutput.TargetExpression, originalExpression);
                }
            }

            // message is never assigned above this point, so this branch does not run.
            if (message != null) {
                var expressionInfo = ConstantExpressionInfo.Recognize(expressionString, true);
                expressionInfo.SetErrorInfo(message, span2);
                return expressionInfo;
            }

            // The call is always typed Variant; no lookup of the function's type happens here.
            // Only argument errors are copied onto it below, and errors inside the qualifier stay
            // on the qualifier.
            var expressionInfo2 = new FunctionExpressionInfo(expressionString, ExpressionResultType.Variant, qualifier, functionName, CreateExpressionInfoArguments(expressionOutput.Arguments, originalExpression)); ;
            // Argument errors are copied onto the call node itself. Validate on the function then
            // reports them without walking its children.
            foreach (var error in expressionInfo2.Arguments.Select(argument => argument.Validate()).Where(result => !result.IsValid).SelectMany(result => result.ErrorDetails)) {
                expressionInfo2.SetErrorInfo(error.ErrorMessage, error.ErrorSpan);
            }

            return expressionInfo2;
        }

        private static ExpressionInfo CreateExpressionInfoFromDictionaryLookup(ExpressionNode expression, string originalExpression) {
            DictionaryLookupNode expressionOutput = (DictionaryLookupNode)expression;
            string expressionString = originalExpression.Substring(Convert.ToInt32(expressionOutput.Span.Start.Column, CultureInfo.InvariantCulture) - 1, Convert.ToInt32(expressionOutput.Span.Finish.Column - expressionOutput.Span.Start.Column, CultureInfo.InvariantCulture)).Trim();
            // The qualifier is built recursively, and its errors are not copied onto the lookup
            // node. The key is then passed to Parse without an '=' prefix. It therefore becomes a
            // String constant, the shared InheritString if the key is "Inherit", or EmptyString if
            // the key is empty.
            ExpressionInfo qualifier = GenerateExpressionInfo(expressionOutput.Qualifier, originalExpression);
            // A dictionary lookup is modelled as a call with an empty function name, whose one
            // argument is the key name parsed as a plain, unprefixed string.
            return new FunctionExpressionInfo(expressionString, ExpressionResultType.Variant, qualifier, "", new ExpressionInfo[] { Parse(expressionOutput.Name.Name) });
        }

        private static ExpressionInfo CreateExpressionInfoFromInstanceReference(ExpressionNode expression, string originalExpression) {
            string expressionString = originalExpression.Substring(Convert.ToInt32(expression.Span.Start.Column, CultureInfo.InvariantCulture) - 1, Convert.ToInt32(expression.Span.Finish.Column - expression.Span.Start.Column, CultureInfo.InvariantCulture)).Trim();
            // Only the Instance kind becomes an identifier named "Me" that keeps its source text.
            // Every other instance-reference kind is replaced by EmptyString, and its text is
            // dropped.
            if (((InstanceReferenceNode)expression).InstanceType == InstanceReferenceType.Instance) {
                return new IdentifierExpressionInfo(expressionString, ExpressionResultType.Variant, "Me");
            }
            return EmptyString;
        }

        private static ExpressionInfo CreateExpressionInfoFromIntrinsicCastExpression(ExpressionNode expression, string originalExpression) {
            string expressionString = originalExpression.Substring(Convert.ToInt32(expression.Span.Start.Column, CultureInfo.InvariantCulture) - 1, Convert.ToInt32(expression.Span.Finish.Column - expression.Span.Start.Column, CultureInfo.InvariantCulture)).Trim();
            IntrinsicCastNode expressionOutput = (IntrinsicCastNode)expression;
            // The target type decides the node's result type, and the operand is converted
            // recursively. Errors on the operand stay on the operand and are not copied onto the
            // cast node.
            ExpressionResultType type = ConvertIntrinsicType(expressionOutput.IntrinsicType);
            return new IntrinsicCastExpressionInfo(expressionString, GenerateExpressionInfo(expressionOutput.Operand, originalExpression), type, expressionOutput.IntrinsicType);
        }

        private static ExpressionResultType ConvertIntrinsicType(IntrinsicType intrinsicType) {
            // Intrinsic kinds without a case below stay Variant.
            ExpressionResultType type = ExpressionResultType.Variant;
            switch (intrinsicType) {
                case IntrinsicType.Boolean:
                    type = ExpressionResultType.Boolean;
                    break;
                case IntrinsicType.Date:
                    type = ExpressionResultType.DateTime;
                    break;
                case IntrinsicType.Short:
                case IntrinsicType.Integer:
                case IntrinsicType.Long:
                    type = ExpressionResultType.Integer;
                    break;
                case IntrinsicType.Decimal:
                case IntrinsicType.Single:
                case IntrinsicType.Double:
                    type = ExpressionResultType.Float;
                    break;
                // Byte and Char are typed String here rather than numeric, so an operator applied
                // to a Byte or Char cast sees a String operand in DetermineResultType.
                case IntrinsicType.Byte:
                case IntrinsicType.Char:
                case IntrinsicType.String:
                    type = ExpressionResultType.String;
                    break;
            }
            return type;
        }

        private static ExpressionInfo CreateExpressionInfoFromLiteral(ExpressionNode expression, string originalExpression) {
            // Numeric and integer literals are recognized again from their source text. The other
            // literal kinds reuse the value the parser already produced.
            string numberValue = originalExpression.Substring(Convert.ToInt32(expression.Span.Start.Column, CultureInfo.InvariantCulture) - 1, Convert.ToInt32(expression.Span.Finish.Column - expression.Span.Start.Column, CultureInfo.InvariantCulture)).Trim();
            if (expression is NumericLiteralNode) {
                return ConstantExpressionInfo.Recognize(numberValue, true);
            }
            if (expression is StringLiteralNode) {
                // For a string literal, Expression is the source slice, including any quoting, and
                // the value is the parser's literal, so the two can differ.
                return new ConstantExpressionInfo(numberValue, ((StringLiteralNode)expression).Literal, ExpressionResultType.String, true);
            }
            if (expression is ObjectLiteralNode) {
                // Object literals are typed String as well, with the parser's literal as the
                // value.
                return new ConstantExpressionInfo(numberValue, ((ObjectLiteralNode)expression).Literal, ExpressionResultType.String, true);
            }
            if (expression is IntegerLiteralNode) {
                return ConstantExpressionInfo.Recognize(numberValue, true);
            }
            if (expression is FloatLiteralNode) {
                return new ConstantExpressionInfo(numberValue, ((FloatLiteralNode)expression).Literal, ExpressionResultType.Float, true);
            }
            if (expression is BooleanLiteralNode) {
                return new ConstantExpressionInfo(numberValue, ((BooleanLiteralNode)expression).Literal, ExpressionResultType.Boolean, true);
            }
            if (expression is DateLiteralNode) {
                return new ConstantExpressionInfo(numberValue, ((DateLiteralNode)expression).Literal, ExpressionResultType.DateTime, true);
            }
            // An unrecognized literal kind becomes the shared empty constant, and its text is
            // dropped.
            return ConstantExpressionInfo.EmptyString;
        }
       

        private static ExpressionInfo CreateExpressionInfoFromNew(ExpressionNode expression, string originalExpression) {
            NewObjectNode expressionOutput = (NewObjectNode)expression;
            string message = null;
            // Stays Variant for named types; only an intrinsic target sets a specific result type
            // below.
            ExpressionResultType type = ExpressionResultType.Variant;
            ExpressionInfo[] expressionArray;
            string expressionString = originalExpression.Substring(Convert.ToInt32(expressionOutput.Span.Start.Column, CultureInfo.InvariantCulture) - 1, Convert.ToInt32(expressionOutput.Span.Finish.Column - expressionOutput.Span.Start.Column, CultureInfo.InvariantCulture)).Trim();
            if (expressionOutput.Target is NamedTypeTarget) {
                TypeNameBase name = ((NamedTypeTarget)expressionOutput.Target).Name;
                if (name is QualifiedTypePart) {
                    // The dotted type name is built from right to left by walking qualifiers. For
                    // A.B.C, the steps give "C", then "B.C", then "A.B.C". Despite its name,
                    // message holds the type name here.
                    while (name is QualifiedTypePart) {
                        // The separator is added only when a name already exists, so the first
                        // step produces no leading dot.
                        if (!string.IsNullOrEmpty(message)) {
                            message = "." + message;
                        }
                        message = ((QualifiedTypePart)name).Name.Name + message;
                        name = ((QualifiedTypePart)name).Qualifier;
                    }
                    // The walk ends on the first part that is not qualified. If it is a simple
                    // name it becomes the leftmost segment; otherwise the name built so far is
                    // kept without it.
                    if (name is SimpleTypeName) {
                        if (!string.IsNullOrEmpty(message)) {
                            message = "." + message;
                        }
                        message = ((SimpleTypeName)name).Name + message;
                    }
                }
                else {
                    // A simple name without a qualifier is used as it stands. Any other name shape
                    // leaves the type name null.
                    SimpleTypeName expressionOutput3 = name as SimpleTypeName;
                    if (expressionOutput3 != null) {
                        message = expressionOutput3.Name;
                    }
                }
            }
            else if (expressionOutput.Target is IntrinsicTypeName) {
                // Enum.GetName gives the member name, so an Integer target yields "Integer" with
                // result type Integer, and a Byte target yields "Byte" with result type String.
                message = Enum.GetName(typeof(IntrinsicType), ((IntrinsicTypeName)expressionOutput.Target).IntrinsicType);
                type = ConvertIntrinsicType(((IntrinsicTypeName)expressionOutput.Target).IntrinsicType);
            }
            // A null argument list gives an empty array, so NewExpressionInfo always receives an
            // array.
            if (expressionOutput.Arguments != null) {
                int count = expressionOutput.Arguments.Count;
                expressionArray = new ExpressionInfo[count];
                for (int i = 0; i < count; i++) {
                    // Arguments are converted recursively, and their errors are not copied onto
                    // the new node.
                    expressionArray[i] = GenerateExpressionInfo(expressionOutput.Arguments[i].Expression, originalExpression);
                }
            }
            else {
                expressionArray = new ExpressionInfo[0];
            }
            // NewExpressionInfo receives the type name, or null if the target matched none of the
            // shapes handled above.
            return new NewExpressionInfo(expressionString, type, message, expressionArray);
        }

        private static ExpressionInfo CreateExpressionInfoFromQualified(ExpressionNode expression, string originalExpression) {
            var expressionOutput = (QualifiedNameNode)expression;
            string expressionString = originalExpression.Substring(Convert.ToInt32(expressionOutput.Span.Start.Column, CultureInfo.InvariantCulture) - 1, Convert.ToInt32(expressionOutput.Span.Finish.Column - expressionOutput.Span.Start.Column, CultureInfo.InvariantCulture)).Trim();
            // For a.b.c parsed as qualifier a.b and name c, the qualifier becomes its own
            // identifier chain through recursion, and this node keeps the full text a.b.c. Errors
            // in the qualifier are not copied here.
            ExpressionInfo qualifier = GenerateExpressionInfo(expressionOutput.Qualifier, originalExpression);
            return new IdentifierExpressionInfo(expressionString, ExpressionResultType.Variant, qualifier, expressionOutput.Name.Name);
        }

        private static ExpressionInfo CreateExpressionInfoFromSimpleName(ExpressionNode expression, string originalExpression) {
            string expressionString = originalExpression.Substring(Convert.ToInt32(expression.Span.Start.Column, CultureInfo.InvariantCulture) - 1, Convert.ToInt32(expression.Span.Finish.Column - expression.Span.Start.Column, CultureInfo.InvariantCulture)).Trim();
            var expressionOutput = (SimpleNameNode)expression;
            // A simple name is always typed Variant and keeps its source text together with the
            // bare name.
            return new IdentifierExpressionInfo(expressionString, ExpressionResultType.Variant, expressionOutput.Name.Name);
        }

        private static ExpressionInfo CreateExpressionInfoFromTypeReference(ExpressionNode expression, string originalExpression) {
            string expressionString = originalExpression.Substring(Convert.ToInt32(expression.Span.Start.Column, CultureInfo.InvariantCulture) - 1, Convert.ToInt32(expression.Span.Finish.Column - expression.Span.Start.Column, CultureInfo.InvariantCulture)).Trim();
            TypeReferenceNode expressionOutput = (TypeReferenceNode)expression;
            // This cast assumes a type reference always names an intrinsic type. Any other type
            // name throws InvalidCastException.
            return new IdentifierExpressionInfo(expressionString, ExpressionResultType.Variant, Enum.GetName(typeof(IntrinsicType), ((IntrinsicTypeName)expressionOutput.TypeName).IntrinsicType));
        }

        private static ExpressionInfo CreateExpressionInfoFromUnaryOperator(ExpressionNode expression, string originalExpression) {
            string expressionString = originalExpression.Substring(Convert.ToInt32(expression.Span.Start.Column, CultureInfo.InvariantCulture) - 1, Convert.ToInt32(expression.Span.Finish.Column - expression.Span.Start.Column, CultureInfo.InvariantCulture)).Trim();
            var expressionOutput = (UnaryOperatorNode)expression;
            // The operand is built first, and its type is checked even when it already carries
            // errors, unlike in the binary builder.
            ExpressionInfo operand = GenerateExpressionInfo(expressionOutput.Operand, originalExpression);
            string message = string.Empty;
            bool leftOperandInError = false;
            // ExpressionResultType.Binary stands in as the left type for a unary operator.
            // DetermineResultType reads only rightResult for UnaryPlus, Negate and Not, apart from
            // its Variant fallbacks.
            ExpressionResultType resultType = DetermineResultType(ExpressionResultType.Binary, operand.ResultType, expressionOutput.Operator, ref message, ref leftOperandInError);
            // The message starts as string.Empty, not null, so emptiness is the test here. The
            // error is set on the operand first and then copied onto the compound node through
            // AddErrors.
            if (!string.IsNullOrEmpty(message)) {
                operand.SetErrorInfo(message, expressionOutput.Operand.Span);
            }
            // Unlike the binary builder, this node keeps the computed result type even when the
            // type check set an error.
            var expressionInfo = new CompoundExpressionInfo(expressionString, resultType, null, operand, expressionOutput.Operator);
            // The operand's errors are copied, not shared. Later errors set on the operand do not
            // reach this node.
            if (!operand.IsValid) {
                expressionInfo.AddErrors(operand._errors);
            }
            return expressionInfo;
        }


        private static ExpressionInfo CreateExpressionInfoFromBinaryOperator(BinaryOperatorNode expression, string originalExpression) {
            string expressionString = originalExpression.Substring(Convert.ToInt32(expression.Span.Start.Column, CultureInfo.InvariantCulture) - 1, Convert.ToInt32(expression.Span.Finish.Column - expression.Span.Start.Column, CultureInfo.InvariantCulture)).Trim();
            string message = null;
            // This starts as true, so any branch of DetermineResultType that sets a message
            // without touching the flag blames the left operand.
            bool leftOperandInError = true;
            // Left is converted before right, so an exception from the left side stops the right
            // side from being built.
            ExpressionInfo left = GenerateExpressionInfo(expression.LeftOperand, originalExpression);
            ExpressionInfo right = GenerateExpressionInfo(expression.RightOperand, originalExpression);
            bool hasOperandErrors = false;
            Span span = expression.Span;
            // This node is only a carrier for child errors. It keeps a Variant result type because
            // no type check has run yet. When both operands are valid, a fresh node with the
            // computed type replaces it at the end.
            var expressionInfo = new CompoundExpressionInfo(expressionString, ExpressionResultType.Variant, left, right, expression.Operator);

            // Errors from both operands are gathered before returning, so one invalid side does
            // not hide errors on the other side.
            if ((left != null) && !left.IsValid) {
                hasOperandErrors = true;
                expressionInfo.AddErrors(left._errors);
            }
            else if (left == null) {
                hasOperandErrors = true;
                expressionInfo.SetErrorInfo("Expression Expected", span);
            }

            if ((right != null) && !right.IsValid) {
                hasOperandErrors = true;
                expressionInfo.AddErrors(right._errors);
            }
            else if (right == null) {
                hasOperandErrors = true;
                expressionInfo.SetErrorInfo("Expression Expected", span);
            }
            if (hasOperandErrors)
                return expressionInfo;

            // This is reached only when both operands parsed cleanly, so the type check runs on
            // valid children alone. The type error is recorded on the operand that caused it,
            // which leftOperandInError selects, and also on the compound node. The compound node
            // is returned with a Variant result rather than the computed type.
            ExpressionResultType resultType = DetermineResultType(left.ResultType, right.ResultType, expression.Operator, ref message, ref leftOperandInError);
            if (message != null) {
                // When an Integer operand is matched Like a String, the left side is the
                // non-String one. The left operand gets the message at its own span, and this node
                // gets it at the span of the whole operation.
                if (leftOperandInError) {
                    left.SetErrorInfo(message, expression.LeftOperand.Span);
                }
                else {
                    right.SetErrorInfo(message, expression.RightOperand.Span);
                }
                expressionInfo.SetErrorInfo(message, span);
                return expressionInfo;
            }
            // For a < b with an Integer left and a Float right, DetermineResultType gives Boolean,
            // and the returned node carries that type.
            return new CompoundExpressionInfo(expressionString, resultType, left, right, expression.Operator);

        }
        #endregion internal helper static functions

        #region helper methods
        private static bool ValidCollectionName(string collectionName) {
            // Uses the invariant culture and ignores case, so "fields" and "FIELDS" both match
            // "Fields".
            return CultureInfo.InvariantCulture.CompareInfo.Compare(collectionName, "Fields", CompareOptions.IgnoreCase) == 0;
        }
        #endregion helper methods

        #region comparison methods and operators
        public bool IsEmptyString {
            get {
                // Any instance that compares equal to EmptyString counts as empty, not just the
                // shared instance itself.
                return ((object)this == (object)EmptyString) || Equals(EmptyString);
            }
        }

        public override int GetHashCode() {
            // This hash uses the same two fields as Equals, so equal instances always hash alike.
            return this.Expression.GetHashCode() ^ this.IsExpression.GetHashCode();
        }

        /// <summary>
        /// An argument that is not an ExpressionInfo, including null, becomes null through as, and
        /// the typed overload returns false for it.
        /// </summary>
        public override bool Equals(object expression) {
            return Equals(expression as ExpressionInfo);
        }

        public virtual bool Equals(ExpressionInfo expression) {
            // Equality is ordinal and case-sensitive on the text, and also depends on
            // IsExpression. The result type and any errors are ignored.
            return ((object)expression != null) && (this.IsExpression == expression.IsExpression) && (string.CompareOrdinal(this.Expression, expression.Expression) == 0);
        }

        /// <summary>
        /// Two nulls are equal, and a null against an instance is unequal in either order.
        /// Otherwise the first argument's Equals decides.
        /// </summary>
        private static bool EqualsImp(ExpressionInfo expression1, ExpressionInfo expression2) {
            if ((object)expression1 != null) {
                return expression1.Equals(expression2);
            }
            if ((object)expression2 != null) {
                return false;
            }
            return true;
        }

        public static bool operator ==(ExpressionInfo expression1, ExpressionInfo expression2) {
            // The operands are passed in reversed order, so the right-hand operand's Equals
            // override decides the result.
            return EqualsImp(expression2, expression1);
        }

        /// <summary>
        /// Uses the same reversed order as ==, so != is always its negation.
        /// </summary>
        public static bool operator !=(ExpressionInfo expression1, ExpressionInfo expression2) {
            return !EqualsImp(expression2, expression1);
        }

        public int CompareTo(object obj) {
            ExpressionInfo expression1 = obj as ExpressionInfo;
            if ((object)expression1 != null) {
                if (this.IsExpression != expression1.IsExpression) {
                    // bool.CompareTo orders false before true, which puts constants ahead of
                    // expressions.
                    return this.IsExpression.CompareTo(expression1.IsExpression);
                }
                // Constants sort before expressions because false is less than true. Within each
                // group, the text is compared by the current culture, not ordinally, unlike
                // Equals. Anything that is not an ExpressionInfo sorts first.
                return this.Expression.CompareTo(expression1.Expression);
            }
            // Null also lands here, so it sorts before this instance.
            return 1;
        }
        #endregion Comparison

        #region Serialization/Deserialization

        /// <summary>
        /// Should be overridden in child classes if needed
        /// </summary>
        public virtual string GenerateExpressionString() {
            // Unlike ToString, the base version adds no '=' prefix and returns the stored text
            // unchanged.
            return Expression;
        }
        #endregion Serialization/Deserialization

        #region ExpressionInfoTypeConverter
        /// <summary>
        /// The TypeConverter attribute on ExpressionInfo links this converter to it. Code that
        /// converts through TypeDescriptor therefore turns text into expressions and back through
        /// these methods.
        /// </summary>
        internal class ExpressionInfoConverter : TypeConverter {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
                // Only string sources are accepted; other source types are not passed to the base
                // converter.
                return sourceType == typeof(string);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
                // A null value converts the same way as empty text and yields the shared
                // EmptyString.
                return value == null || value is string
                           ? ExpressionInfo.FromString((string)value ?? "")
                           : base.ConvertFrom(context, culture, value);
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
                // string is accepted in addition to whatever the base converter supports.
                return (destinationType == typeof(string)) || base.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
                if (destinationType == typeof(string)) {
                    // A value that is not an ExpressionInfo throws InvalidCastException at this
                    // cast.
                    var expressionInfo = (ExpressionInfo)value;
                    // The empty constant becomes "" and not "=" or null, so clearing a property in
                    // the editor round-trips to empty.
                    return expressionInfo == null || expressionInfo.IsEmptyString ? string.Empty : expressionInfo.ToString();
                }
                // Every destination other than string is left to the base TypeConverter.
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

        #endregion Converter
    }
}
