using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rdl;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
  /// <summary>
  ///   A CheckBox is an item on a report that displays Check and Text values.
  /// </summary>
  [LocalizedDisplayNameAttribute("CheckBoxDisplayName"), ToolboxItem(false)]
  public sealed class CheckBox : TextItem
  {
    /// <summary>
    ///  Constructs an instance of the <see cref="CheckBox"/> class.
    /// </summary>
    public CheckBox()
    {
      // Checked defaults to the literal "False" string, so a new check box starts unchecked.
      this.Checked = ExpressionInfo.FromString(bool.FalseString);
      this.CheckAlignment = CheckAlignment.MiddleLeft;
    }

    /// <summary>
    ///   The alignment of the check mark.
    /// </summary>
    public CheckAlignment CheckAlignment { get; set; }

    /// <summary>
    ///   Whether the checkbox is selected.
    /// </summary>
    public ExpressionInfo Checked { get; set; }

    /// <summary>
    ///   The text displayed.
    /// </summary>
    public new ExpressionInfo Text
    {
      get => base.Value;
      set => base.Value = value;
    }

    /// <summary>
    /// Value is hidden as a private member so callers use Text; both read and write the same base
    /// storage.
    /// </summary>
    private new ExpressionInfo Value { get => base.Value; set => base.Value = value; }

    /// <summary>
    /// Gets Expressions from CheckBox
    /// </summary>
    /// <returns>Array of Expressions</returns>
    public override ExpressionInfo[] GetExpressions()
    {
      var exps = base.GetExpressions();
      // Two slots are appended after the base expressions, with Checked next to last and Text
      // last; for example, 3 base expressions give an array of 5.
      var length = exps.Length + 2;
      var newExps = new ExpressionInfo[length];
      exps.CopyTo(newExps, 0);
      // Null is replaced with an empty expression so the returned array never holds null entries.
      newExps[length - 2] = Checked ?? ExpressionInfo.EmptyString;
      newExps[length - 1] = Text ?? ExpressionInfo.EmptyString;
      return newExps;
    }

    /// <summary>
    /// Performs the validation of CheckBox.
    /// </summary>
    /// <param name="context">CheckBox specific validation context.</param>
    /// <returns>Array of ValidationEntries.</returns>
    public override ValidationEntry[] Validate(ValidationContext context)
    {
      if (context == null)
      {
        throw new System.ArgumentNullException(nameof(context));
      }

      var entries = new List<ValidationEntry>();

      // The check box's own expressions are reported before any entries from the base text item.
      ExpressionValidator.ValidateExpression(this.Checked, entries, context, "InvalidCheckBoxExpression", new object[] { nameof(CheckBox), "Checked", this.Checked }, this);
      ExpressionValidator.ValidateExpression(this.Text, entries, context, "InvalidCheckBoxExpression", new object[] { nameof(CheckBox), nameof(Text), this.Text }, this);

      entries.AddRange(base.Validate(context));

      return entries.ToArray();
    }
  }
}
