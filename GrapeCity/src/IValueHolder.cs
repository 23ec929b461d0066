/// <summary>
/// Holds one integer that callers read with GetValue and replace with SetValue.
/// </summary>
internal interface IValueHolder
{
    int GetValue();

    void SetValue(int value);
}
