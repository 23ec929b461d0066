/*
 * Models a report item's action and validates it. Action holds a hyperlink expression, a bookmark
 * link expression, a Drillthrough that always exists, and optional slice and apply-parameters
 * actions. Action.Validate collects expression warnings for the two links and flags a bookmark
 * combined with a drillthrough report name. It then appends the entries from Drillthrough.Validate
 * and from each optional action that is set. Every Validate throws on a null context and returns a
 * new array, which is empty when nothing is wrong.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    [Serializable]
    public sealed class Action : IValidateable
    {
        /// <summary>
        /// Starts as the empty-string expression, but the setter stores null unchanged, so readers
        /// of Hyperlink must handle both.
        /// </summary>
        private ExpressionInfo _hyperlink = ExpressionInfo.EmptyString;
        /// <summary>
        /// Readonly and created up front, so Drillthrough is never null, Validate can call into it
        /// without a check, and callers edit it in place.
        /// </summary>
        private readonly Drillthrough _drillThrough = new Drillthrough();
        private ExpressionInfo _bookmarkLink = ExpressionInfo.EmptyString;

        public Action()
        {
        }

        public ExpressionInfo Hyperlink
        {
            get { return _hyperlink; }
            set { _hyperlink = value; }
        }

        public Drillthrough Drillthrough
        {
            get { return _drillThrough; }
        }

        public ExpressionInfo BookmarkLink
        {
            get { return _bookmarkLink; }
            set { _bookmarkLink = value; }
        }

        /// <summary>
        /// Null means no slice action; Validate skips it then.
        /// </summary>
        public SliceAction Slice { get; set; }

        /// <summary>
        /// Null means no apply-parameters action; Validate skips it then.
        /// </summary>
        public ApplyParametersAction ApplyParameters { get; set; }

        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            var retval = new List<ValidationEntry>();
            // Both link expressions are checked first, so their warnings come before every other
            // entry in the result.
            ReportComponentValidation.AddExpressionWarning(BookmarkLink, retval, context, "InvalidUnnamedElementExpression", new object[] { "Action", "BookmarkLink", BookmarkLink }, this);
            ReportComponentValidation.AddExpressionWarning(Hyperlink, retval, context, "InvalidUnnamedElementExpression", new object[] { "Action", "Hyperlink", Hyperlink }, this);
            // A bookmark and a drillthrough exclude each other: a non-empty BookmarkLink with a
            // non-empty ReportName adds one error, while a null or empty BookmarkLink, or an empty
            // ReportName, adds none. ReportName needs no null check because its setter turns null
            // into the empty string.
            if (BookmarkLink != null && !BookmarkLink.IsEmptyString && !Drillthrough.ReportName.IsEmptyString)
            {
                var exceptionMessage = ActiveReports.Rdl.AssemblyResources.Resources.ActionElementContainsBothBookmarkAndDrillThroughException;
                retval.Add(new ValidationEntry(Severity.Error, exceptionMessage, new InvalidOperationException(exceptionMessage), this));
            }
            // Runs whether or not the conflict error above was added, so drillthrough errors are
            // reported alongside it.
            retval.AddRange(Drillthrough.Validate(context));
            if (Slice != null)
            {
                retval.AddRange(Slice.Validate(context));
            }
            if (ApplyParameters != null)
            {
                retval.AddRange(ApplyParameters.Validate(context));
            }

            return retval.ToArray();
        }
    }

    public sealed class ApplyParametersAction : IValidateable
    {
        public ApplyParametersCollection Parameters { get; } = new ApplyParametersCollection();

        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            var retval = new List<ValidationEntry>();
            // An empty collection gives exactly one error here, and the loop below then adds
            // nothing.
            if (Parameters.Count == 0)
            {
                var ex = ValidationReportException.MissingRequiredElement("ApplyParameters", "Parameters");
                retval.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
            }
            // Each parameter with a null or empty name adds its own error, so two unnamed
            // parameters give two entries; Type and Value are not checked.
            foreach (var prm in Parameters)
            {
                if (string.IsNullOrEmpty(prm.Name))
                {
                    var ex = ValidationReportException.MissingRequiredElement("Parameter", "Name");
                    retval.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
                }
            }

            return retval.ToArray();
        }
    }

    public sealed class ApplyParametersCollection : System.Collections.ObjectModel.Collection<ApplyParameter>
    {

    }

    public sealed class ApplyParameter
    {
        public string Name { get; set; }

        public ApplyParameterType Type { get; set; }

        public ExpressionInfo Value { get; set; }
    }

    [Serializable]
    public sealed class Drillthrough : IValidateable
    {
        private ExpressionInfo _reportName = ExpressionInfo.EmptyString;
        private readonly ParameterCollection _parameters = new ParameterCollection();

        public Drillthrough()
        {
        }

        public ExpressionInfo ReportName
        {
            get { return _reportName; }
            // Null is stored as the empty string, so ReportName is never null and IsEmptyString
            // can be read directly.
            set { _reportName = value ?? ExpressionInfo.EmptyString; }
        }

        public ParameterCollection Parameters
        {
            get { return _parameters; }
        }

        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            var retval = new List<ValidationEntry>();
            // ReportName is required only when parameters are given; a drillthrough with neither
            // parameters nor a name produces no entries.
            if (Parameters.Count > 0)
            {
                if (ReportName.IsEmptyString)
                {
                    var ex = ValidationReportException.MissingRequiredElement("Drillthrough", "ReportName");
                    retval.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
                }
            }

            return retval.ToArray();
        }
    }

    public sealed class SliceAction : IValidateable
    {
        public SlicersCollection Slicers { get; } = new SlicersCollection();

        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            var retval = new List<ValidationEntry>();
            // An empty collection gives one error, and the loop below then adds nothing.
            if (Slicers.Count == 0)
            {
                var ex = ValidationReportException.MissingRequiredElement("Slicer", "Slicers");
                retval.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
            }
            // One error for each slicer whose Name is null or empty; Type and Value are not
            // checked.
            foreach (var slicer in Slicers)
            {
                if ( string.IsNullOrEmpty(slicer.Name) )
                {
                    var ex = ValidationReportException.MissingRequiredElement("Slicer", "Name");
                    retval.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
                }
            }

            return retval.ToArray();
        }
    }

    public sealed class SlicersCollection : System.Collections.ObjectModel.Collection<Slicer>
    {

    }

    public sealed class Slicer
    {
        public string Name { get; set; }

        public SliceType Type { get; set; }

        public ExpressionInfo Value { get; set; }
    }
}
