namespace GrapeCity.Enterprise.Data.Expressions.Evaluation
{
    /// <summary>
    /// An object whose members an expression reaches by name: GetValue for a member read, Invoke
    /// for a call (written from its implementers and callers).
    /// </summary>
    public interface IDynamicObject
    {
        object GetValue(string name);

        object Invoke(string name, object[] args);
    }
}
