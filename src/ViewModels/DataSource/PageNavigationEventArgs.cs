/*
 * Event arguments for page navigation: an empty base type plus two subclasses. One carries a
 * world's id and name, the other a pack id, and each value is set only by its constructor.
 */
using System;

namespace Torrarex.Win10.StarClub.ViewModels.DataSource
{
    public class PageNavigationEventArgs : EventArgs
    {
        public PageNavigationEventArgs()
        { }
    }

    public class PackPageNavigationEventArgs : PageNavigationEventArgs
    {
        public int WorldId { get; private set; }

        public string WorldName { get; private set; }

        public PackPageNavigationEventArgs(int worldId, string worldName)
        {
            WorldId = worldId;
            WorldName = worldName;
        }
    }

    public class ChallengePageNavigationEventArgs : PageNavigationEventArgs
    {
        public string PackId { get; private set; }

        public ChallengePageNavigationEventArgs(string packId)
        {
            PackId = packId;
        }
    }
}
