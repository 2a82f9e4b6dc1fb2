// Stand-in for Rg.Plugins.Popup's PopupNavigation: a stack of popups over the current page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        event EventHandler Changed;

        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Contracts;

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

        class PopupNavigationImpl : IPopupNavigation
        {
            readonly List<PopupPage> stack = new List<PopupPage>();

            /// <summary>
            /// The pages on their way out, with the task that ends when each has gone.
            /// </summary>
            readonly Dictionary<PopupPage, Task> leaving = new Dictionary<PopupPage, Task>();

            /// <summary>
            /// Raised after every push or pop, so the host can show the popup on top.
            /// </summary>
            public event EventHandler Changed;

            public IReadOnlyList<PopupPage> PopupStack
            {
                get { lock (stack) return stack.ToList(); }
            }

            public Task PushAsync(PopupPage page, bool animate = true)
            {
                lock (stack)
                {
                    if (stack.Contains(page))
                        throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                    stack.Add(page);
                }
                page.Parent = Application.Current;
                Changed?.Invoke(this, EventArgs.Empty);
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                PopupPage page;
                lock (stack)
                {
                    if (stack.Count == 0)
                        throw new IndexOutOfRangeException("No Page in PopupStack");
                    page = stack[stack.Count - 1];
                }
                return RemovePageAsync(page, animate);
            }

            public async Task PopAllAsync(bool animate = true)
            {
                foreach (var page in PopupStack.Reverse())
                    await RemovePageAsync(page, animate);
            }

            /// <summary>
            /// A popup closes with an animation: it stays on the stack (and on top) until a later
            /// turn of the UI thread. Removing a page that is already closing waits for that same
            /// closing, so a page popped by its own button and by the code it answered goes once.
            /// </summary>
            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                var gone = new TaskCompletionSource<bool>();
                lock (stack)
                {
                    if (!stack.Contains(page))
                        throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
                    if (leaving.TryGetValue(page, out var closing))
                        return closing;
                    leaving[page] = gone.Task;
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    lock (stack)
                    {
                        stack.Remove(page);
                        leaving.Remove(page);
                    }
                    Changed?.Invoke(this, EventArgs.Empty);
                    page.Parent = null;
                    gone.SetResult(true);
                });
                return gone.Task;
            }
        }
    }
}
