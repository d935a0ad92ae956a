/*
 * Stands in for the CMS site that loads the add-on: it registers the add-on, hands its services to
 * the service-locator stand-in as the CMS does, and washes the responses of its one page.
 */
using ElteTo.Optimizely.Extensions;
using EPiServer.ServiceLocation;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddRazorPages();
builder.Services.AddElteTo(options =>
{
    options.SetDefaults();
    builder.Configuration.GetSection("CookieConsent").Bind(options);
});

var app = builder.Build();

ServiceLocator.SetServiceProvider(app.Services);
app.UseElteToToCleanResponse();
app.MapRazorPages();

app.Run();
