using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Represents an individual text box in a report.
    /// </summary>
    [LocalizedDisplayName("TextboxDisplayName")]
    [System.Diagnostics.DebuggerDisplay("{GetType().FullName,nq}, {Name,nq}")]
    [System.ComponentModel.ToolboxItem(false)]
    public sealed class TextBox : TextItem
    {
        #region Constructors & Destructor
        /// <summary>
        /// Creates a textbox with all default properties.
        /// </summary>
        public TextBox()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets whether the textbox should grow to accommodate the contained text.
        /// </summary>
        public bool CanGrow
        {
            get { return _canGrow; }
            set { _canGrow = value; }
        }

        /// <summary>
        /// Gets or sets whether the textbox should shrink to accommodate the value.
        /// </summary>
        public bool CanShrink
        {
            get { return _canShrink; }
            set { _canShrink = value; }
        }

        /// <summary>
        /// Gets or sets whether the textbox should be rendered in a tablix row.
        /// </summary>
        /// <remarks>
        /// HideDuplicates is an expression that achieves its result through 
        /// evaluation at the group scope; you identify the group to apply 
        /// the hide expression by name. 
        /// The benefits you get by using a hide expression over a simple 
        /// Boolean expression are sorting and resorting benefits often 
        /// used in tabular reports. 
        /// By applying a group-scoped hide expression, you can dynamically 
        /// re-sort the displayed report and not be impacted by duplicates. 
        /// The alternative is to precalculate the correct visible state and 
        /// set it as an expression in the textbox; however that is only 
        /// valid until the next sort.
        /// Use HideDuplicates to suppress repetitive data in a textbox. 
        /// HideDuplicates is an expression that is evaluated at the data-row
        /// level. For example, you can suppress rendering the name of a 
        /// state in a tablix that has detail rows by state, city, and 
        /// restaurant. HideDuplicates determines whether to suppress a 
        /// value dynamically at runtime. 
        /// If you use HideDuplicates, you typically set the InitialToggleState
        /// property to false, indicating that the item is not visible.</remarks>
        /// <example>
        /// <Textbox Name="textbox1">
        ///     <Value>=Fields!State.Value</Value>
        ///     <HideDuplicates>City</HideDuplicates>
        /// <Style>
        ///     <Color>Blue</Color>
        ///     <FontFamily>Calibri</FontFamily>
        ///     <FontStyle>Italic</FontStyle>
        /// </Style>
        /// </Textbox>
        /// </example> 
        public string HideDuplicates
        {
            get { return _hideDuplicates; }
            set
            {
                // Null is stored as an empty string, so readers never get null back.
                if (value == null)
                    value = string.Empty;
                _hideDuplicates = value;
            }
        }

        /// <summary>
        /// Gets or sets the ToggleImage defines the image used to indicate the 
        /// visibility state of toggled report items. 
        /// </summary>
        /// <remarks>
        /// Available only when InitialToggleState is <see cref="ExpressionInfo">an expression</see> which evaluates to true, otherwise images are not displayed.
        /// AS PageReport does not render any expandable content, this has no effect on the report output.
        /// </remarks>
        /// <example>
        /// <Textbox Name="textbox1">
        ///     <Value>=Fields!City.Value</Value>
        ///     <ToggleImage>
        ///         <InitialState>true</InitialState>
        ///     </ToggleImage>
        /// <Style>
        ///     <Color>Blue</Color>
        ///     <FontFamily>Calibri</FontFamily>
        ///     <FontStyle>Italic</FontStyle>
        /// </Style>
        /// </Textbox>
        /// </example>
        public ToggleImage ToggleImage
        {
            get { return _toggleImage; }
            set { _toggleImage = value; }
        }

        /// <summary>
        /// Gets or sets the user sort information (sort expression and sort target).
        /// </summary>
        /// <remarks>As ActiveReports does not render any interactivity needed to initiate the actual sorting, this has no effect on the report output.</remarks>
        public UserSort UserSort
        {
            get { return _userSort; }
            set { _userSort = value; }
        }

        #endregion

        /// <inheritdoc/>
        /// <exclude />
        public override ExpressionInfo[] GetExpressions()
        {
            var baseExpressions = base.GetExpressions();
            var valueExpressions = RomUtils.GetAllLocalizedValues(this, nameof(Value), ExpressionInfo.FromString);
            return baseExpressions
                .Concat(valueExpressions)
                .Concat(new ExpressionInfo[] { Value, Style.HeadingLevel, })
                .Where(x => x != null)
                .ToArray();
        }

        #region IValidateable Members
        /// <inheritdoc/>
        /// <exclude />
        public override ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            List<ValidationEntry> entries = new List<ValidationEntry>();
            if (Value == null)
            {
                // Value is required; this check only fires when it has been set to null
                // explicitly, since the TextItem constructor gives it an empty expression.
                var ex = ValidationReportException.MissingRequiredElement("Textbox " + Name, nameof(Value));
                entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
            }

            // Report internal warnings
            if (ReportComponentValidation.IsInFixedPage(this))
            {
                if (CanGrow)
                {
                    // CanGrow and CanShrink use the same message, so a textbox with both set gets
                    // two identical entries.
                    var msg = string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.bpou, Name);
                    entries.Add(new ValidationEntry(Severity.Information, msg, this));
                }

                if (CanShrink)
                {
                    var msg = string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.bpou, Name);
                    entries.Add(new ValidationEntry(Severity.Information, msg, this));
                }
            }

            // Checks Value even when the null check above has already failed, so both findings can
            // appear.
            ReportComponentValidation.AddExpressionWarning(Value, entries, context, "InvalidTextboxValueExpression", new object[] { "Textbox", nameof(Value), Value }, this);

            // Runs after the expression check, so a broken Value still gets checked for cycles.
            CheckForCircularReferences(entries, context);

            // ToggleImage and UserSort are always validated, even when left at their defaults,
            // because their fields are created when the textbox is.
            entries.AddRange(ToggleImage.Validate(context));
            entries.AddRange(UserSort.Validate(context));
            entries.AddRange(base.Validate(context));
            return entries.ToArray();
        }

        /// <summary>
        /// This method detects the circular reference to the TextBox Value property from other RdlOnly-specific properties.
        /// TB1=f(TB2); TB2=f(TB1)
        /// </summary>
        private void CheckForCircularReferences(ICollection<ValidationEntry> entries, ValidationContext context)
        {
            // Only textboxes that this Value names are followed; a Value with no item references
            // ends the check early.
            var referencedTextboxes = Value.GetReferencedReportItems();
            if (referencedTextboxes.Length == 0)
                return;

            // Without a parent section, for example a textbox found nowhere, there is nothing to
            // search, so the check is skipped.
            var reportComponents = FindSectionReportComponents(context);
            if (reportComponents == null)
                return;

            foreach (string referencedTextbox in referencedTextboxes)
            {
                // Names are compared case-insensitively, so a textbox that refers to itself under
                // different casing is still a self-reference.
                if (string.Compare(referencedTextbox, Name, true) == 0)
                {
                    var ex = ValidationReportException.TextboxCircularReferenceToItself(Name);
                    entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
                    continue;
                }

                // Seeds the visited set with this textbox and the first target, so the recursion
                // does not walk back through either of them.
                Hashtable checkedReportItems = new Hashtable(StringComparer.InvariantCultureIgnoreCase)
                {
                    [Name] = null,
                    [referencedTextbox] = null
                };
                List<string> chainOfReportItems = new List<string>();
                // The chain is filled from the innermost item outwards, ending with the item that
                // points back at this textbox.
                if (ReferencesThisTextbox(reportComponents, referencedTextbox, chainOfReportItems, checkedReportItems))
                {
                    // Adds this textbox last, so reading the list backwards starts with the
                    // textbox being validated.
                    chainOfReportItems.Add(Name);
                    var sb = new StringBuilder();
                    // Worked example: with the list [TB3, TB2, TB1], the loop writes 'TB1', 'TB2',
                    // and 'TB3'; with two items, 'TB1' and 'TB2'.
                    for (int i = chainOfReportItems.Count - 1; i >= 0; i--)
                    {
                        if (i == 0)
                        {
                            sb.Append("and ");
                        }
                        sb.AppendFormat("'{0}'", chainOfReportItems[i]);
                        if (i != 0)
                            sb.Append(chainOfReportItems.Count > 2 ? ", " : " ");
                    }
                    var ex = ValidationReportException.TextboxCircularReferenceFromAnother(sb.ToString());
                    entries.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
                }
            }
        }

        /// <summary>
        /// Determines whether the target textbox references this textbox by expressions in other (RdlOnly-specific) textbox properties.
        /// </summary>
        /// <returns>True if some report component referenced by the target textbox is the source textbox</returns>
        private bool ReferencesThisTextbox(IEnumerable reportComponents, string soughtTextboxName, ICollection<string> chainOfReportItems, Hashtable checkedReportItems)
        {
            // Items that are not textboxes, or names that are not found, end this branch with no
            // cycle.
            TextBox textbox = RomUtils.FindReportItemRecursively(reportComponents, soughtTextboxName) as TextBox;
            if (textbox != null)
            {
                var referencedItems = textbox.Value.GetReferencedReportItems();
                foreach (string referencedItem in referencedItems)
                {
                    // A direct reference back to the textbox being validated closes the cycle at
                    // this level.
                    if (string.Compare(referencedItem, Name, true) == 0)
                    {
                        chainOfReportItems.Add(textbox.Name);
                        return true;
                    }
                    else if (!checkedReportItems.ContainsKey(referencedItem))
                    {
                        checkedReportItems.Add(referencedItem, null);
                        if (ReferencesThisTextbox(reportComponents, referencedItem, chainOfReportItems, checkedReportItems))
                        {
                            // Added while unwinding, so the chain ends up ordered from the deepest
                            // item back to the start.
                            chainOfReportItems.Add(textbox.Name);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private IEnumerable FindSectionReportComponents(ValidationContext context)
        {
            // The search looks only inside the textbox's own section: page header, page footer, or
            // body.
            var parent = Parent;
            if (parent == null)
            {
                //textbox is validated while not being parented to mySection, get mySection from the stack
                var myself = context.ComponentStack.Pop();
                parent = context.ComponentStack.Current as IReportComponentContainer;
                context.ComponentStack.Push(myself);
                if (parent == null)
                    return null;
            }

            var section = RomUtils.GetParentSection(parent);
            var report = RomUtils.GetReportFrodalteVik(section);
            if (section == report.PageHeader)
                return report.PageHeader.Components;
            if (section == report.PageFooter)
                return report.PageFooter.Components;

            // Any section that is neither the page header nor the page footer is searched through
            // the body.
            return report.Body.Components;
        }
        #endregion

        private bool _canGrow;
        private bool _canShrink;
        private string _hideDuplicates = string.Empty;
        /// <summary>
        /// Both are created eagerly and the setters do not guard against null, and Validate relies
        /// on them being non-null.
        /// </summary>
        private ToggleImage _toggleImage = new ToggleImage();
        private UserSort _userSort = new UserSort();

        /// <summary>
        /// Properties default values
        /// </summary>
        /// <exclude />
        public static class Defaults
        {
            /// <summary>
            /// Default <see cref="Style.HeadingLevel"/> value
            /// </summary>
            public const string HeadingLevel = "0";
        }
    }
}
