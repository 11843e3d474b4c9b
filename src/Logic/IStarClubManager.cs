/*
 * Declares the StarClub coordinator's contract: selection events for challenges and packs, the
 * data source, and the services it exposes for navigation, settings, progress, errors and views.
 * It also offers completed-item counts, entering and leaving puzzle mode, ad preparation,
 * completing the active pack, and the page types used for navigation.
 */
using System;
using System.Threading.Tasks;
using Torrarex.Win10.StarClub.Service.CommunicateData;
using Windows.UI.Xaml.Controls;
using Torrarex.Win10.StarClub.Service;

namespace Torrarex.Win10.StarClub.Logic
{
	public interface IStarClubManager
	{
        event EventHandler<StarClubChallengeEventArgs> ChallengeSelected;
		event EventHandler<StarClubPackEventArgs> PackSelected;

		bool IsOnStarClubPage { get; }
		SetupDataSource DataSource { get; set; }

		#region Services

		Navigation Navigation { get; }

		IWorldsSettingsService WorldsSettingsService { get; }
		IUserProgressService UserProgressService { get; }
		ErrorService ErrorService { get; }
		IStarClubViewProvider StarClubViewProvider { get; }

		#endregion

		int GetCompletedPacksCount();
		int GetCompletedWorldsCount();
		int GetCompletedChallengesCount();

		/// <summary>
		/// Two ways to enter puzzle mode, one also loading data; ComeOutFromPuzzleMode is the
		/// matching exit.
		/// </summary>
		Task ComeToPuzzleModeAndLoadData();
		Task ComeToPuzzleMode();
		void ComeOutFromPuzzleMode();

		Task PrepareAds();

		Task CompleteActivePack();

		bool NavigatedFromMode { get; }

		#region Page types

		Type MainPageType { get; }
		Type WorldPageType { get; }
		Type PackPageType { get; set; }

		#endregion
	}
}
