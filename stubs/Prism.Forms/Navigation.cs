// Stand-in for Prism.Forms: Prism.Navigation, page navigation by URI segments.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        T GetValue<T>(string key);
    }

    public class NavigationParameters : Dictionary<string, object>, INavigationParameters
    {
        /// <summary>
        /// Only a value that is already a T comes back here; anything else gives default. Prism
        /// converts a value where it can and throws InvalidCastException where it cannot.
        /// </summary>
        public T GetValue<T>(string key) => TryGetValue(key, out var value) && value is T typed ? typed : default;
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
        void OnNavigatingTo(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationService
    {
        /// <summary>
        /// Returns a plain Task here, whereas Prism's NavigateAsync returns
        /// Task&lt;INavigationResult&gt;.
        /// </summary>
        Task NavigateAsync(string name);

        Task NavigateAsync(string name, INavigationParameters parameters);

        Task GoBackAsync();
    }

    /// <summary>
    /// Navigates from the page it belongs to. "/A/B" replaces the application's main page; "A"
    /// pushes onto the page's NavigationPage, or modally when it has none; from a FlyoutPage
    /// the path becomes the detail; "../" goes back. A navigation that fails is only traced, as
    /// Prism reports it in its result and does not throw.
    /// </summary>
    public class PageNavigationService : INavigationService
    {
        private readonly PrismContainer _container;
        private readonly Page _page;

        public PageNavigationService(PrismContainer container, Page page)
        {
            _container = container;
            _page = page;
        }

        public Task NavigateAsync(string name) => NavigateAsync(name, null);

        public async Task NavigateAsync(string name, INavigationParameters parameters)
        {
            parameters = parameters ?? new NavigationParameters();
            try
            {
                // Anything after the first "../" is ignored here, and only one page is popped.
                // Prism also handles several "../" and a page name after them.
                if (name.StartsWith("../"))
                {
                    await GoBackAsync(parameters);
                    return;
                }
                // Each segment is passed as it stands as a registered name. Prism would split a
                // query such as "?id=1" off a segment and add it to the parameters.
                var segments = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                var chain = new List<Page>();
                var app = Application.Current;
                if (name.StartsWith("/") || _page == null)
                {
                    var root = await Build(segments, chain);
                    Each(chain, (INavigationAware aware) => aware.OnNavigatingTo(parameters));
                    var removed = app.MainPage == null ? new List<Page>()
                        : Tree(app.MainPage).Concat(app.MainPage.Navigation.ModalStack.SelectMany(Tree)).ToList();
                    app.MainPage = root;
                    Each(removed, (IDestructible destructible) => destructible.Destroy());
                }
                else if (_page is FlyoutPage menu)
                {
                    var detail = await Build(segments, chain);
                    Each(chain, (INavigationAware aware) => aware.OnNavigatingTo(parameters));
                    var removed = Tree(menu.Detail).ToList();
                    menu.Detail = detail;
                    menu.IsPresented = false;
                    Each(removed, (IDestructible destructible) => destructible.Destroy());
                }
                else if (_page.Parent is NavigationPage navigationPage && segments[0] != nameof(NavigationPage))
                {
                    chain.AddRange(segments.Select(_container.CreatePage));
                    Each(chain, (INavigationAware aware) => aware.OnNavigatingTo(parameters));
                    foreach (var page in chain)
                        await navigationPage.PushAsync(page, false);
                    Each(new[] { _page }, (INavigatedAware aware) => aware.OnNavigatedFrom(parameters));
                }
                else
                {
                    var root = await Build(segments, chain);
                    Each(chain, (INavigationAware aware) => aware.OnNavigatingTo(parameters));
                    await _page.Navigation.PushModalAsync(root, false);
                    Each(new[] { _page }, (INavigatedAware aware) => aware.OnNavigatedFrom(parameters));
                }
                Each(chain, (INavigatedAware aware) => aware.OnNavigatedTo(parameters));
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Navigation to {name} failed: {ex}");
            }
        }

        public Task GoBackAsync() => GoBackAsync(new NavigationParameters());

        private async Task GoBackAsync(INavigationParameters parameters)
        {
            Page popped;
            var navigation = Application.Current.MainPage.Navigation;
            if (_page.Parent is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 1)
                popped = await navigationPage.PopAsync(false);
            else if (navigation.ModalStack.Count > 0)
                popped = await navigation.PopModalAsync(false);
            else
                return;
            Each(Tree(popped), (INavigatedAware aware) => aware.OnNavigatedFrom(parameters));
            Each(Tree(popped), (IDestructible destructible) => destructible.Destroy());
            var shown = navigation.ModalStack.LastOrDefault() ?? Application.Current.MainPage;
            Each(new[] { Leaf(shown) }, (INavigatedAware aware) => aware.OnNavigatedTo(parameters));
        }

        private async Task<Page> Build(IList<string> segments, List<Page> chain)
        {
            var root = _container.CreatePage(segments[0]);
            chain.Add(root);
            var container = root;
            foreach (var segment in segments.Skip(1))
            {
                var page = _container.CreatePage(segment);
                chain.Add(page);
                if (container is FlyoutPage menu)
                    menu.Detail = page;
                else if (container is NavigationPage navigationPage)
                    await navigationPage.PushAsync(page, false);
                else
                    throw new NotSupportedException($"{segment} cannot follow {container.GetType().Name}");
                if (page is FlyoutPage || page is NavigationPage)
                    container = page;
            }
            return root;
        }

        /// <summary>The page and every page it holds.</summary>
        public static IEnumerable<Page> Tree(Page page)
        {
            yield return page;
            IEnumerable<Page> children = Enumerable.Empty<Page>();
            if (page is FlyoutPage menu)
                children = new[] { menu.Flyout, menu.Detail };
            else if (page is NavigationPage navigationPage)
                children = navigationPage.Navigation.NavigationStack;
            foreach (var child in children.Where(c => c != null).ToList())
                foreach (var inner in Tree(child))
                    yield return inner;
        }

        /// <summary>The page that shows: a menu's detail, a NavigationPage's current page.</summary>
        public static Page Leaf(Page page)
        {
            if (page is FlyoutPage menu)
                return Leaf(menu.Detail);
            if (page is NavigationPage navigationPage)
                return Leaf(navigationPage.CurrentPage);
            return page;
        }

        private static void Each<T>(IEnumerable<Page> pages, Action<T> action)
        {
            foreach (var page in pages.ToList())
            {
                if (page is T aware)
                    action(aware);
                if (page.BindingContext is T model)
                    action(model);
            }
        }
    }
}
