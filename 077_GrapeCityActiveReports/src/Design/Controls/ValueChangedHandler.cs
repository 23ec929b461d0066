using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.Controls
{
    /// <summary>
    /// Represents the method that will handle the <see cref="UnitsControl.ValueChanged"/> event of a MarginsDialog class.
    /// </summary>
    /// <param name="sender">Contains <see cref="UnitsControl"/> reference to object that raises event.</param>
    /// <param name="value">Contains new value of the UnitsControl.</param>
    internal delegate void ValueChangedHandler(object sender, float value);
}
