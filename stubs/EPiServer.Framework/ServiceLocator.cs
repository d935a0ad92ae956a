/*
 * Stand-in for the CMS's service locator, which the CMS host program provides to the add-on. It
 * holds only what the add-on calls: Current and GetInstance<T>(), resolving from the
 * IServiceProvider that the hosting site hands it once at start through SetServiceProvider.
 */
using System;

namespace EPiServer.ServiceLocation
{
    public class ServiceLocator
    {
        private static ServiceLocator? _current;
        private readonly IServiceProvider _provider;

        private ServiceLocator(IServiceProvider provider)
        {
            _provider = provider;
        }

        public static ServiceLocator Current =>
            _current ?? throw new InvalidOperationException("ServiceLocator.SetServiceProvider has not been called.");

        public static void SetServiceProvider(IServiceProvider provider)
        {
            _current = new ServiceLocator(provider);
        }

        public T GetInstance<T>()
        {
            return (T)(_provider.GetService(typeof(T))
                ?? throw new InvalidOperationException($"No service of type {typeof(T)} is registered."));
        }
    }
}
