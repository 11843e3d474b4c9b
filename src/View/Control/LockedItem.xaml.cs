namespace Torrarex.Win10.StarClub.View.Control
{
    /// <summary>
    /// The lock over a locked pack tile on the packs screen: its unlockSprite plays when the pack
    /// is unlocked, then the lock fades out.
    /// </summary>
    public sealed partial class LockedItem
    {
        public LockedItem()
        {
            InitializeComponent();
        }

        public void StartFadeOut()
        {
            FadeOut.Begin();
        }
    }
}
