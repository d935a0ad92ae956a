/*
 * Two-state marker for whether a visitor has given consent.
 */
namespace ElteTo.Optimizely.VisitorGroups
{
    public enum ConsentStatus
    {
        Consent,
        NoConsent
    }
}
