/*
 * Builds HTML fragments that react to the browser-side consent event. Both methods join the
 * categories into a JavaScript condition that calls ElteTo.getConsentGivenFor. Each emits a span
 * with a fresh Guid-based id and a script that listens for 'ElteToConsentGiven', evaluating the
 * condition each time the event fires. ToHtmlScript fills or clears the span's text, while
 * ToCookieJavaScript runs one of two statements given by the caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace ElteTo.Optimizely.Helpers
{
    public static class CookieInfoCategoryScriptExtensions
    {
        private const string AndClause = " && ";
        private const string OrClause = " || ";
        private const string NotClause = "!";
        public static string ToHtmlScript(this IReadOnlyList<string> cookieInfoCategories, string content, bool invertIf = false)
        {
            var clause = string.Empty;
            // By default the calls are joined with ||, which is true if any category is consented:
            // two items give "getConsentGivenFor('a') || getConsentGivenFor('b')". With invertIf
            // each call is negated and joined with &&, giving "!…('a') && !…('b')", which is true
            // only when none is consented.
            for (var i = 0; i < cookieInfoCategories.Count; i++)
            {
                if (invertIf)
                {
                    clause += NotClause;
                }
                clause += $"ElteTo.getConsentGivenFor('{cookieInfoCategories[i]}')";
                if (i < cookieInfoCategories.Count - 1)
                {
                    if (invertIf)
                    {
                        clause += AndClause;
                    }
                    else
                    {
                        clause += OrClause;
                    }
                }
            }

            var stringsToAppend = new StringBuilder();

            // Escaped so that quotes and line breaks in the content cannot end the single-quoted
            // string it is placed in.
            var text = HttpUtility.JavaScriptStringEncode(content);
            // A new id on each call keeps several fragments on one page from targeting each
            // other's span.
            var id = "id" + Guid.NewGuid();

            stringsToAppend.Append("<span id=\"" + id + "\"></span>");
            var script = $@"
                <script>
                    window.addEventListener('ElteToConsentGiven', function (event) {{
                        if ({clause}) {{ 
                            document.getElementById('{id}').innerHTML='{text}';
                        }}
                        else{{
                            document.getElementById('{id}').innerHTML='';
                        }}
                    }});
              </script>
            ";
            stringsToAppend.Append(script);

            return stringsToAppend.ToString();
        }

        public static string ToCookieJavaScript(this IReadOnlyList<string> cookieInfoCategories, string consent, string notconsent)
        {
            var clause = string.Empty;
            for (var i = 0; i < cookieInfoCategories.Count; i++)
            {
                clause += $"ElteTo.getConsentGivenFor('{cookieInfoCategories[i]}')";
                if (i < cookieInfoCategories.Count - 1)
                {
                    clause += OrClause;
                }
            }

            var stringsToAppend = new StringBuilder();

            var id = "id" + Guid.NewGuid();

            stringsToAppend.Append("<span id=\"" + id + "\"></span>");
            // The statements are placed bare, not inside quotes, so they are used as given.
            var script = $@"
                <script>
                    window.addEventListener('ElteToConsentGiven', function (event) {{
                        if ({clause}) {{ 
                            {consent};
                        }}
                        else{{
                            {notconsent}
                        }}
                    }});
              </script>
            ";
            stringsToAppend.Append(script);

            return stringsToAppend.ToString();
        }
    }
}
