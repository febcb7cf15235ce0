// Stand-in for Prism.Forms: Prism.Ioc.IContainerRegistry and the small container behind it.
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        /// <summary>Makes the page reachable by its type name.</summary>
        void RegisterForNavigation<TView>() where TView : Page;

        /// <summary>Makes the page reachable by its type name, with the given view model.</summary>
        void RegisterForNavigation<TView, TViewModel>() where TView : Page;
    }

    /// <summary>
    /// Creates the registered pages, and view models with the services their constructor asks
    /// for: a navigation service bound to the view model's page, and the dialog service.
    /// </summary>
    public class PrismContainer : IContainerRegistry
    {
        private readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();

        public void RegisterForNavigation<TView>() where TView : Page
        {
            _pages[typeof(TView).Name] = typeof(TView);
        }

        public void RegisterForNavigation<TView, TViewModel>() where TView : Page
        {
            RegisterForNavigation<TView>();
            ViewModelLocationProvider.Register(typeof(TView).FullName, typeof(TViewModel));
        }

        public Page CreatePage(string name)
        {
            if (!_pages.TryGetValue(name, out var type))
                throw new KeyNotFoundException($"No page is registered for navigation under the name {name}");
            var page = (Page)Activator.CreateInstance(type);
            if (!(page is NavigationPage) && !page.IsSet(ViewModelLocator.AutowireViewModelProperty))
                ViewModelLocator.SetAutowireViewModel(page, true);
            return page;
        }

        public object CreateViewModel(object view, Type viewModelType)
        {
            var constructor = viewModelType.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType, view as Page)).ToArray();
            return constructor.Invoke(arguments);
        }

        private object Resolve(Type type, Page page)
        {
            if (type == typeof(INavigationService))
                return new PageNavigationService(this, page);
            if (type == typeof(IPageDialogService))
                return new PageDialogService();
            throw new InvalidOperationException($"The container cannot resolve {type.FullName}");
        }
    }
}
