/*
 * Drives the user progress service through a Club fixture. club.Play records a result, Save writes
 * it, and a manager from club.Build reads it back over the same storage, so only saved progress
 * reaches that manager. Tests cover what survives a save and a load, how star and completion
 * totals are derived, and how pack and world states move from NotCompleted through
 * CompletedWithOutAnimation to Completed once the crown states are updated. They also cover how
 * star totals allow worlds and packs to be unlocked, how copies from two devices merge, and how
 * the last page is stored.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.Models;
using Torrarex.Win10.StarClub.Tests.Helpers;
using Xunit;

namespace Torrarex.Win10.StarClub.Tests
{
    /// <summary>
    /// The player's progress: results, stars, unlocking, the cloud copy and the last page.
    /// </summary>
    public class ProgressTests
    {
        [Fact]
        public async Task LoadAndSave_KeepProgressAcrossManagers_AndReportEachUpdate()
        {
            using var club = new Club();
            await club.EnterPack("farm");
            club.Play("farm-1");
            var updates = new List<bool>();
            // The handler's argument is true for the update raised by Save and false for the one
            // raised by Load, as the expected sequence shows.
            club.Manager.UserProgressService.UserDataUpdated += (sender, afterSave) => updates.Add(afterSave);
            await club.Manager.UserProgressService.Save();

            // A fresh manager over the same storage, so only the saved progress reaches it.
            var second = club.Build();
            second.UserProgressService.UserDataUpdated += (sender, afterSave) => updates.Add(afterSave);
            await second.UserProgressService.Load();

            Assert.Equal(new[] { true, false }, updates);
            Assert.True(second.UserProgressService.IsChallengeCompleted("animals", "farm", "farm-1"));
            Assert.False(second.UserProgressService.IsChallengeCompleted("animals", "farm", "farm-2"));
            // One star, from farm-1's difficulty of 1.
            Assert.Equal(1, second.UserProgressService.GetStarsProgress());
        }

        [Fact]
        public async Task Load_AFileInUse_FailsAndKeepsTheSavedProgress()
        {
            using var club = new Club();
            await club.EnterPack("farm");
            club.Play("farm-1");
            await club.Manager.UserProgressService.Save();
            var second = club.Build();

            // While the progress file is held open, Load throws IOException; after the lock is
            // released, a second Load on the same manager succeeds and the saved result is intact.
            using (club.LockProgress(Constants.UserProgressFilename + Constants.ArkArchiveExtention))
            {
                await Assert.ThrowsAsync<IOException>(() => second.UserProgressService.Load());
            }
            await second.UserProgressService.Load();

            Assert.True(second.UserProgressService.IsChallengeCompleted("animals", "farm", "farm-1"));
        }

        [Fact]
        public async Task UpdateUserProgress_CountsResults_AndPromotesPackAndWorldUntilTheCrownsAreShown()
        {
            using var club = new Club();
            var progress = club.Manager.UserProgressService;
            await club.EnterPack("farm");
            // farm-1 is lost once and then won, which gives 1 win and 1 loss.
            club.Play("farm-1", ChallengeState.Failed);
            club.Play("farm-1");
            club.Play("farm-2");
            club.Play("farm-3");
            await progress.Save();

            var farm1 = progress.GetUserChallengeProgress("animals", "farm", "farm-1");
            Assert.Equal((1, 1, State.Completed), (farm1.WinCount, farm1.LoseCount, farm1.State));
            // Winning all three challenges sets farm to CompletedWithOutAnimation, the state
            // before its crown is shown; the world stays NotCompleted while jungle is unfinished.
            Assert.Equal(State.CompletedWithOutAnimation, progress.GetPackState("animals", "farm"));
            Assert.Equal(State.NotCompleted, progress.GetWorldState("animals"));

            club.Manager.WorldsSettingsService.SetActivePack("jungle");
            // Jungle's pack progress is saved before its challenges are played.
            await progress.SavePackUserProgress(club.Manager.WorldsSettingsService.ActivePack);
            club.Play("jungle-1");
            club.Play("jungle-2");
            await progress.Save();
            // Once jungle-1 and jungle-2 are won as well, the world also reaches
            // CompletedWithOutAnimation.
            Assert.Equal(State.CompletedWithOutAnimation, progress.GetWorldState("animals"));

            // The pack crowns are updated before the world crown; after both calls every pack of
            // animals and the world itself read Completed.
            await progress.UpdatePackAnimatedCrownsState("animals");
            await progress.UpdateWorldAnimatedCrownsState();
            Assert.Equal(State.Completed, progress.GetPackState("animals", "farm"));
            Assert.Equal(State.Completed, progress.GetPackState("animals", "jungle"));
            Assert.Equal(State.Completed, progress.GetWorldState("animals"));
        }

        [Fact]
        public async Task Load_RepairsAPackAndWorldMarkedDoneWithoutTheirChallenges()
        {
            using var club = new Club();
            // The stored progress claims that farm and animals are Completed, although only farm-1
            // of farm's three challenges is complete; it is written straight to the progress file.
            var pack = new UserPackProgress { Id = "farm", State = State.Completed, ChallengesCount = 3 };
            pack.Challenges.Add(new UserChallengeProgress(new StarClubChallenge { Id = "farm-1", ChallengeData = new ChallengeData(null) { Difficulty = 1, Completed = true } }));
            var world = new UserWorldProgress { Id = "animals", State = State.Completed, PacksCount = 1 };
            world.Packs.Add(pack);
            var stored = new UserProgress();
            stored.Worlds.Add(world);
            await club.WriteProgress(Constants.UserProgressFilename + Constants.ArkArchiveExtention, stored);

            // Load demotes both states to NotCompleted, while farm-1's difficulty still counts for
            // one star.
            await club.Manager.UserProgressService.Load();

            Assert.Equal(State.NotCompleted, club.Manager.UserProgressService.GetPackState("animals", "farm"));
            Assert.Equal(State.NotCompleted, club.Manager.UserProgressService.GetWorldState("animals"));
            Assert.Equal(1, club.Manager.UserProgressService.GetStarsProgress());
        }

        [Fact]
        public async Task CompleteActivePack_CompletesAndSavesEveryChallenge()
        {
            using var club = new Club();
            await club.EnterPack("farm");

            // CompleteActivePack completes and saves every farm challenge, so a fresh manager sees
            // all three after Load.
            await club.Manager.CompleteActivePack();
            var second = club.Build();
            await second.UserProgressService.Load();

            Assert.Equal(3, second.GetCompletedChallengesCount());
            Assert.Equal(1, second.GetCompletedPacksCount());
            // The world stays incomplete because jungle is untouched.
            Assert.Equal(0, second.GetCompletedWorldsCount());
            // 11 stars: difficulties 1 + 2 + 3 plus a 5-star bonus for the finished pack.
            Assert.Equal(11, second.UserProgressService.GetStarsProgress());
        }

        [Fact]
        public async Task StarsAndCounts_AfterALoad_SumDifficultiesAndTheBonusOfFinishedPacks()
        {
            using var club = new Club();
            var progress = club.Manager.UserProgressService;
            var farm = await club.EnterPack("farm");
            club.Play("farm-1");
            club.Play("farm-2");
            club.Play("farm-3");
            club.Manager.WorldsSettingsService.SetActivePack("jungle");
            await progress.SavePackUserProgress(club.Manager.WorldsSettingsService.ActivePack);
            club.Play("jungle-1", ChallengeState.Failed);
            club.Play("jungle-1");
            await progress.Save();

            await progress.Load();

            // The total is 13: farm's 6, its 5-star bonus and jungle-1's 2. The per-world count of
            // 8 leaves out the bonus.
            Assert.Equal(1 + 2 + 3 + 5 + 2, progress.GetStarsProgress());
            Assert.Equal(1 + 2 + 3 + 2, progress.GetStarsProgress("animals"));
            Assert.Equal(0, progress.GetStarsProgress("ocean"));
            // GetStarsInPack sums only farm's difficulties, giving 6.
            Assert.Equal(6, progress.GetStarsInPack("animals", farm));
            Assert.Equal(4, progress.GetComplitedChallengesCount());
            Assert.Equal(1, progress.GetComplitedPacksCount("animals"));
            // 4 completed challenges out of 15, compared to five decimal places.
            Assert.Equal(4f / 15, progress.GetChallengesComplitionRate(), 5);
            // Five plays: four wins plus jungle-1's loss.
            Assert.Equal(5, progress.GetTotalPlayed());
            // Ocean is the first world in catalogue order that is still locked.
            Assert.Equal("ocean", progress.GetFirstLockedWord(club.Manager.WorldsSettingsService.WorldsSettings.WorldsList).Id);
        }

        [Fact]
        public async Task Unlocking_FollowsTheStars_AndUpdateUserProgressOpensWorldsAndPacks()
        {
            using var club = new Club();
            var progress = club.Manager.UserProgressService;
            await club.EnterPack("farm");
            var worlds = club.Manager.WorldsSettingsService.WorldsSettings.WorldsList;
            var (animals, ocean) = (worlds.First(w => w.Id == "animals"), worlds.First(w => w.Id == "ocean"));
            var jungle = club.Manager.WorldsSettingsService.ActiveWorld.Packs.First(p => p.Id == "jungle");

            // At zero stars only the free animals world is open; ocean at 8 and jungle at 6 stars
            // are out of reach.
            Assert.True(progress.IsCollectionOpened(animals));
            Assert.False(progress.IsCollectionOpened(ocean));
            Assert.True(progress.IsWorldLock(ocean));
            Assert.False(progress.IsWorldCanBeUnlocked(ocean));
            Assert.False(progress.IsPackCanBeUnlocked(jungle));

            // Finishing farm and reloading gives 11 stars, enough for both ocean and jungle, but
            // jungle stays closed until the player unlocks it.
            await club.Manager.CompleteActivePack();
            await progress.Load();
            Assert.True(progress.IsWorldCanBeUnlocked(ocean));
            Assert.True(progress.IsPackCanBeUnlocked(jungle));
            Assert.False(progress.IsCollectionOpened(animals, jungle));

            // UpdateUserProgress records an unlock, of a world or of a pack inside a world id;
            // each shows up once in the unlocked-by-user counts.
            progress.UpdateUserProgress(ocean);
            progress.UpdateUserProgress("animals", jungle);
            Assert.True(progress.IsCollectionOpened(ocean));
            Assert.False(progress.IsWorldLock(ocean));
            Assert.True(progress.IsCollectionOpened(animals, jungle));
            Assert.Equal(1, progress.GetUnlockedByUserWorldsCount());
            Assert.Equal(1, progress.GetUnlockedByUserPacksCount());
        }

        [Fact]
        public async Task Merge_AnEmptyLocalCopyTakesTheCloudCopy()
        {
            using var club = new Club();
            await club.EnterPack("farm");
            club.Play("farm-1");
            await club.Manager.UserProgressService.Save();

            // The otherDevice manager starts with an empty local copy, so its Load takes over the
            // copy saved by the first manager.
            var otherDevice = club.Build("otherDevice");
            await otherDevice.UserProgressService.Load();

            Assert.True(otherDevice.UserProgressService.IsChallengeCompleted("animals", "farm", "farm-1"));
            Assert.Equal(1, otherDevice.UserProgressService.GetStarsProgress());
        }

        [Fact]
        public async Task Merge_TwoFullCopiesCombineChallengesCountsAndHints()
        {
            using var club = new Club();
            // Two managers enter farm separately, and each plays and records a hint of its own.
            var otherDevice = club.Build("otherDevice");
            await club.EnterPack("farm");
            var thisDevice = club.Build();
            await club.EnterPack("farm");
            club.Play("farm-1", ChallengeState.Failed);
            club.Play("farm-1", ChallengeState.Failed);
            club.Play("farm-1");
            await thisDevice.UserProgressService.SetFueIsShown("A");
            // Further plays are recorded through otherDevice.
            club.Manager = otherDevice;
            club.Play("farm-1", ChallengeState.Failed);
            club.Play("farm-2");
            await otherDevice.UserProgressService.SetFueIsShown("B");

            // A fresh manager loads and combines the copies written by both devices.
            var merged = club.Build();
            await merged.UserProgressService.Load();

            var progress = merged.UserProgressService;
            Assert.True(progress.IsChallengeCompleted("animals", "farm", "farm-1"));
            Assert.True(progress.IsChallengeCompleted("animals", "farm", "farm-2"));
            // The expected numbers fit taking the larger count per challenge: farm-1's losses of 2
            // and 1 give 2, and farm-1's 3 plays plus farm-2's 1 give 4, not the 5 plays made.
            Assert.Equal(2, progress.GetUserChallengeProgress("animals", "farm", "farm-1").LoseCount);
            Assert.Equal(4, progress.GetTotalPlayed());
            // Hints from both copies survive the merge.
            Assert.True(progress.IsFueShown("A") && progress.IsFueShown("B"));
            // 3 stars: farm-1's 1 plus farm-2's 2.
            Assert.Equal(3, progress.GetStarsProgress());
        }

        [Fact]
        public async Task Statistic_Initialize_RaisesInitializedWithTheTotals()
        {
            using var club = new Club();
            await club.EnterPack("farm");
            await club.Manager.CompleteActivePack();
            // Statistic reads its totals from a fresh manager built after farm was completed.
            var statistic = new Statistic.Statistic(club.Build());
            var raised = 0;
            statistic.Initialized += (sender, e) => raised++;

            statistic.Initialize();

            Assert.Equal(1, raised);
            // 11 stars, 3 challenges, no packs or collections unlocked by the player, and one
            // crown for the finished farm pack.
            Assert.Equal((11, 3, 0, 0, 1), (statistic.TotalStars, statistic.ChallengesCompleted, statistic.PacksUnlocked, statistic.CollectionsUnlocked, statistic.CrownsEarned));
            // 3 completed challenges out of 15.
            Assert.Equal(3f / 15, statistic.CompletionPercent, 5);
        }

        [Fact]
        public async Task SaveLastPack_WritesTheWorldFileAndPack_ResetLastPageEmptiesIt()
        {
            using var club = new Club();
            await club.EnterPack("farm");

            // SaveLastPack stores the active world's file name and the pack id; ResetLastPage then
            // rewrites the file so that its dictionary reads back as null.
            await club.Manager.Navigation.SaveLastPack();
            var saved = await club.ReadProgress<LastPage>(Constants.LastPageFilename);
            await club.Manager.Navigation.ResetLastPage();
            var reset = await club.ReadProgress<LastPage>(Constants.LastPageFilename);

            Assert.Equal("Animals.js", saved.LastPageDictionary["WorldFileName"]);
            Assert.Equal("farm", saved.LastPageDictionary["PackId"]);
            Assert.Null(reset.LastPageDictionary);
        }
    }
}
