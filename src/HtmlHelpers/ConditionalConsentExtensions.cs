/*
 * Writes a consent-conditional script into a Razor view. BeginConditionalConsent collects category
 * ids from the given enum values and from comma-separated cookie names, which the cookie mapping
 * service resolves. It removes duplicates and passes the list to ToCookieJavaScript, then writes
 * the result straight to the view's writer. When nothing maps to a category, nothing is written.
 */
using System.Collections.Generic;
using System.Linq;
using ElteTo.Optimizely.Extensions;
using ElteTo.Optimizely.Models;
using ElteTo.Optimizely.Helpers;
using ElteTo.Optimizely.Services;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Mvc.Rendering;


namespace ElteTo.Optimizely.HtmlHelpers
{
    public static class ConditionalConsentExtensions
    {
        public static ViewContext BeginConditionalConsent(this IHtmlHelper helper, string initFunction, string notConsentFunction, string cookies = "",
            params ElteToCategoryTypes[] cookieCategories)
        {
            var mapped = new List<string>();
            mapped.AddRange(GetCookieCategories(cookieCategories));
            mapped.AddRange(GetCategoriesForExplicitCookies(cookies));

            if (mapped.Any())
            {
                var script = mapped.Distinct().ToList().ToCookieJavaScript(initFunction, notConsentFunction);
                helper.ViewContext.Writer.Write(script);
            }

            // The same ViewContext is returned whether or not a script was written.
            return helper.ViewContext;
        }

        private static List<string> GetCookieCategories(ElteToCategoryTypes[] cookieCategories)
        {
            var mapped = new List<string>();

            if (cookieCategories != null)
            {
                foreach (var type in cookieCategories)
                {
                    // Reads the category id stored in the enum member's StringValue attribute.
                    string category = type.GetAttributesOfEnumValue<Attributes.Enums.StringValue>().Value;
                    if (category != null && !mapped.Contains(category))
                    {
                        mapped.Add(category);
                    }
                }
            }

            return mapped;
        }

        private static readonly char[] CookieSeparator = [','];
        private static List<string> GetCategoriesForExplicitCookies(string cookies)
        {
            var mapped = new List<string>();

            if (cookies != null)
            {
                // Splits on commas only: " a, ,b " yields "a" and "b" after trimming, and an empty
                // string yields one empty token that the length check drops.
                var cookieNames = new Microsoft.Extensions.Primitives.StringTokenizer(cookies, CookieSeparator);
                foreach (var cookieName in cookieNames)
                {
                    var trimmed = cookieName.Trim();
                    if (trimmed.HasValue && trimmed.Length > 0)
                    {
                        var ciCat = ServiceLocator.Current.GetInstance<ICookieMappingService>().FindCategoryForCookie(trimmed.Value);
                        // A null result means the mapping service knows no category for that name,
                        // so the cookie adds nothing to the list.
                        if (ciCat != null && !mapped.Contains(ciCat))
                        {
                            mapped.Add(ciCat);
                        }
                    }
                }
            }

            return mapped;
        }
    }
}
