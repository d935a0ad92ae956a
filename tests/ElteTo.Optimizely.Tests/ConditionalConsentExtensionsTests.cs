/*
 * Checks what BeginConditionalConsent writes through a contextualized IHtmlHelper. Each test
 * builds a fresh container with MVC views and the add-on's defaults, makes it the static
 * ServiceLocator's provider, and routes the helper's output into a StringWriter, which the test
 * then inspects.
 */
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using ElteTo.Optimizely.Extensions;
using ElteTo.Optimizely.HtmlHelpers;
using ElteTo.Optimizely.Models;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace ElteTo.Optimizely.Tests
{
    // The only tests that hand a provider to the static service locator.
    public class ConditionalConsentExtensionsTests
    {
        private static (IHtmlHelper Helper, StringWriter Writer) ContextualizedHelper()
        {
            var services = new ServiceCollection();
            // The MVC view services need a DiagnosticListener, which a web host would normally
            // register. A bare ServiceCollection has none, so one is added both as itself and as
            // DiagnosticSource.
            var listener = new DiagnosticListener("test");
            services.AddSingleton(listener);
            services.AddSingleton<DiagnosticSource>(listener);
            services.AddControllersWithViews();
            services.AddElteTo(options => options.SetDefaults());
            var provider = services.BuildServiceProvider();
            // Without this call ServiceLocator.Current throws InvalidOperationException. Each call
            // replaces the process-wide instance, so the latest container wins.
            ServiceLocator.SetServiceProvider(provider);

            var writer = new StringWriter();
            // The helper writes to ViewContext.Writer, so it must be contextualized before any
            // call. RequestServices points at the same container.
            var helper = provider.GetRequiredService<IHtmlHelper>();
            ((IViewContextAware)helper).Contextualize(new ViewContext
            {
                HttpContext = new DefaultHttpContext { RequestServices = provider },
                Writer = writer
            });
            return (helper, writer);
        }

        [Fact]
        public void BeginConditionalConsent_WritesOneScriptWithEachCategoryOnce()
        {
            var (helper, writer) = ContextualizedHelper();

            // The name list contains padding and an empty entry. The test expects one script
            // naming each category once, including STATISTIC, which is not passed as an argument.
            helper.BeginConditionalConsent("init()", "stop()", " _madid, ,EPI-MAR-42,EpiStateMarker ",
                ElteToCategoryTypes.MARKETING, ElteToCategoryTypes.FUNCTIONAL);

            var html = writer.ToString();
            Assert.Single(Regex.Matches(html, "<script>"));
            Assert.Single(Regex.Matches(html, ElteToCategories.MARKETING));
            Assert.Single(Regex.Matches(html, ElteToCategories.FUNCTIONAL));
            Assert.Single(Regex.Matches(html, ElteToCategories.STATISTIC));
        }

        [Fact]
        public void BeginConditionalConsent_WritesNothingWhenNoCookieMaps()
        {
            var (helper, writer) = ContextualizedHelper();

            // If no categories are given and no listed name maps to one, the expected output is
            // nothing at all, not an empty script.
            helper.BeginConditionalConsent("init()", "stop()", "unlisted,other");

            Assert.Empty(writer.ToString());
        }
    }
}
