// Stand-in (a replacement written for this build) for the maker's Core keyboard processor (not to
// be had here): the host reports its back key through it.
using System;

namespace Torrarex.Win10.Core.Input
{
    public class KeyboardProcessor
    {
        public event EventHandler BackPressed;

        /// <summary>
        /// Called by the host when the player presses its back key.
        /// </summary>
        public void PressBack()
        {
            BackPressed?.Invoke(this, EventArgs.Empty);
        }
    }
}
