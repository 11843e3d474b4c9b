/*
 * Immutable event payload that carries a challenge, two callbacks that take a ChallengeState, and
 * the theme key, collection name and pack name. All properties are get-only and set once in the
 * constructor.
 */
using System;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.Models;

namespace Torrarex.Win10.StarClub.Service.CommunicateData
{
    public class StarClubChallengeEventArgs : EventArgs
    {
		public Torrarex.Win10.StarClub.Models.StarClubChallenge Challenge { get; }
        public Action<ChallengeState> FinishedChallengeAction { get; }
        public Action<ChallengeState> ReplayChallangeAction { get; }
        public string ThemeKey { get; }
        public string CollectionName { get; }
        public string PackName { get; }

        /// <summary>
        /// Stores each argument as given, with no null checks, so a null callback is only
        /// discovered when the receiver invokes it.
        /// </summary>
        public StarClubChallengeEventArgs(StarClubChallenge challenge, Action<ChallengeState> finishedChallengeAction,
            Action<ChallengeState> replayChallangeAction, string themeKey, string collectionName, string packName)
        {
            PackName = packName;
            CollectionName = collectionName;
            ThemeKey = themeKey;
            ReplayChallangeAction = replayChallangeAction;
            FinishedChallengeAction = finishedChallengeAction;
            Challenge = challenge;
        }
    }
}
