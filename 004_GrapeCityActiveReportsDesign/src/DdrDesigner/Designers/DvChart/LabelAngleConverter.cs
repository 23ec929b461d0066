namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  /// <summary>
  /// Represents a converter that converts objects to and from string in the range of -90 and 90.
  /// </summary>
  internal class LabelAngleConverter : IntTypeConverter
  {
    const int _minAngle = -90;
    const int _maxAngle = 90;

    /// <summary>
    /// Accepts only whole degrees from -90 to 90 inclusive; 91 is rejected with the range message.
    /// </summary>
    public LabelAngleConverter()
      : base(_minAngle, _maxAngle)
    {
    }
  }
}
