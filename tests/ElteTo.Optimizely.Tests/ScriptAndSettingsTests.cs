/*
 * Checks the script builders, the default options and the enum helpers by their output alone: how
 * categories are joined into a condition, how content is escaped, that SetDefaults appends and
 * returns its instance, and how category names and attributes are read.
 */
using System;
using ElteTo.Optimizely.Attributes.Enums;
using ElteTo.Optimizely.Configuration;
using ElteTo.Optimizely.Extensions;
using ElteTo.Optimizely.Helpers;
using ElteTo.Optimizely.Models;
using Xunit;

namespace ElteTo.Optimizely.Tests
{
    public class ScriptAndSettingsTests
    {
        /// <summary>
        /// Two categories are used so the tests can see how the condition joins them.
        /// </summary>
        private static readonly string[] Categories = [ElteToCategories.FUNCTIONAL, ElteToCategories.MARKETING];

        [Fact]
        public void ToHtmlScript_JoinsCategoriesAndEscapesContent()
        {
            var script = Categories.ToHtmlScript("it's \"on\"");

            Assert.Contains("if (ElteTo.getConsentGivenFor('cookie_cat_functional') || ElteTo.getConsentGivenFor('cookie_cat_marketing'))", script);
            Assert.Contains(@"innerHTML='it\u0027s \""on\""';", script);
            Assert.Contains("\"></span>", script);
        }

        [Fact]
        public void ToHtmlScript_InvertIfNegatesEachCategory()
        {
            var script = Categories.ToHtmlScript("off", invertIf: true);

            // Inverting negates each category check and joins them with && instead of ||, so the
            // block runs only when none of the categories has consent.
            Assert.Contains("if (!ElteTo.getConsentGivenFor('cookie_cat_functional') && !ElteTo.getConsentGivenFor('cookie_cat_marketing'))", script);
        }

        [Fact]
        public void ToCookieJavaScript_RunsOneOfTheTwoStatements()
        {
            var script = Categories.ToCookieJavaScript("init('a')", "stop()");

            Assert.Contains("if (ElteTo.getConsentGivenFor('cookie_cat_functional') || ElteTo.getConsentGivenFor('cookie_cat_marketing'))", script);
            // A ';' is expected after the first statement. The second is expected unchanged.
            Assert.Contains("init('a');", script);
            Assert.Contains("stop()", script);
        }

        [Fact]
        public void SetDefaults_AddsToTheListsAndChains()
        {
            var options = new CookieConsentOptions();

            // SetDefaults appends instead of replacing. After two calls, Necessary holds
            // "ElteToConsent" twice and AllowForRoles ends with "Authenticated" twice, while the
            // other two roles appear once.
            Assert.Same(options, options.SetDefaults().SetDefaults());
            Assert.Equal(2, options.Necessary.FindAll(name => name == "ElteToConsent").Count);
            Assert.Contains("_madid", options.Marketing);
            Assert.Equal(["WebEditors", "WebAdmins", "Authenticated", "Authenticated"], options.AllowForRoles);
        }

        [Fact]
        public void EnumHelpers_ParseNamesAndReadAttributes()
        {
            // Parsing ignores case. An unknown name throws ArgumentException from ToEnum, but
            // IsEnum returns false for it instead.
            Assert.Equal(ElteToCategoryTypes.MARKETING, "marketing".ToEnum<ElteToCategoryTypes>());
            Assert.Throws<ArgumentException>(() => "unknown".ToEnum<ElteToCategoryTypes>());
            Assert.True("Misc".IsEnum<ElteToCategoryTypes>());
            Assert.False("unknown".IsEnum<ElteToCategoryTypes>());
            Assert.Equal(ElteToCategories.MISC, ElteToCategoryTypes.MISC.GetAttributesOfEnumValue<StringValue>().Value);
            // A value without a StringValue attribute, such as the cast 9, gives null rather than
            // throwing.
            Assert.Null(((ElteToCategoryTypes)9).GetAttributesOfEnumValue<StringValue>());
        }
    }
}
