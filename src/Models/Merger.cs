/*
 * Combines a local and a global UserProgress into a new one. FUE keys are united; worlds, then
 * packs, then challenges are matched by Id, and items found on only one side are appended as they
 * are. MergeWorld and MergePacks change and return existing input objects (the global world, the
 * local pack), so the inputs are altered by a merge.
 */
using System.Collections.Generic;
using System.Linq;
using Torrarex.Win10.StarClub.Helpers;

namespace Torrarex.Win10.StarClub.Models
{
	public static class Merger
	{
		public static UserProgress Merge(UserProgress localProgress, UserProgress globalProgress)
		{
			return new UserProgress
			{
				FueShowed = MergeFueShowed(localProgress.FueShowed, globalProgress.FueShowed),
				Worlds = MergeWorlds(localProgress.Worlds, globalProgress.Worlds)
			};
		}

		private static SortedSet<string> MergeFueShowed(IEnumerable<string> localProgress, IEnumerable<string> globalProgress)
		{
			var userFueShowed = new SortedSet<string>();
			// A null set on either side is skipped, and the SortedSet drops keys present on both
			// sides.
			if (globalProgress != null)
				userFueShowed.UnionWith(globalProgress);

			if (localProgress != null)
				userFueShowed.UnionWith(localProgress);

			return userFueShowed;
		}

		private static List<UserWorldProgress> MergeWorlds(List<UserWorldProgress> localProgress, List<UserWorldProgress> globalProgress)
		{
			var worlds = new List<UserWorldProgress>();
			// Throws if either world list is null; unlike MergeFueShowed, there is no null check
			// here.
			foreach (var world in localProgress)
			{
				// Only the first global world with a matching Id is used.
				var globalWorld = globalProgress.FirstOrDefault(w => w.Id == world.Id);
				if (globalWorld != null)
				{
					var mergedWorld = MergeWorld(globalWorld, world);
					worlds.Add(mergedWorld);
				}
				else
				{
					worlds.Add(world);
				}
			}
			// Adds global worlds whose Id is not already in the result; a world merged above is
			// not added again.
			foreach (var userWorldProgress in globalProgress)
			{
				if (worlds.FirstOrDefault(w => w.Id == userWorldProgress.Id) == null)
				{
					worlds.Add(userWorldProgress);
				}
			}
			return worlds;
		}

		private static UserWorldProgress MergeWorld(UserWorldProgress globalWorld, UserWorldProgress localWorld)
		{
			// If both sides already agree on a finished state, the local world is returned
			// unchanged and no pack merge happens.
			if (globalWorld.State == localWorld.State && globalWorld.State != Helpers.State.NotCompleted)
				return localWorld;

			var mergedPacks = new List<UserPackProgress>();
			foreach (var pack in localWorld.Packs)
			{
				var globalPack = globalWorld.Packs.FirstOrDefault(p => p.Id == pack.Id);
				if (globalPack != null)
				{
					// Argument order matters: MergePacks takes the local pack first.
					var mergedPack = MergePacks(pack, globalPack);
					mergedPacks.Add(mergedPack);
				}
				else
				{
					mergedPacks.Add(pack);
				}
			}
			foreach (var userPackProgress in globalWorld.Packs)
			{
				if (mergedPacks.FirstOrDefault(p => p.Id == userPackProgress.Id) == null)
				{
					mergedPacks.Add(userPackProgress);
				}
			}
			globalWorld.Packs = mergedPacks;
			// A pack counts as done in any state other than NotCompleted. For example, if
			// PacksCount is 3 and all 3 merged packs are done, the world becomes Completed when
			// either side was Completed, and CompletedWithOutAnimation otherwise.
			var completedCountInWorld = globalWorld.Packs.Count(p => p.State != State.NotCompleted);
			if (globalWorld.PacksCount == completedCountInWorld)
			{
				if (globalWorld.State == State.Completed || localWorld.State == State.Completed)
					globalWorld.State = State.Completed;
				else globalWorld.State = State.CompletedWithOutAnimation;
			}
			return globalWorld;
		}

		private static UserPackProgress MergePacks(UserPackProgress localPack, UserPackProgress globalPack)
		{
			// The mirror of the world check, except that here the global pack is returned.
			if (localPack.State == globalPack.State && localPack.State != Helpers.State.NotCompleted)
				return globalPack;

			// Copies each finished global state onto the matching local challenge, but only where
			// the local challenge is still NotCompleted, so a finished local state is never
			// overwritten.
			foreach (var challenge in globalPack.Challenges.FindAll(ch => ch.State != State.NotCompleted))
			{
				var localChallenge = localPack.Challenges.FirstOrDefault(ch => ch.Id == challenge.Id && ch.State == State.NotCompleted);
				if (localChallenge != null)
				{
					localChallenge.State = challenge.State;
				}
			}
			var completedCountInPack = localPack.Challenges.Count(ch => ch.State != State.NotCompleted);
			if (localPack.ChallengesCount == completedCountInPack)
			{
				if (localPack.State == State.Completed || globalPack.State == State.Completed)
					localPack.State = State.Completed;
				else localPack.State = State.CompletedWithOutAnimation;
			}

			foreach (var localChallenge in localPack.Challenges)
			{
				var globalChallenge = globalPack.Challenges.Find(challenge => challenge.Id == localChallenge.Id);
				if (globalChallenge != null)
				{
					// Keeps the higher count on each side. For example, 2 local wins and 5 global
					// wins give 5, while 4 local losses and 1 global loss stay 4.
					if (globalChallenge.WinCount > localChallenge.WinCount)
						localChallenge.WinCount = globalChallenge.WinCount;
					if (globalChallenge.LoseCount > localChallenge.LoseCount)
						localChallenge.LoseCount = globalChallenge.LoseCount;
				}
			}

			return localPack;
		}
	}	
}
