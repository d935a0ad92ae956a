/*
 * Consent checks for the current request, reachable through VisitorConsentService.Current.
 */
namespace ElteTo.Optimizely.Services
{
    public interface IVisitorConsentService
    {
        bool IsUserExempt();
        bool IsPathWhitelisted();
        bool ConsentsToCategory(string Category);
        bool ConsentsToCookie(string CookieName);
    }
}
