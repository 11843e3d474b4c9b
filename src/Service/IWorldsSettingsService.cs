/*
 * Holds the loaded worlds settings and the active world, pack and challenge. Settings load
 * asynchronously, optionally silently, with loaded and loading flags and a WorldDataLoaded event.
 * Active world and pack are chosen by id or name, and icon paths are resolved asynchronously for a
 * world or one of its packs.
 */
using Torrarex.Win10.StarClub.Events;
using Torrarex.Win10.StarClub.Models;
using System;
using System.Threading.Tasks;

namespace Torrarex.Win10.StarClub.Service
{
	public interface IWorldsSettingsService
	{
		Worlds WorldsSettings { get; }

		World ActiveWorld { get; }
		Pack ActivePack { get; }

		StarClubChallenge ActiveChallenge { get; set; }

		bool IsWorldsSettingsLoaded { get; }
		bool IsWorldsSettingsLoading { get; }

        event EventHandler<StarClubDataLoadedEventArgs> WorldDataLoaded;

		Task LoadWorldsSettings(bool silent);
		Task SetActiveWorld(int worldId, string worldName);
		void SetActivePack(string id);
        void SetActiveWorldBySettings(string worldName);
        Task<string> GetIconPath(World world);
		Task<string> GetIconPath(World world, Pack pack);
	}
}
