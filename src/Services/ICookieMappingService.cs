/*
 * Cookie-to-category registry; callers treat a null or empty FindCategoryForCookie result as no
 * category.
 */
using System.Collections.Generic;

namespace ElteTo.Optimizely.Services
{
    public interface ICookieMappingService
    {
        List<string> CookieCategories { get; set; }
        string? FindCategoryForCookie(string CookieName);
        void RegisterCookieInCategory(string CookieName, string Category);
        void RemoveCookie(string Name);
    }
}
