// Stand-in for Rg.Plugins.Popup (not served here): a popup page and one popup stack shown over
// the current page. The page beneath gets no Disappearing, as on a phone; the popup itself gets
// Appearing and Disappearing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> _pilha = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _pilha;

        /// <summary>Raised after a popup is shown, so the phone can enable it on screen.</summary>
        public event Action<PopupPage> Pushed;

        public Task PushAsync(PopupPage page)
        {
            _pilha.Add(page);
            Pushed?.Invoke(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync()
        {
            return _pilha.Count == 0 ? Task.CompletedTask : RemovePageAsync(_pilha[_pilha.Count - 1]);
        }

        public async Task PopAllAsync()
        {
            while (_pilha.Count > 0)
                await PopAsync();
        }

        public Task RemovePageAsync(PopupPage page)
        {
            if (_pilha.Remove(page))
                page.SendDisappearing();
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            return PopupNavigation.Instance.PushAsync(page);
        }

        public static Task PopPopupAsync(this INavigation navigation, bool animate = true)
        {
            return PopupNavigation.Instance.PopAsync();
        }

        public static Task PopAllPopupAsync(this INavigation navigation, bool animate = true)
        {
            return PopupNavigation.Instance.PopAllAsync();
        }
    }
}
