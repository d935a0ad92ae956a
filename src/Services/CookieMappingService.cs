/*
 * Maps cookie names to category ids, filled from the category lists of CookieConsentOptions. An
 * exact name wins; otherwise the first entry written as an anchored pattern (starting with ^)
 * that matches the name decides. A name that nothing maps gives null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ElteTo.Optimizely.Configuration;
using ElteTo.Optimizely.Models;
using Microsoft.Extensions.Options;

namespace ElteTo.Optimizely.Services
{
    /// <summary>
    /// Exact names and anchored patterns share one table, and their order matters only for the
    /// pattern scan in FindCategoryForCookie.
    /// </summary>
    public class CookieMappingService : ICookieMappingService
    {
        /// <summary>
        /// OrderedDictionary keeps keys in the order they were first added, and assigning to an
        /// existing key changes its value but not its position. So a pattern keeps its rank in the
        /// scan even when its category is reassigned.
        /// </summary>
        private readonly OrderedDictionary<string, string> _cookies = new OrderedDictionary<string, string>();

        /// <summary>
        /// Lists the five category ids in the same order the constructor registers their cookie
        /// lists.
        /// </summary>
        public List<string> CookieCategories { get; set; } =
        [
            ElteToCategories.NECESSARY,
            ElteToCategories.FUNCTIONAL,
            ElteToCategories.STATISTIC,
            ElteToCategories.MARKETING,
            ElteToCategories.MISC
        ];

        public CookieMappingService(IOptions<CookieConsentOptions> options)
        {
            var settings = options.Value;
            // Registration follows this order. A name found in two lists ends up in the later
            // list's category, because the indexer overwrites the value, but it keeps the position
            // where it was first added.
            Register(settings.Necessary, ElteToCategories.NECESSARY);
            Register(settings.Functional, ElteToCategories.FUNCTIONAL);
            Register(settings.Statistic, ElteToCategories.STATISTIC);
            Register(settings.Marketing, ElteToCategories.MARKETING);
            Register(settings.Misc, ElteToCategories.MISC);
        }

        private void Register(IEnumerable<string> cookieNames, string category)
        {
            foreach (var cookieName in cookieNames)
            {
                RegisterCookieInCategory(cookieName, category);
            }
        }

        /// <summary>
        /// Lookup is an exact, case-sensitive key match first. Only if that fails are the keys
        /// scanned in order as regular expressions. Keys that do not start with '^' are skipped
        /// even when they would match as a pattern, and a key that is not a valid pattern makes
        /// Regex.IsMatch throw.
        /// </summary>
        public string? FindCategoryForCookie(string CookieName)
        {
            if (_cookies.TryGetValue(CookieName, out var category))
            {
                return category;
            }

            // The tests expect "EPI-MAR-2" to give STATISTIC even after "^EPI-.*$" was added for
            // MARKETING, because an entry registered earlier matches first.
            return _cookies
                .Where(entry => entry.Key.StartsWith('^') && Regex.IsMatch(CookieName, entry.Key))
                .Select(entry => entry.Value)
                .FirstOrDefault();
        }

        /// <summary>
        /// A new name or pattern goes to the end, so it loses to every earlier matching pattern.
        /// </summary>
        public void RegisterCookieInCategory(string CookieName, string Category)
        {
            _cookies[CookieName] = Category;
        }

        /// <summary>
        /// Removing a name that is not present does nothing. This removes only the exact key, so a
        /// pattern can still map the same name afterwards.
        /// </summary>
        public void RemoveCookie(string Name)
        {
            _cookies.Remove(Name);
        }
    }
}
