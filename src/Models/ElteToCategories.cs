/*
 * Category identifiers compared against the consent cookie's lists; ConsentsToCategory grants
 * NECESSARY without reading the cookie.
 */
namespace ElteTo.Optimizely.Models
{
    public class ElteToCategories
    {
        public const string NECESSARY = "cookie_cat_necessary";
        public const string FUNCTIONAL = "cookie_cat_functional";
        public const string STATISTIC = "cookie_cat_statistic";
        public const string MARKETING = "cookie_cat_marketing";
        public const string MISC = "cookie_cat_misc";
    }
}
