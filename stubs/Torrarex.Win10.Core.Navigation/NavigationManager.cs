// Stand-in (a replacement written for this build) for the maker's Core navigation (not to be had
// here): there is no frame, so navigating creates the page object and reports it.
using System;
using System.Collections.Generic;

namespace Torrarex.Win10.Core.Navigation
{
    public class NavigatedEventArgs : EventArgs
    {
        /// <summary>
        /// The page navigated to.
        /// </summary>
        public object Target { get; }

        public NavigatedEventArgs(object target)
        {
            Target = target;
        }
    }

    public interface INavigationManager
    {
        event EventHandler<NavigatedEventArgs> Navigated;
        void Navigate(Type pageType);
        /// <summary>
        /// Goes back to the last page of the given type, or one page back when it is null.
        /// </summary>
        void GoBack(Type pageType);
    }

    public class NavigationManager : INavigationManager
    {
        private readonly List<Type> _history = new List<Type>();

        public event EventHandler<NavigatedEventArgs> Navigated;

        public void Navigate(Type pageType)
        {
            _history.Add(pageType);
            Show(pageType);
        }

        public void GoBack(Type pageType)
        {
            var index = pageType == null ? _history.Count - 2 : _history.LastIndexOf(pageType);
            if (index < 0)
            {
                if (pageType != null)
                {
                    Navigate(pageType);
                }
                return;
            }
            _history.RemoveRange(index + 1, _history.Count - index - 1);
            Show(_history[index]);
        }

        private void Show(Type pageType)
        {
            Navigated?.Invoke(this, new NavigatedEventArgs(Activator.CreateInstance(pageType)));
        }
    }
}
