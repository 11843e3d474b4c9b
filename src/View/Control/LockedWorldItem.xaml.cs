namespace Torrarex.Win10.StarClub.View.Control
{
    /// <summary>
    /// The lock over a locked world tile on the collections screen: its unlockSprite plays when
    /// the world is unlocked, then the lock fades out.
    /// </summary>
    public sealed partial class LockedWorldItem
    {
        public LockedWorldItem()
        {
            InitializeComponent();
        }

        public void StartFadeOut()
        {
            FadeOut.Begin();
        }
    }
}
