/*
 * Event argument types: three carry no data, the data-loaded args hold a success flag, and the
 * navigation args hold a target and a parameter.
 */
using Torrarex.Win10.StarClub.Service;
using System;

namespace Torrarex.Win10.StarClub.Events
{   
    public class StarClubChallengeEventArgs : EventArgs
    {
    }
    public class StarClubDataLoadedEventArgs : EventArgs
    {
        /// <summary>
        /// The private setter means the flag is fixed by the constructor and cannot change
        /// afterwards.
        /// </summary>
        public bool Success { get; private set; }

        public StarClubDataLoadedEventArgs(bool success)
        {
            Success = success;
        }
    }
    public class StarClubNavigationEventArgs : EventArgs
    {
        public NavigationTarget Target { get; set; }
        public object Parameter { get; set; }
    }
    public class StarClubProgressEventArgs : EventArgs
    {
    }
    public class StarClubSettingsEventArgs : EventArgs
    {
    }
}
