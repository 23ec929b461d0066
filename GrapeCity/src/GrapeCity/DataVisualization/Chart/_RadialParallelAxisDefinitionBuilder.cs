/*
 * Declares a property attribute that records a validator type and its arguments, plus the pieces
 * of a radial parallel axis. A plugin builder creates an axis definition only for parallel plots
 * on an "Xy" coordinate system, and callers reach it through string lookups in queryInterface. A
 * label view stores a title, a tick and a rectangle taken from its owning axis view. A radial
 * subclass draws that title as rotated text. It needs _setLocation called before drawing, and it
 * pivots the text around the point given to _setCenter by the angle given to _setDegree.
 */
namespace GrapeCity.DataVisualization.Chart {

  /// <summary>
  /// At most one instance is allowed per property, and it is not inherited by overriding
  /// properties.
  /// </summary>
  [global::System.AttributeUsageAttribute(global::System.AttributeTargets.Property, AllowMultiple=false, Inherited=false)]
  public class ValidatorAttribute : global::System.Attribute {
    private global::System.Type validatorType;
    private object[] validatorArguments;
    public ValidatorAttribute(global::System.Type validatorType, params object[] validatorArguments) {
      this.ValidatorType = validatorType;
      // A null params array becomes an empty array, so ValidatorArguments is never null; for
      // example, new ValidatorAttribute(t, null) yields zero arguments rather than a null array.
      this.ValidatorArguments = ((validatorArguments == null) ? (new object[0]) : validatorArguments);
    }
    public global::System.Type ValidatorType {
      get {
        return this.validatorType;
      }
      private set {
        this.validatorType = value;
      }
    }
    public object[] ValidatorArguments {
      get {
        return this.validatorArguments;
      }
      private set {
        this.validatorArguments = value;
      }
    }
  }
  public class _RadialParallelAxisDefinitionBuilder : global::GrapeCity.DataVisualization.Chart.IAxisDefinitionBuilder, global::GrapeCity.DataVisualization.Chart.IQueryInterface, global::GrapeCity.DataVisualization.Chart.IPlugin {
    /// <summary>
    /// A shared default instance, assigned once by the static constructor below.
    /// </summary>
    public static readonly global::GrapeCity.DataVisualization.Chart._RadialParallelAxisDefinitionBuilder _defaultParallelRadialAxisDefinitionBuilder;
    private string pluginName;
    private string pluginType;
    private double priorityValue;
    public _RadialParallelAxisDefinitionBuilder() {
      this.PluginName = "ParallelRadialAxis";
      this.PluginType = "Axis";
      // Every instance gets priority 1, and the private setter keeps it fixed after construction.
      this.priority = 1;
    }
    public global::GrapeCity.DataVisualization.Chart.IAxisDefinition _buildAxisDefinition(global::GrapeCity.DataVisualization.Chart.ICoordinateSystemDefinition coordinateSystemDefinition, global::GrapeCity.DataVisualization.Chart.IPlotDefinition plotDefinition, global::GrapeCity.DataVisualization.Options.IAxisOption axisOption) {
      // Both tests must pass: a parallel plot on any other coordinate system type, or an Xy plot
      // that is not a parallel plot, yields null. The definition it creates is always vertical,
      // with null as its last argument.
      if (((plotDefinition._getCoordinateSystemType() == "Xy") && (plotDefinition is global::GrapeCity.DataVisualization.Chart.IParallelPlotDefinition))) {
        return new global::GrapeCity.DataVisualization.Chart._RadialParallelAxisDefinition(coordinateSystemDefinition, axisOption, global::GrapeCity.DataVisualization.Chart.Orientation.Vertical, null);
      }
      return null;
    }
    public string PluginName {
      get {
        return this.pluginName;
      }
      private set {
        this.pluginName = value;
      }
    }
    public string PluginType {
      get {
        return this.pluginType;
      }
      private set {
        this.pluginType = value;
      }
    }
    public double priority {
      get {
        return this.priorityValue;
      }
      private set {
        this.priorityValue = value;
      }
    }
    /// <summary>
    /// Names are matched by exact, case-sensitive string equality. Only the two listed names return
    /// this instance; any other name, including "IQueryInterface", returns null.
    /// </summary>
    public global::GrapeCity.DataVisualization.Chart.IQueryInterface queryInterface(string name) {
      if ((name == "IAxisDefinitionBuilder")) {
        return this;
      }
      if ((name == "IPlugin")) {
        return this;
      }
      return null;
    }
    static _RadialParallelAxisDefinitionBuilder() {
      _defaultParallelRadialAxisDefinitionBuilder = new global::GrapeCity.DataVisualization.Chart._RadialParallelAxisDefinitionBuilder();
    }
  }
  public class _RadialParallelAxisViewBuilder : global::GrapeCity.DataVisualization.Chart.IAxisViewBuilder, global::GrapeCity.DataVisualization.Chart.IQueryInterface {
    public global::GrapeCity.DataVisualization.Chart.IAxisView buildAxisView(global::GrapeCity.DataVisualization.Chart.ICoordinateSystemView coordinateSystemView, global::GrapeCity.DataVisualization.Chart.IAxisDefinition axisDefinition) {
      return null;
    }
    public global::GrapeCity.DataVisualization.Chart.IQueryInterface queryInterface(string name) {
      // This is the only name this builder answers to.
      if ((name == "IAxisViewBuilder")) {
        return this;
      }
      return null;
    }
  }
  public class _RadialParallelAxisLabelView : global::GrapeCity.DataVisualization.Chart._ParallelAxisLabelView, global::GrapeCity.DataVisualization.Chart.IRadialParallelAxisLabelView, global::GrapeCity.DataVisualization.Chart.IParallelAxisLabelView, global::GrapeCity.DataVisualization.Chart.IView, global::GrapeCity.DataVisualization.Chart.IQueryInterface {
    private global::GrapeCity.DataVisualization.Chart.IPoint location;
    private global::GrapeCity.DataVisualization.Chart.IPoint center;
    /// <summary>
    /// The angle is held in degrees and converted to radians at draw time; the default of 0 draws
    /// the text unrotated.
    /// </summary>
    private double degree;
    public _RadialParallelAxisLabelView(global::GrapeCity.DataVisualization.Chart._AxisView axisView, string title, double tick) : 
            base(axisView, title, tick) {
      this.degree = 0;
    }
    public global::GrapeCity.DataVisualization.Chart.IPoint _getLocation() {
      return this.location;
    }
    public void _setLocation(global::GrapeCity.DataVisualization.Chart.IPoint value) {
      this.location = value;
    }
    public global::GrapeCity.DataVisualization.Chart.IPoint _getCenter() {
      return this.center;
    }
    public void _setCenter(global::GrapeCity.DataVisualization.Chart.IPoint value) {
      this.center = value;
    }
    public double _getDegree() {
      return this.degree;
    }
    public void _setDegree(double value) {
      this.degree = value;
    }
    protected override void _drawView(global::GrapeCity.DataVisualization.Chart.IRender render, global::GrapeCity.DataVisualization.Chart.IRenderContext context) {
      global::GrapeCity.DataVisualization.Options.IAxisOption axisOption = this._axisView()._option();
      // Despite the local name, this holds the label location, which is where the text is
      // anchored; the rotation pivots around _getCenter() instead.
      global::GrapeCity.DataVisualization.Chart.IPoint center = this._getLocation();
      System.Nullable<global::GrapeCity.DataVisualization.Options.AxisPosition> labelPosition = axisOption.labels;
      global::GrapeCity.DataVisualization.Options.AxisPosition axisPosition = global::GrapeCity.DataVisualization.Options.AxisPosition.None;
      // The lifted comparison is false when labels is null, so a null labels option still draws;
      // only an explicit None skips drawing.
      if ((labelPosition == axisPosition)) {
        return;
      }
      // With no location set, nothing is drawn; this return, like the one above, happens before
      // beginTransform, so no transform is left unrestored.
      if ((center == null)) {
        return;
      }
      // The begin and restore calls bracket the text style and the rotated draw.
      render.beginTransform();
      global::GrapeCity.DataVisualization.Chart._OptionUtility._applyTextStyleOption(render, axisOption.labelStyle);
      // For example, a degree of 90 becomes π/2 radians, which turns the title a quarter turn
      // about the center point.
      global::GrapeCity.DataVisualization.Chart.IMatrix matrix = global::GrapeCity.DataVisualization.Chart._MatrixUtility._buildRotateMatrix(global::GrapeCity.DataVisualization.Chart._Util.degree2Rad(this._getDegree()), this._getCenter());
      render.drawSingleLineString(this._title(), center.x, center.y, null, matrix);
      render.restoreTransform();
    }
  }
  public class _ParallelAxisLabelView : global::GrapeCity.DataVisualization.Chart._BaseView<global::GrapeCity.DataVisualization.Chart._AxisView>, global::GrapeCity.DataVisualization.Chart.IParallelAxisLabelView, global::GrapeCity.DataVisualization.Chart.IView, global::GrapeCity.DataVisualization.Chart.IQueryInterface {
    private global::GrapeCity.DataVisualization.Chart.IRectangle rectangle;
    private readonly string title;
    private readonly double tick;
    public _ParallelAxisLabelView(global::GrapeCity.DataVisualization.Chart._AxisView axisView, string title, double tick) : 
            base(axisView) {
      // The rectangle stays Rect.ReadOnlyRect until a subclass replaces it through
      // _updateRectangle.
      this.rectangle = global::GrapeCity.DataVisualization.Chart.Rect.ReadOnlyRect;
      this.title = title;
      this.tick = tick;
    }
    public global::GrapeCity.DataVisualization.Chart.IRectangle _rectangle() {
      return this.rectangle;
    }
    protected void _updateRectangle(global::GrapeCity.DataVisualization.Chart.IRectangle value) {
      this.rectangle = value;
    }
    public string _title() {
      return this.title;
    }
    public double _tick() {
      return this.tick;
    }
    /// <summary>
    /// Returns the owning axis view held by the base class; _drawView reads the axis options
    /// through it.
    /// </summary>
    protected global::GrapeCity.DataVisualization.Chart._AxisView _axisView() {
      return this._ownerView;
    }
  }
}
