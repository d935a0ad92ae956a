/*
 * Removes, when the response starts, each Set-Cookie header whose cookie the visitor does not
 * consent to, and leaves the others as they were. Only responses whose Content-Type is one of
 * MimeTypesToFilter are washed, and none when DisableFilter is set.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElteTo.Optimizely.Configuration;
using ElteTo.Optimizely.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Microsoft.Net.Http.Headers;

namespace ElteTo.Optimizely.Extensions
{
    public class CookieWashingMiddleware
    {
        private readonly RequestDelegate _next;

        public CookieWashingMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public Task InvokeAsync(HttpContext context, IVisitorConsentService consentService, IOptions<CookieConsentOptions> options)
        {
            var settings = options.Value;
            if (!settings.DisableFilter)
            {
                context.Response.OnStarting(() =>
                {
                    WashCookies(context.Response, consentService, settings);
                    return Task.CompletedTask;
                });
            }

            return _next(context);
        }

        private static void WashCookies(HttpResponse response, IVisitorConsentService consentService, CookieConsentOptions settings)
        {
            var mediaType = response.ContentType?.Split(';')[0].Trim();
            if (mediaType == null || !settings.MimeTypesToFilter.Contains(mediaType, StringComparer.OrdinalIgnoreCase))
            {
                return;
            }

            var kept = response.Headers.SetCookie
                .Where(header => !SetCookieHeaderValue.TryParse(header, out var cookie)
                    || consentService.ConsentsToCookie(cookie.Name.Value!))
                .ToArray();

            if (kept.Length == 0)
            {
                response.Headers.Remove(HeaderNames.SetCookie);
            }
            else
            {
                response.Headers.SetCookie = kept;
            }
        }
    }
}
