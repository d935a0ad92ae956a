/*
 * Registers the add-on's options and services; VisitorConsentService reads each request through
 * the HttpContextAccessor, so both services are singletons.
 */
using System;
using ElteTo.Optimizely.Configuration;
using ElteTo.Optimizely.Services;
using Microsoft.Extensions.DependencyInjection;

namespace ElteTo.Optimizely.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddElteTo(this IServiceCollection services, Action<CookieConsentOptions>? configure = null)
        {
            var options = services.AddOptions<CookieConsentOptions>();
            if (configure != null)
            {
                options.Configure(configure);
            }

            services.AddHttpContextAccessor();
            services.AddSingleton<ICookieMappingService, CookieMappingService>();
            services.AddSingleton<IVisitorConsentService, VisitorConsentService>();
            return services;
        }
    }
}
