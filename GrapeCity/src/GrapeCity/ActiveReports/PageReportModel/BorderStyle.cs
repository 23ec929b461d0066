/*
 * Models the border, background and style-sheet settings of an RDL page report, plus the subreport
 * item. Each border class holds five expressions, a default and one per side, that start as
 * "Inherit". BorderStyle and BorderWidth check every non-inherited value in their setters before
 * storing it, and every class gathers warnings in Validate through
 * ReportComponentValidation.AddExpressionWarning. StyleSheet is a list of Style that is read from
 * and written to a stream through the RDL serialization surrogate. Load checks names, links
 * parents and then rejects cycles, in that order, because the cycle check walks the ParentStyle
 * links that SetParents fills in. Subreport merges its own expressions and validation entries with
 * those of its base ReportItem.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
    using GrapeCity.ActiveReports.Rdl;
    using GrapeCity.ActiveReports.Rdl.Validation;
    using GrapeCity.Enterprise.Data.Expressions;
    using GrapeCity.ActiveReports.Core.Rdl.Serialization;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Xml;
    /// <summary>
    /// Drawing style for each border side, stored as expressions whose base type is the
    /// BorderDrawingStyle enum.
    /// </summary>
    [Serializable]
    public sealed class BorderStyle : IValidateable, ICloneable
    {
        /// <summary>
        /// One extra name accepted alongside the BorderDrawingStyle members; it is passed to
        /// ReportValidator.ValidateEnum with every non-inherited value.
        /// </summary>
        private static readonly string[] AdditionalStyles = new string[] { "Transparent" };
        /// <summary>
        /// "Inherit" is the starting value of all five sides; ValidateValue skips its check for
        /// values that IsInheritedValue reports as inherited.
        /// </summary>
        private ExpressionInfo _default = "Inherit";
        private ExpressionInfo _left = "Inherit";
        private ExpressionInfo _right = "Inherit";
        private ExpressionInfo _top = "Inherit";
        private ExpressionInfo _bottom = "Inherit";

        /// <summary>
        /// Explicit interface implementation, so callers must cast to ICloneable; it assigns the
        /// fields directly, so the copy goes through none of the property setters or their checks.
        /// </summary>
        object ICloneable.Clone()
        {
            return new BorderStyle
            {
                _default = _default,
                _left = _left,
                _right = _right,
                _top = _top,
                _bottom = _bottom
            };
        }

        [ExpressionBaseType(typeof(BorderDrawingStyle))]
        public ExpressionInfo Default
        {
            get { return _default; }
            set
            {
                // The check runs before the assignment, so the field is only updated after
                // ValidateValue returns.
                ValidateValue(value);
                _default = value;
            }
        }

        [ExpressionBaseType(typeof(BorderDrawingStyle))]
        public ExpressionInfo Left
        {
            get { return _left; }
            set
            {
                ValidateValue(value);
                _left = value;
            }
        }

        [ExpressionBaseType(typeof(BorderDrawingStyle))]
        public ExpressionInfo Right
        {
            get { return _right; }
            set
            {
                ValidateValue(value);
                _right = value;
            }
        }

        [ExpressionBaseType(typeof(BorderDrawingStyle))]
        public ExpressionInfo Top
        {
            get { return _top; }
            set
            {
                ValidateValue(value);
                _top = value;
            }
        }

        [ExpressionBaseType(typeof(BorderDrawingStyle))]
        public ExpressionInfo Bottom
        {
            get { return _bottom; }
            set
            {
                ValidateValue(value);
                _bottom = value;
            }
        }

        /// <summary>
        /// A value that IsInheritedValue reports as inherited is stored without a check; any other
        /// value goes to ValidateEnum with the enum type and the extra "Transparent" name.
        /// </summary>
        private static void ValidateValue(ExpressionInfo value)
        {
            if (!value.IsInheritedValue()) ReportValidator.ValidateEnum(value, typeof(BorderDrawingStyle), AdditionalStyles);
        }

        /// <summary>
        /// Throws on a null context; otherwise each side is passed to AddExpressionWarning with the
        /// message key and arguments naming the class, the property and the value, and the entries
        /// come back in the order Default, Bottom, Top, Left, Right.
        /// </summary>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null) throw new ArgumentNullException("context");
            List<ValidationEntry> entries = new List<ValidationEntry>();

            ReportComponentValidation.AddExpressionWarning(Default, entries, context, "InvalidUnnamedElementExpression", new object[] { "BorderStyle", "Default", Default }, this);
            ReportComponentValidation.AddExpressionWarning(Bottom, entries, context, "InvalidUnnamedElementExpression", new object[] { "BorderStyle", "Bottom", Bottom }, this);
            ReportComponentValidation.AddExpressionWarning(Top, entries, context, "InvalidUnnamedElementExpression", new object[] { "BorderStyle", "Top", Top }, this);
            ReportComponentValidation.AddExpressionWarning(Left, entries, context, "InvalidUnnamedElementExpression", new object[] { "BorderStyle", "Left", Left }, this);
            ReportComponentValidation.AddExpressionWarning(Right, entries, context, "InvalidUnnamedElementExpression", new object[] { "BorderStyle", "Right", Right }, this);

            return entries.ToArray();
        }
    }

    /// <summary>
    /// BorderColor represents the BorderColor element of a RDL report.
    /// </summary>
    [Serializable]
    public sealed class BorderColor : IValidateable, ICloneable
    {
        /// <summary>
        /// Color expressions for each side; unlike BorderStyle and BorderWidth, these setters store
        /// values unchecked, so Validate is the only place they are examined.
        /// </summary>
        private ExpressionInfo _default = "Inherit";
        private ExpressionInfo _left = "Inherit";
        private ExpressionInfo _right = "Inherit";
        private ExpressionInfo _top = "Inherit";
        private ExpressionInfo _bottom = "Inherit";

        object ICloneable.Clone()
        {
            return new BorderColor
            {
                _default = _default,
                _left = _left,
                _right = _right,
                _top = _top,
                _bottom = _bottom
            };
        }

        [ExpressionBaseType(typeof(System.Drawing.Color))]
        public ExpressionInfo Default
        {
            get { return _default; }
            set { _default = value; }
        }

        [ExpressionBaseType(typeof(System.Drawing.Color))]
        public ExpressionInfo Left
        {
            get { return _left; }
            set { _left = value; }
        }

        [ExpressionBaseType(typeof(System.Drawing.Color))]
        public ExpressionInfo Right
        {
            get { return _right; }
            set { _right = value; }
        }

        [ExpressionBaseType(typeof(System.Drawing.Color))]
        public ExpressionInfo Top
        {
            get { return _top; }
            set { _top = value; }
        }

        [ExpressionBaseType(typeof(System.Drawing.Color))]
        public ExpressionInfo Bottom
        {
            get { return _bottom; }
            set { _bottom = value; }
        }

        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null) throw new ArgumentNullException("context");
            // Entries are gathered in a non-generic ArrayList, and
            // ToArray(typeof(ValidationEntry)) turns them into the typed array that is returned.
            System.Collections.ArrayList entries = new System.Collections.ArrayList();

            ReportComponentValidation.AddExpressionWarning(Default, entries, context, "InvalidUnnamedElementExpression", new object[] { "BorderColor", "Default", Default }, this);
            ReportComponentValidation.AddExpressionWarning(Bottom, entries, context, "InvalidUnnamedElementExpression", new object[] { "BorderColor", "Bottom", Bottom }, this);
            ReportComponentValidation.AddExpressionWarning(Top, entries, context, "InvalidUnnamedElementExpression", new object[] { "BorderColor", "Top", Top }, this);
            ReportComponentValidation.AddExpressionWarning(Left, entries, context, "InvalidUnnamedElementExpression", new object[] { "BorderColor", "Left", Left }, this);
            ReportComponentValidation.AddExpressionWarning(Right, entries, context, "InvalidUnnamedElementExpression", new object[] { "BorderColor", "Right", Right }, this);

            return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
        }
    }

    [Serializable]
    public sealed class BorderWidth : IValidateable, ICloneable
    {
        /// <summary>
        /// Bounds handed to ValidateLength for every non-inherited width: for example "1pt" falls
        /// inside 0.25pt to 20pt, while "25pt" falls outside.
        /// </summary>
        private static readonly Length Min = new Length("0.25pt");
        private static readonly Length Max = new Length("20pt");

        private ExpressionInfo _default = "Inherit";
        private ExpressionInfo _left = "Inherit";
        private ExpressionInfo _right = "Inherit";
        private ExpressionInfo _top = "Inherit";
        private ExpressionInfo _bottom = "Inherit";

        object ICloneable.Clone()
        {
            return new BorderWidth
            {
                _default = _default,
                _left = _left,
                _right = _right,
                _top = _top,
                _bottom = _bottom
            };
        }

        public ExpressionInfo Default
        {
            get { return _default; }
            set
            {
                // Inherited values skip the length check, because "Inherit" is not a length.
                if (!value.IsInheritedValue())
                    ReportValidator.ValidateLength(value, Min, Max);
                _default = value;
            }
        }

        public ExpressionInfo Left
        {
            get { return _left; }
            set
            {
                if (!value.IsInheritedValue())
                    ReportValidator.ValidateLength(value, Min, Max);
                _left = value;
            }
        }

        public ExpressionInfo Right
        {
            get { return _right; }
            set
            {
                if (!value.IsInheritedValue())
                    ReportValidator.ValidateLength(value, Min, Max);
                _right = value;
            }
        }

        public ExpressionInfo Top
        {
            get { return _top; }
            set
            {
                if (!value.IsInheritedValue())
                    ReportValidator.ValidateLength(value, Min, Max);
                _top = value;
            }
        }

        public ExpressionInfo Bottom
        {
            get { return _bottom; }
            set
            {
                if (!value.IsInheritedValue())
                    ReportValidator.ValidateLength(value, Min, Max);
                _bottom = value;
            }
        }

        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null) throw new ArgumentNullException("context");
            System.Collections.ArrayList entries = new System.Collections.ArrayList();

            ReportComponentValidation.AddExpressionWarning(Default, entries, context, "InvalidUnnamedElementExpression", new object[] { "BorderWidth", "Default", Default }, this);
            ReportComponentValidation.AddExpressionWarning(Bottom, entries, context, "InvalidUnnamedElementExpression", new object[] { "BorderWidth", "Bottom", Bottom }, this);
            ReportComponentValidation.AddExpressionWarning(Top, entries, context, "InvalidUnnamedElementExpression", new object[] { "BorderWidth", "Top", Top }, this);
            ReportComponentValidation.AddExpressionWarning(Left, entries, context, "InvalidUnnamedElementExpression", new object[] { "BorderWidth", "Left", Left }, this);
            ReportComponentValidation.AddExpressionWarning(Right, entries, context, "InvalidUnnamedElementExpression", new object[] { "BorderWidth", "Right", Right }, this);

            return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
        }
    }

    [Serializable]
    public sealed class BackgroundImage : IValidateable, ICloneable
    {
        /// <summary>
        /// Source is a plain ImageSource enum rather than an expression, and it starts at
        /// ImageSource.Inherited.
        /// </summary>
        private ImageSource _source = ImageSource.Inherited;
        private ExpressionInfo _value = "Inherit";
        private ExpressionInfo _mimeType = "Inherit";
        private ExpressionInfo _backgroundRepeat = "Inherit";

        object ICloneable.Clone()
        {
            return new BackgroundImage
            {
                _source = _source,
                _value = _value,
                _mimeType = _mimeType,
                _backgroundRepeat = _backgroundRepeat
            };
        }

        public ImageSource Source
        {
            get { return _source; }
            set
            {
                // Every value is checked, including Inherited, because here the enum itself
                // includes an inherited member.
                ReportValidator.ValidateEnum(value, typeof(ImageSource));
                _source = value;
            }
        }

        public ExpressionInfo Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public ExpressionInfo MIMEType
        {
            get { return _mimeType; }
            set { _mimeType = value; }
        }

        [ExpressionBaseType(typeof(BackgroundRepeat))]
        public ExpressionInfo BackgroundRepeat
        {
            get { return _backgroundRepeat; }
            set
            {
                // Only non-inherited values are checked against the BackgroundRepeat enum.
                if (!value.IsInheritedValue())
                    ReportValidator.ValidateEnum(value, typeof(BackgroundRepeat));
                _backgroundRepeat = value;
            }
        }

        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null) throw new ArgumentNullException("context");
            System.Collections.ArrayList entries = new System.Collections.ArrayList();

            // A null Value adds an Error entry for the missing required element; Value is still
            // passed to AddExpressionWarning below.
            if (Value == null)
            {
                ValidationReportException vre = ValidationReportException.MissingRequiredElement("BackgroundImage", "Value");
                entries.Add(new ValidationEntry(Severity.Error, vre.Message, vre, this));
            }

            ReportComponentValidation.AddExpressionWarning(Value, entries, context, "InvalidUnnamedElementExpression", new object[] { "BackgroundImage", "Value", Value }, this);
            ReportComponentValidation.AddExpressionWarning(MIMEType, entries, context, "InvalidUnnamedElementExpression", new object[] { "BackgroundImage", "MIMEType", MIMEType }, this);
            ReportComponentValidation.AddExpressionWarning(BackgroundRepeat, entries, context, "InvalidUnnamedElementExpression", new object[] { "BackgroundImage", "BackgroundRepeat", BackgroundRepeat }, this);

            return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
        }
    }

    [Serializable]
    public sealed class StyleSheet : List<Style>
    {
        public bool AutoUpgrade { get; set; }

        public Style this[string styleName]
        {
            // Returns the first style whose Name equals styleName, or null when no style matches.
            get { return this.FirstOrDefault(x => x.Name == styleName); }
        }

        /// <summary>
        /// Throws on a null stream; reads the sheet through the StyleSheet surrogate, rejects
        /// duplicate names, resolves parent links and then rejects cyclic parent chains. Any of
        /// these checks can throw.
        /// </summary>
        public static StyleSheet Load(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");

            RdlSerializationContext serializer = new RdlSerializationContext();

            // A null XmlResolver stops the reader from resolving external resources such as DTDs
            // or external entities.
            using (var rdlReader = new RdlXmlReader(new XmlTextReader(stream) { XmlResolver = null }, new RdlSerializationContext()))
            {
                StyleSheet styleSheet = (StyleSheet)serializer.Surrogates.GetSurrogate(typeof(StyleSheet)).Read(rdlReader);

                // Each style's name is compared with every other style, so two styles with the
                // same name make Load throw.
                foreach (var style in styleSheet)
                {
                    styleSheet.CheckStyleName(style.Name, style);
                }

                // Must run before the hierarchy check, which follows ParentStyle links and sees
                // none until they are set here.
                styleSheet.SetParents();

                foreach (var style in styleSheet)
                {
                    CheckStyleHierarchy(style);
                }

                return styleSheet;
            }
        }

        /// <summary>
        /// Writes indented XML in UTF-16 (Encoding.Unicode); disposing the XmlTextWriter at the end
        /// of the using block also closes the stream passed in.
        /// </summary>
        public void Save(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");

            using (XmlTextWriter xmlWriter = new XmlTextWriter(stream, System.Text.Encoding.Unicode))
            {
                xmlWriter.Formatting = Formatting.Indented;
                RdlSerializationContext serializer = new RdlSerializationContext();
                serializer.Surrogates.GetSurrogate(typeof(StyleSheet)).Write(this, xmlWriter);
            }
        }

        /// <summary>
        /// Links each style to the first style whose Name equals its ParentName. A style with an
        /// empty ParentName is left as it is, and a name that matches no style sets ParentStyle to
        /// null.
        /// </summary>
        private void SetParents()
        {
            foreach (var style in this)
            {
                var parentName = style.ParentName;

                if (parentName != string.Empty)
                {
                    style.ParentStyle = this.FirstOrDefault(x => x.Name == parentName);
                }
            }
        }

        /// <summary>
        /// The style being checked is excluded by reference so it does not clash with itself; for
        /// example, with two styles named "Title", checking either one throws.
        /// </summary>
        private void CheckStyleName(string styleName, Style ignoringStyle)
        {
            if (styleName == null) throw new ArgumentNullException("styleName");
            if (ignoringStyle == null) throw new ArgumentNullException("ignoringStyle");
            if (this.Any(style => style != ignoringStyle && style.Name == styleName)) 
                throw new Exception("Another style with same name already exists");
        }

        /// <summary>
        /// Walks up the ParentStyle chain from the style, recording each style visited, and throws
        /// if a style turns up again. Example: A has parent B and B has parent A; visited starts as
        /// [A], B is added, then A is found again and the method throws. The loop ends when the
        /// chain reaches a null parent.
        /// </summary>
        private static void CheckStyleHierarchy(Style style)
        {
            Style styleInTree = style;
            List<Style> visited = new List<Style> { style };
            do
            {
                styleInTree = styleInTree.ParentStyle;
                if (styleInTree != null && visited.Any(x => ReferenceEquals(x, styleInTree))) throw new Exception("Cyclic hierarchy of styles!");
                visited.Add(styleInTree);
            } while (styleInTree != null);
        }
    }

    /// <summary>
    /// Report item that embeds another report by name, with parameters, a no-rows message and a
    /// page name.
    /// </summary>
    [LocalizedDisplayName("SubreportDisplayName")]
    [ToolboxItem(false)]
    public sealed class Subreport : ReportItem
    {
        /// <summary>
        /// Starts as ExpressionInfo.EmptyString, and is included in GetExpressions and in
        /// Validate's warnings.
        /// </summary>
        public ExpressionInfo PageName { get; set; } = ExpressionInfo.EmptyString;

        private bool _mergeTransactions;
        private bool _substituteTheme;
        private string _reportName = "";
        /// <summary>
        /// Starts true, which matches the DefaultValue attribute on InheritStyleSheet.
        /// </summary>
        private bool _inheritStyleSheet = true;
        private ExpressionInfo _noRows = ExpressionInfo.EmptyString;
        private ParameterCollection _parameters = new ParameterCollection();

        public Subreport()
        {
        }

        public string ReportName
        {
            get { return _reportName; }
            set
            {
                // Null is stored as "", so ReportName is never null and Validate can read its
                // Length safely.
                if (value == null) value = "";
                _reportName = value;
            }
        }

        public bool MergeTransactions
        {
            get { return _mergeTransactions; }
            set { _mergeTransactions = value; }
        }

        public bool SubstituteThemeOnSubreport
        {
            get { return _substituteTheme; }
            set { _substituteTheme = value; }
        }

        [DefaultValue(true)]
        public bool InheritStyleSheet
        {
            get { return _inheritStyleSheet; }
            set { _inheritStyleSheet = value; }
        }

        public ExpressionInfo NoRows
        {
            get { return _noRows; }
            set { _noRows = value; }
        }

        /// <summary>
        /// Read-only reference; callers change the collection itself rather than replace it.
        /// </summary>
        public ParameterCollection Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// Collects the base item's expressions first, then the Omit and Value of each parameter,
        /// then NoRows and PageName. Null entries are dropped by a reference check, so a parameter
        /// with a null Omit adds only its Value.
        /// </summary>
        public override ExpressionInfo[] GetExpressions()
        {
            List<ExpressionInfo> expressions = new List<ExpressionInfo>();
            foreach (ExpressionInfo expression in base.GetExpressions())
            {
                expressions.Add(expression);
            }

            foreach (Parameter parameter in Parameters)
            {
                expressions.Add(parameter.Omit);
                expressions.Add(parameter.Value);
            }

            expressions.Add(NoRows);
            expressions.Add(PageName);

            return expressions.Where(x => !ReferenceEquals(x, null)).ToArray();
        }

        public string OverflowName { get; set; }

        /// <summary>
        /// Validates Subreport object against the schema.
        /// </summary>
        /// <returns>
        /// Descriptions of possible errors in the Subreport schema with their severity.
        /// </returns>
        public override ValidationEntry[] Validate(ValidationContext context)
        {
            // Throws on a null context; otherwise reports an empty ReportName as an error, adds
            // expression warnings for NoRows and PageName, then each parameter's entries, and
            // finally the entries from ReportItem.
            if (context == null) throw new ArgumentNullException("context");
            System.Collections.ArrayList entries = new System.Collections.ArrayList();

            // ReportName is never null, so a length below one means the name is the empty string.
            if (ReportName.Length < 1)
            {
                ValidationReportException vre = ValidationReportException.MissingRequiredElement("Subreport",
                    "ReportName");
                entries.Add(new ValidationEntry(Severity.Error, vre.Message, vre, this));
            }

            ReportComponentValidation.AddExpressionWarning(NoRows, entries, context, "InvalidSubreportNoRowsExpression", new object[] { "Subreport,", Name, NoRows }, this);
            ReportComponentValidation.AddExpressionWarning(PageName, entries, context, "InvalidSubreportPageNameExpression", new object[] { "Subreport,", Name, PageName }, this);

            foreach (Parameter subreportParameter in Parameters)
            {
                entries.AddRange(subreportParameter.Validate(context));
            }

            // Entries from the base item come after this item's own entries in the returned array.
            entries.AddRange(base.Validate(context));

            return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
        }
    }
}
