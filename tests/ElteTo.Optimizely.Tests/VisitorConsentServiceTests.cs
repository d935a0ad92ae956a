/*
 * Tests how VisitorConsentService decides consent from the current request: the approved and
 * denied lists in the consent cookie, the fallback when nothing is decided, the mapping of cookie
 * names to categories, and exempt roles and whitelisted paths. Each Service call builds its own
 * container on top of the defaults and assigns a hand-made HttpContext through
 * IHttpContextAccessor before resolving the service.
 */
using System;
using System.Security.Claims;
using ElteTo.Optimizely.Configuration;
using ElteTo.Optimizely.Extensions;
using ElteTo.Optimizely.Models;
using ElteTo.Optimizely.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace ElteTo.Optimizely.Tests
{
    public class VisitorConsentServiceTests
    {
        /// <summary>
        /// Marketing and statistic are approved and functional is denied. Necessary and misc appear
        /// in neither list.
        /// </summary>
        private const string MarketingAndStatisticApproved =
            """{"consents_approved":["cookie_cat_marketing","cookie_cat_statistic"],"consents_denied":["cookie_cat_functional"]}""";

        private static IVisitorConsentService Service(string? consentJson = null, string path = "/",
            ClaimsPrincipal? user = null, bool fallbackConsent = false)
        {
            var provider = new ServiceCollection()
                .AddElteTo(options =>
                {
                    options.SetDefaults();
                    options.WhitelistPath.Add("/shop");
                    options.FallbackConsent = fallbackConsent;
                })
                .BuildServiceProvider();
            var context = new DefaultHttpContext();
            context.Request.Path = path;
            if (consentJson != null)
            {
                // The JSON is escaped because quotes and commas cannot appear raw in a cookie
                // value.
                context.Request.Headers.Cookie = "ElteToConsent=" + Uri.EscapeDataString(consentJson);
            }
            if (user != null)
            {
                context.User = user;
            }
            // HttpContextAccessor keeps the context in a static AsyncLocal, not per container. The
            // newest assignment is therefore seen by services taken from earlier containers too.
            provider.GetRequiredService<IHttpContextAccessor>().HttpContext = context;
            return provider.GetRequiredService<IVisitorConsentService>();
        }

        [Fact]
        public void ConsentsToCategory_FollowsTheConsentCookie()
        {
            var service = Service(MarketingAndStatisticApproved);

            Assert.True(service.ConsentsToCategory(ElteToCategories.MARKETING));
            Assert.False(service.ConsentsToCategory(ElteToCategories.FUNCTIONAL));
            // Even with no consent cookie and the fallback off, the necessary category is granted.
            Assert.True(Service().ConsentsToCategory(ElteToCategories.NECESSARY));
        }

        [Fact]
        public void ConsentsToCookie_MapsNamesAndPatternsToCategories()
        {
            var service = Service(MarketingAndStatisticApproved);

            // "_madid" is an exact marketing entry, and "EPI-MAR-42" resolves through a pattern to
            // an approved category. ".EPiForm_BID" maps to a category that is denied or undecided
            // while the fallback is off.
            Assert.True(service.ConsentsToCookie("_madid"));
            Assert.True(service.ConsentsToCookie("EPI-MAR-42"));
            Assert.False(service.ConsentsToCookie(".EPiForm_BID"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Undecided_GivesFallbackConsent(bool fallbackConsent)
        {
            // A missing cookie, an empty object and a value that is not JSON all count as
            // undecided and give the fallback without throwing.
            Assert.Equal(fallbackConsent, Service(fallbackConsent: fallbackConsent).ConsentsToCategory(ElteToCategories.MARKETING));
            Assert.Equal(fallbackConsent, Service("{}", fallbackConsent: fallbackConsent).ConsentsToCategory(ElteToCategories.MARKETING));
            Assert.Equal(fallbackConsent, Service("notjson", fallbackConsent: fallbackConsent).ConsentsToCategory(ElteToCategories.MARKETING));

            // The service reads the request current at call time, so this one is set up last.
            var withCookie = Service(MarketingAndStatisticApproved, fallbackConsent: fallbackConsent);
            // MISC is in neither list and "unlisted" maps to no category, so both give the
            // fallback.
            Assert.Equal(fallbackConsent, withCookie.ConsentsToCategory(ElteToCategories.MISC));
            Assert.Equal(fallbackConsent, withCookie.ConsentsToCookie("unlisted"));
        }

        [Fact]
        public void ExemptRolesAndWhitelistedPaths_GrantEverything()
        {
            // The authentication type makes the identity authenticated, and the role claim uses
            // the default role claim type, so role checks on the principal find "WebEditors".
            var editor = new ClaimsPrincipal(new ClaimsIdentity([new Claim(ClaimTypes.Role, "WebEditors")], "test"));

            Assert.True(Service(user: editor).ConsentsToCookie("unlisted"));
            Assert.True(Service(path: "/shop/cart").ConsentsToCategory(ElteToCategories.MARKETING));
            // The whitelist matches whole path segments: "/shop/cart" is under "/shop", but
            // "/shopping" is not, even though it shares the prefix.
            Assert.False(Service(path: "/shopping").ConsentsToCategory(ElteToCategories.MARKETING));
        }
    }
}
