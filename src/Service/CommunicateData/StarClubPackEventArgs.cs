/*
 * Event payload that carries a list of ChallengeData.
 */
using System;
using System.Collections.Generic;
using Torrarex.Win10.StarClub.Models;

namespace Torrarex.Win10.StarClub.Service.CommunicateData
{
	public class StarClubPackEventArgs : EventArgs
	{
		public List<ChallengeData> Challenges { get; }

		public StarClubPackEventArgs(List<ChallengeData> challenges)
		{
			// Stores the caller's list itself, with no copy and no null check.
			Challenges = challenges;
		}
	}
}
