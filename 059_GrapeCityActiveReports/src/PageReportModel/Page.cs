/*
 * A component container that describes one page: visibility, size, style, orientation, margins and
 * custom properties. Width and Height start as Length.Empty. Each margin setter passes its value
 * through ValidationUtils.ValidateLength before storing it. Site falls back to the parent's site
 * when this page has none. Custom properties are created on first read.
 */
using System.ComponentModel;

using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.ActiveReports.Rdl.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
  [ToolboxItem(false)]
  public sealed class Page : ReportComponentContainer, IRdlContainer
  {
      public Visibility Visibility { get; set; } = new Visibility();

      public Length Width { get; set; } = Length.Empty;

      public Length Height { get; set; } = Length.Empty;

      public Page()
      {
          Style = new Style();
      }

      public Style Style { get; set; }

      new public ISite Site
      {
          // Returns this page's own site first, then the parent's. It returns null when neither
          // exists or when there is no parent.
          get { return base.Site ?? Parent?.Site; }
          // Assignments are ignored, so the site can only come from the base class or the parent.
          set
          {
          }
      }

      public bool ThrowIfPlaceHoldersEmpty { get; set; }

      public PaperOrientation PaperOrientation { get; set; }

      #region Margins
      Length _leftMargin;
      public Length LeftMargin
      {
          get { return _leftMargin; }
          set { _leftMargin = ValidationUtils.ValidateLength(value); }
      }

      Length _rightMargin;
      public Length RightMargin
      {
          get { return _rightMargin; }
          set { _rightMargin = ValidationUtils.ValidateLength(value); }
      }

      Length _topMargin;
      public Length TopMargin
      {
          get { return _topMargin; }
          set { _topMargin = ValidationUtils.ValidateLength(value); }
      }

      Length _bottomMargin;
      public Length BottomMargin
      {
          get { return _bottomMargin; }
          set { _bottomMargin = ValidationUtils.ValidateLength(value); }
      }
      #endregion

      #region CustomProperties
      CustomPropertyDefinitionCollection _customProperties;

      public CustomPropertyDefinitionCollection CustomProperties
      {
          // Created on first read, so the getter never returns null and there is no setter.
          get { return _customProperties ??= new CustomPropertyDefinitionCollection(); }
      }
      #endregion
    }
}
