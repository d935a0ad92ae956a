/*
 * Checks CookieMappingService lookups on top of the default options: an exact name beats any
 * pattern, patterns registered earlier beat later ones, and removing an exact name lets patterns
 * answer again.
 */
using ElteTo.Optimizely.Extensions;
using ElteTo.Optimizely.Models;
using ElteTo.Optimizely.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace ElteTo.Optimizely.Tests
{
    public class CookieMappingServiceTests
    {
        [Fact]
        public void FindCategoryForCookie_PrefersExactNamesThenTheFirstMatchingPattern()
        {
            var mapping = new ServiceCollection()
                .AddElteTo(options => options.SetDefaults())
                .BuildServiceProvider()
                .GetRequiredService<ICookieMappingService>();

            mapping.RegisterCookieInCategory("EPI-MAR-1", ElteToCategories.MISC);
            // This pattern goes after the default entries. That is why "EPI-MAR-2" still resolves
            // to STATISTIC while "EPI-OTHER" falls through to it.
            mapping.RegisterCookieInCategory("^EPI-.*$", ElteToCategories.MARKETING);
            Assert.Equal(ElteToCategories.MISC, mapping.FindCategoryForCookie("EPI-MAR-1"));
            Assert.Equal(ElteToCategories.STATISTIC, mapping.FindCategoryForCookie("EPI-MAR-2"));
            Assert.Equal(ElteToCategories.MARKETING, mapping.FindCategoryForCookie("EPI-OTHER"));

            mapping.RemoveCookie("EPI-MAR-1");
            // "_madid" is an exact default entry. Null afterwards shows that no pattern matches
            // it.
            mapping.RemoveCookie("_madid");
            Assert.Equal(ElteToCategories.STATISTIC, mapping.FindCategoryForCookie("EPI-MAR-1"));
            Assert.Null(mapping.FindCategoryForCookie("_madid"));
            Assert.Null(mapping.FindCategoryForCookie("unlisted"));
        }
    }
}
