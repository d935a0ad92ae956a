/*
 * Adds CookieWashingMiddleware to the request pipeline; where this call sits among other
 * middleware decides which responses it handles.
 */
using Microsoft.AspNetCore.Builder;

namespace ElteTo.Optimizely.Extensions
{
    public static class ApplicationBuilderExtensions
    {
        public static IApplicationBuilder UseElteToToCleanResponse(this IApplicationBuilder app)
        {
            return app.UseMiddleware<CookieWashingMiddleware>();
        }
    }
}
