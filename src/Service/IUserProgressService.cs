/*
 * Tracks the player's progress over worlds, packs and challenges. Queries report whether
 * collections are opened or locked, completion counts at each level, star totals, the completion
 * rate and total plays; updates record progress for a challenge outcome, a pack or a world.
 * Loading and saving are asynchronous, with separate saves for world and pack progress, and
 * UserDataUpdated signals changes. It also stores which first-use hints were shown and
 * per-challenge progress.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.Models;

namespace Torrarex.Win10.StarClub.Service
{
	/// <summary>
	/// Service provides data about user progress.
	/// </summary>
	public interface IUserProgressService
	{
		bool IsCollectionOpened(World world);
		bool IsCollectionOpened(World world, Pack pack);
		bool IsChallengeCompleted(string worldId, string packId, string challengeId);

		int GetComplitedWorldsCount();
		int GetComplitedPacksCount();
		int GetComplitedPacksCount(string worldId);
		int GetComplitedChallengesCount();
		int GetUnlockedByUserWorldsCount();
		int GetUnlockedByUserPacksCount();
		int GetStarsProgress();
		int GetStarsProgress(string worldId);
		int GetStarsInPack(string worldId, Pack pack);

		bool IsWorldLock(World world);
		bool IsWorldCanBeUnlocked(World world);
		bool IsPackCanBeUnlocked(Pack pack);

		/// <summary>
		/// Three overloads record progress at challenge, pack and world level; only the challenge
		/// overload receives a ChallengeState outcome.
		/// </summary>
		void UpdateUserProgress(string worldId, string packId, StarClubChallenge challenge, ChallengeState challengeResult);
		void UpdateUserProgress(string worldId, Pack pack);
		void UpdateUserProgress(World world);

		float GetChallengesComplitionRate();
		int GetTotalPlayed();
		event System.EventHandler<bool> UserDataUpdated;
		Task Load();
		Task LoadIfEmpty();
		Task Save();
		Task SaveWorldUserProgress();
		Task SavePackUserProgress(Pack activePack);
		/// <summary>
		/// Returns a State value, which distinguishes completion shown with animation from
		/// completion without it.
		/// </summary>
		State GetPackState(string worldId, string packId);
		State GetWorldState(string worldId);
		Task UpdatePackAnimatedCrownsState(string worldId);
		Task UpdateWorldAnimatedCrownsState();
		bool IsFueShown(string fueName);
		Task SetFueIsShown(string fueName);
		/// <summary>
		/// Picks the first locked entry from the given sequence of worlds.
		/// </summary>
		World GetFirstLockedWord(IEnumerable<World> worlds);

		UserChallengeProgress GetUserChallengeProgress(string worldId, string packId, string challengeId);
		void UpdateUserProgressStateOnStart(string worldId, string packId, StarClubChallenge challenge);
	}
}
