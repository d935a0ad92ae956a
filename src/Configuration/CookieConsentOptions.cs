/*
 * Settings bound through IOptions for the consent add-on. The category lists hold cookie names,
 * including anchored patterns such as ^EPI-MAR-...$. VisitorConsentService returns FallbackConsent
 * whenever the visitor's record cannot decide, and it reads AllowForRoles and WhitelistPath for
 * its exemption checks. SetDefaults adds well-known platform cookies and one extra exempt role.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;

namespace ElteTo.Optimizely.Configuration
{
    public class CookieConsentOptions
    {
        [Obsolete("Embedded dashboard is no longer supported due to security reasons")]
        public bool EmbedDashboard { get; set; }
        /// <summary>
        /// Defaults to false: a visitor without a consent cookie, or a cookie with no category, is
        /// treated as not consenting.
        /// </summary>
        public bool FallbackConsent { get; set; }
        public List<string> Necessary { get; set; } = new List<string>();

        public List<string> Functional { get; set; } = new List<string>();

        public List<string> Marketing { get; set; } = new List<string>();

        public List<string> Statistic { get; set; } = new List<string>();
        public List<string> Misc { get; set; } = new List<string>();

        public bool RegisterConsentScript { get; set; } = true;

        public bool RemoveOld { get; set; } = false;
        public bool UseGoogleConsentModeV2 { get; set; } = true;

        public bool RegisterGoogleConsentModeV2Defaults { get; set; } = true;

        public GoogleConsentDefaults GoogleConsentDefaults { get; set; } = new GoogleConsentDefaults();

        public bool ShowElteToMenuItem { get; set; } = true;

        public bool DisableFilter { get; set; } = false;
        public List<string> MimeTypesToFilter { get; set; } = ["text/html"];

        /// <summary>
        /// Users that are apart of these roles will have the ability to see all content 
        /// regardless of consent granted by the visitor or not.
        /// </summary>
        public List<string> AllowForRoles { get; set; } = ["WebEditors", "WebAdmins"];

        /// <summary>
        /// Paths that will be whitelisted for the whole website regardless of visitor concent.
        /// </summary>
        public List<string> WhitelistPath { get; set; } = [];

        public Func<HttpRequest, bool>? ShouldRegisterScriptForRequest { get; set; }

        /// <summary>
        /// Setup for Content-Security-Policy
        /// if true then configure Nonce for Content-Security-Policy support
        /// </summary>
        public bool ManageCspNonce { get; set; } = false;
        /// <summary>
        /// Appends to the lists rather than replacing them, so calling it twice adds each entry
        /// twice; it returns this so calls can be chained.
        /// </summary>
        public CookieConsentOptions SetDefaults()
        {
            // Includes "ElteToConsent", the cookie GetConsent reads, so the consent record
            // itself counts as necessary.
            Necessary.AddRange(
            [
                "ASP.NET_SessionId",
                ".AspNetCore.Identity.Application",
                @"^\.AspNetCore\.Antiforgery\.[a-zA-Z0-9\-]+$",
                ".ASPXANONYMOUS",
                "__RequestVerificationToken",
                "__epiXSRF",
                "AspNet.ApplicationCookie",
                "ElteToConsent",
                ".EPiServerLogin",
                "EPiDPCKEY",
                ".ASPXRoles",
                "ARRAffinity",
                "__cfuid",
                "EPiSessionId"
            ]);

            Functional.AddRange(
            [
                ".EPiForm_BID",
                ".EPiForm_VisitorIdentifier",
                @"^EPiForm_[a-z0-9-_:]+$",
                @"^mai_trk_[a-z0-9-:_]+$",
            ]);

            Marketing.AddRange(
            [
                "EPi:NumberOfVisits",
                "_madid",
                "EpiStateMarker",
            ]);

            Statistic.AddRange(
            [
                @"^EPI-MAR-[a-z0-9-_]+$",
            ]);

            // Together with the defaults WebEditors and WebAdmins, any user in a role named
            // Authenticated becomes exempt in IsUserExempt and bypasses all consent checks.
            AllowForRoles.Add("Authenticated");

            return this;
        }
    }

    /// <summary>
    /// Google consent-mode defaults, with ad storage, analytics storage, ad user data and ad
    /// personalization all starting as "denied".
    /// </summary>
    public class GoogleConsentDefaults
    {
        public string AdStorage { get; set; } = "denied";

        public string AnalyticsStorage { get; set; } = "denied";

        public string AdUserData { get; set; } = "denied";

        public string AdPersonalization { get; set; } = "denied";

        public int WaitForUpdate { get; set; } = 500;

        public bool AdsDataRedaction { get; set; } = true;
    }
}
