/*
 * Lists six activation states, each pinned to an explicit integer from 0 to 5.
 */
namespace GrapeCity.Common
{
    internal enum ActivationState
    {
        NoLicense = 0,       
        InvalidLicense = 1,  
        ProductActivated = 2,
        ProductExpired = 3,  
        TrialActivated = 4,  
        TrialExpired = 5     
    }
}
