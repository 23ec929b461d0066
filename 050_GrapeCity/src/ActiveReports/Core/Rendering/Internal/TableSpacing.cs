/*
 * Holds a table's border model and cell spacing, read once from a CSS declaration and adjustable
 * through setters afterwards.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
  internal struct TableSpacing {
    private bool separateBorders;
    private float horizontalSpacing;
    private float verticalSpacing;

    internal TableSpacing(ICssStyleDeclaration declaration) {
      string collapse = declaration.GetPropertyValue("border-collapse");
      // Only the value "collapse", in any letter case, turns separate borders off; a missing or
      // other value keeps them separate.
      this.separateBorders = !"collapse".Equals(collapse, StringComparison.InvariantCultureIgnoreCase);
      this.horizontalSpacing = 0;
      ICssValueBase horizontal = declaration.GetPropertyCssValue("border-spacing-horizontal");
      // Spacing is taken only from a CssLength value, and any other kind leaves 0. Negative
      // lengths are clamped to 0, so -3 becomes 0. The vertical value below follows the same
      // rules.
      if (horizontal != null && horizontal is CssLength) {
        this.horizontalSpacing = ((CssPrimitiveValue)horizontal).GetFloatValue();
        if (this.horizontalSpacing < 0) {
          this.horizontalSpacing = 0;
        }
      }

      this.verticalSpacing = 0;
      ICssValueBase vertical = declaration.GetPropertyCssValue("border-spacing-vertical");
      if (vertical != null && vertical is CssLength) {
        this.verticalSpacing = ((CssPrimitiveValue)vertical).GetFloatValue();
        if (this.verticalSpacing < 0) {
          this.verticalSpacing = 0;
        }
      }
    }

    /// <summary>
    /// The setters store values as given, without the clamp the constructor applies.
    /// </summary>
    internal float HorizontalSpacing {
      get {
        return this.horizontalSpacing;
      }
      set {
        this.horizontalSpacing = value;
      }
    }

    internal float VerticalSpacing {
      get {
        return this.verticalSpacing;
      }
      set {
        this.verticalSpacing = value;
      }
    }

    internal bool SeparateBorders {
      get {
        return this.separateBorders;
      }
      set {
        this.separateBorders = value;
      }
    }

    public override string ToString() {
      if (!this.separateBorders) {
        return "Collapse";
      } else {
        return "Separate,Vertical:" + this.verticalSpacing.ToString() + ", Horizontal:" + this.horizontalSpacing.ToString();
      }
    }
  }
}
