// Stand-in for Prism.Forms (not served by any registry here): the container registry that App and
// the platform initializer fill, handed on to Microsoft.Extensions.DependencyInjection.
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;

namespace Prism.Ioc
{
    /// <summary>
    /// Only four registration methods exist here; Prism's IContainerRegistry also offers transient,
    /// scoped and other registrations.
    /// </summary>
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterSingleton<T>() where T : class;
        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        IContainerRegistry RegisterInstance<T>(T instance) where T : class;
        IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page;
    }

    internal class ContainerRegistry : IContainerRegistry
    {
        public readonly IServiceCollection Services = new ServiceCollection();
        public readonly Dictionary<string, (Type View, Type ViewModel)> Pages = new Dictionary<string, (Type, Type)>();

        public IContainerRegistry RegisterSingleton<T>() where T : class { Services.AddSingleton<T>(); return this; }
        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TFrom : class where TTo : class, TFrom { Services.AddSingleton<TFrom, TTo>(); return this; }
        public IContainerRegistry RegisterInstance<T>(T instance) where T : class { Services.AddSingleton(instance); return this; }

        public IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page
        {
            Pages[name ?? typeof(TView).Name] = (typeof(TView), typeof(TViewModel));
            return this;
        }
    }
}
