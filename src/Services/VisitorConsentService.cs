/*
 * Decides whether the current visitor may receive a cookie or cookie category. ConsentsToCookie
 * maps a cookie name to a category through the cookie mapping service and passes it to
 * ConsentsToCategory. ConsentsToCategory checks, in order, the necessary category, role exemption,
 * the path whitelist, and the visitor's consent cookie, which GetConsent reads and deserializes.
 * When none of these decides, the configured FallbackConsent is returned. All request data comes
 * through the injected IHttpContextAccessor, so each result reflects the request current at call
 * time.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Web;
using ElteTo.Optimizely.Configuration;
using ElteTo.Optimizely.Models;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;

namespace ElteTo.Optimizely.Services
{
    public class VisitorConsentService : IVisitorConsentService 
    {
        protected readonly CookieConsentOptions _options;
        protected readonly ICookieMappingService _cookieMappingService;
        protected readonly IHttpContextAccessor _context;

        /// <summary>
        /// Resolves the registered service through the service locator, for callers that have no
        /// constructor injection.
        /// </summary>
        public static IVisitorConsentService Current => ServiceLocator.Current.GetInstance<IVisitorConsentService>();

        public virtual bool ConsentsToCookie(string CookieName)
        {
            if (IsUserExempt() || IsPathWhitelisted())
            {
                return true;
            }

            var ConsentType = _cookieMappingService.FindCategoryForCookie(CookieName);

            if (!String.IsNullOrEmpty(ConsentType))
            {
                return ConsentsToCategory(ConsentType);
            }
            // Reached when the mapping service finds no category for the name, so the configured
            // default decides.
            return _options.FallbackConsent;
        }

        public VisitorConsentService(ICookieMappingService cookieMappingService, IOptions<CookieConsentOptions> options, IHttpContextAccessor httpContext)
        {
            this._options = options.Value;
            this._cookieMappingService = cookieMappingService;
            this._context = httpContext;
        }

        public Consent? GetConsent()
        {
            // When the cookie is absent, FirstOrDefault yields a default pair whose Value is null,
            // and the next check catches that.
            var ConsentCookie = _context.HttpContext?.Request?.Cookies?.FirstOrDefault(c => c.Key == "ElteToConsent");

            if (!ConsentCookie.HasValue || ConsentCookie.Value.Value == null)
            {
                return null;
            }

            // The payload is URL-decoded before parsing; text that is not valid JSON gives null, so
            // the fallback decides.
            try
            {
                return JsonSerializer.Deserialize<Consent>(HttpUtility.UrlDecode(ConsentCookie.Value.Value));
            }
            catch (JsonException)
            {
                return null;
            }
        }
        public bool IsUserExempt()
        {
            if (_options.AllowForRoles == null || !_options.AllowForRoles.Any())
            {
                return false;
            }

            // if user is not logged in, don't exempt them
            if (_context.HttpContext!.User == null)
            {
                return false;
            }
                
            foreach (var role in _options.AllowForRoles) {
                if (_context.HttpContext!.User.IsInRole(role)) {
                    return true;
                }
            }
            return false;
        }

        public bool IsPathWhitelisted() {
            if ((_context.HttpContext?.Request?.Path) == null) {
                return false;
            }

            if (_options.WhitelistPath == null)
            {
                return false;
            }

            foreach (var path in _options.WhitelistPath)
            {
                // Matching is by whole segments: "/shop" matches "/shop" and "/shop/cart" but not
                // "/shopping".
                if (_context.HttpContext.Request.Path.StartsWithSegments(path))
                {
                    return true;
                }
            }
            
            return false;
        }

        public bool ConsentsToCategory(string Category)
        {
            if (Category == ElteToCategories.NECESSARY)
            {
                return true;
            }

            if (IsUserExempt() || IsPathWhitelisted())
            {
                return true;
            }

            var Consent = GetConsent();

            if (Consent == null)
            {
                return _options.FallbackConsent;
            }

            // Approved is checked before denied, so a category present in both lists counts as
            // approved.
            if (Consent.ConsentsApproved?.Contains(Category) == true)
            {
                return true;
            }

            if (Consent.ConsentsDenied?.Contains(Category) == true)
            {
                return false;
            }

            // A category named in neither list gets the configured default rather than a refusal.
            return _options.FallbackConsent;
        }
    }
}
