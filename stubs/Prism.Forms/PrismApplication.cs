// Stand-in for Prism.Forms (not served by any registry here): the application base that fills the
// container, then hands over to OnInitialized.
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplication : Application
    {
        protected PrismApplication(IPlatformInitializer platformInitializer = null)
        {
            var registry = new ContainerRegistry();
            platformInitializer?.RegisterTypes(registry);
            RegisterTypes(registry);
            Container = registry.Services.BuildServiceProvider();
            NavigationService = new PageNavigationService(Container, registry.Pages);
            OnInitialized();
        }

        public System.IServiceProvider Container { get; }
        protected INavigationService NavigationService { get; }
        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);
        protected abstract void OnInitialized();
    }
}
