using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rdl;
using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
  ///<summary>
  /// ReferenceLine element specifies the bounds of a reference line.
  ///</summary>
  [Serializable]
  public sealed class ReferenceLine: IValidateable
  {
    private Style _style;
    /// <summary>
    /// Value and LegendLabel start as empty values rather than null, but their setters accept null.
    /// </summary>
    private ExpressionInfo _value = ExpressionInfo.EmptyString;
    private string _legendLabel = "";

    /// <summary>
    /// Constructs an instance of <see cref="ReferenceLine" />
    /// </summary>
    public ReferenceLine()
    {
      _style = new Style();
      // A dotted dark gray 0.25pt border is the default look that sets a reference line apart from
      // solid gridlines.
      _style.BorderColor.Default = ExpressionInfo.FromString("DarkGray");
      _style.BorderStyle.Default = ExpressionInfo.FromString("Dotted");
      _style.BorderWidth.Default = ExpressionInfo.FromString("0.25pt");
    }
    
    /// <summary>
		///     A single static value on the axis.
		/// </summary>
		public ExpressionInfo Value
		{
			get { return _value; }
			set { _value = value; }
		}

    /// <summary>
    ///     Style of the reference line.
    /// </summary>
    public Style Style
    {
      get { return _style;}
      set { _style = value; }
    }

    /// <summary>
    ///     Label of the reference line in the legend.
    /// </summary>
    public string LegendLabel
    {
      get { return _legendLabel; }
      set { _legendLabel = value; }
    }

    /// <summary>
    /// Performs the validation of the part object
    /// </summary>
    /// <param name="context">The report context <see cref="ValidationContext"/>, can not be null</param>
    /// <returns>An array of <see cref="ValidationEntry" /></returns>
    public ValidationEntry[] Validate(ValidationContext context)
    {
      if (context == null)
      {
        throw new ArgumentNullException(nameof(context));
      }
      var list = new List<ValidationEntry>();

      // Value is not checked as an expression here; only the style is validated.
      if (Style != null)
      {
        list.AddRange(Style.Validate(context));
      }
      return list.ToArray();
    }
  }
}
