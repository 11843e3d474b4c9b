// Stand-in (a replacement written for this build) for the maker's Core MVVM base types (not to be
// had here).
using System;
using System.ComponentModel;
using Torrarex.Win10.Core.Input;
using Torrarex.Win10.Core.Navigation;

namespace Torrarex.Win10.Core.Mvvm
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Drops every subscriber, so the view can let the model go.
        /// </summary>
        public virtual void Cleanup()
        {
            PropertyChanged = null;
        }
    }

    /// <summary>
    /// A view model of a page: the host's back key runs GoBack.
    /// </summary>
    public class NavigationAwareViewModelBase : ViewModelBase
    {
        private readonly KeyboardProcessor _keyboardProcessor;

        public INavigationManager NavigationManager { get; }

        public NavigationAwareViewModelBase(INavigationManager navigationManager, KeyboardProcessor keyboardProcessor)
        {
            NavigationManager = navigationManager;
            _keyboardProcessor = keyboardProcessor;
            _keyboardProcessor.BackPressed += OnBackPressed;
        }

        protected virtual void GoBack()
        {
            NavigationManager.GoBack(null);
        }

        public override void Cleanup()
        {
            _keyboardProcessor.BackPressed -= OnBackPressed;
            base.Cleanup();
        }

        private void OnBackPressed(object sender, EventArgs e)
        {
            GoBack();
        }
    }

    /// <summary>
    /// A tile's view model.
    /// </summary>
    public class TileDataItem : ViewModelBase
    {
        public void Clear()
        {
            Cleanup();
        }
    }
}
