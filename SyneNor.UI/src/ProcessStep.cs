/// <summary>
/// Six ordered steps numbered one to six; each value is one more than the previous one.
/// </summary>
internal enum ProcessStep
{
    Step1 = 1,
    Step2,
    Step3,
    Step4,
    Step5,
    Step6
}
