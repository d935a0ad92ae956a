/*
 * Runs the washing middleware in an in-memory TestServer. Its single endpoint sets four cookies
 * and a chosen Content-Type, and the request carries a consent cookie that approves marketing and
 * denies statistic. The helper returns the names of the cookies that survive in Set-Cookie.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ElteTo.Optimizely.Configuration;
using ElteTo.Optimizely.Extensions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;

namespace ElteTo.Optimizely.Tests
{
    public class CookieWashingMiddlewareTests
    {
        /// <summary>
        /// Asserts compare arrays in order, and washing keeps the relative order of the headers it
        /// leaves.
        /// </summary>
        private static readonly string[] AllCookies = ["ASP.NET_SessionId", "_madid", "EPI-MAR-42", "unlisted"];

        private static async Task<string[]> KeptCookies(string contentType, Action<CookieConsentOptions>? configure = null)
        {
            using var host = await new HostBuilder()
                .ConfigureWebHost(web => web
                    .UseTestServer()
                    .ConfigureServices(services => services.AddElteTo(options =>
                    {
                        options.SetDefaults();
                        // This runs after SetDefaults, so a test can override the defaults.
                        configure?.Invoke(options);
                    }))
                    .Configure(app =>
                    {
                        // The middleware has to precede app.Run so its OnStarting callback is
                        // registered before WriteAsync starts the response. Content-Type is set
                        // before writing because the wash reads it when the response starts.
                        app.UseElteToToCleanResponse();
                        app.Run(context =>
                        {
                            foreach (var name in AllCookies)
                            {
                                context.Response.Cookies.Append(name, "1");
                            }
                            context.Response.ContentType = contentType;
                            return context.Response.WriteAsync("body");
                        });
                    }))
                .StartAsync();

            var request = new HttpRequestMessage(HttpMethod.Get, "/");
            // The JSON is escaped because quotes and commas cannot appear raw in a cookie value.
            request.Headers.Add("Cookie", "ElteToConsent=" + Uri.EscapeDataString(
                """{"consents_approved":["cookie_cat_marketing"],"consents_denied":["cookie_cat_statistic"]}"""));
            var response = await host.GetTestClient().SendAsync(request);
            // The text before the first '=' is the cookie name. A response without Set-Cookie
            // gives an empty array.
            return response.Headers.TryGetValues("Set-Cookie", out var values)
                ? values.Select(value => value.Split('=')[0]).ToArray()
                : [];
        }

        [Fact]
        public async Task RefusedCookiesAreRemovedFromHtmlResponses()
        {
            // With the parameter after ';' stripped, text/html is filtered. "EPI-MAR-42" falls
            // into the denied statistic category, and "unlisted" maps to nothing, so both are
            // dropped.
            Assert.Equal(["ASP.NET_SessionId", "_madid"], await KeptCookies("text/html; charset=utf-8"));
        }

        [Fact]
        public async Task OtherMimeTypesAndDisableFilter_KeepAllCookies()
        {
            // application/json is not in the filtered MIME types, so every cookie stays.
            Assert.Equal(AllCookies, await KeptCookies("application/json"));
            Assert.Equal(AllCookies, await KeptCookies("text/html", options => options.DisableFilter = true));
        }
    }
}
