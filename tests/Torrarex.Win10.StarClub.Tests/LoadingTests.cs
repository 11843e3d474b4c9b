/*
 * Exercises the worlds settings service of a Club fixture against files written into its storage:
 * loading the catalogue, choosing a world and a pack, resolving icon paths and dropping entries
 * that lack critical members. Each test builds its own Club in a using declaration, so the fixture
 * is disposed when the test ends. Tests that need different data call club.Write before the load.
 * Failures surface as strings in club.Dialogs, and club.Answer supplies each dialog's result,
 * which tests use to drive retries or to keep a load open while a second caller arrives.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torrarex.Win10.StarClub.Models;
using Torrarex.Win10.StarClub.Service;
using Torrarex.Win10.StarClub.Tests.Helpers;
using Xunit;

namespace Torrarex.Win10.StarClub.Tests
{
    /// <summary>
    /// Loading the catalogue, a world, a pack and the icons from the host's storage.
    /// </summary>
    public class LoadingTests
    {
        [Fact]
        public async Task LoadWorldsSettings_ReadsTheCatalogueOrderedByPrice()
        {
            using var club = new Club();
            var settings = club.Manager.WorldsSettingsService;

            // false leaves the error dialog enabled, so the empty Dialogs check at the end proves
            // that nothing failed.
            await settings.LoadWorldsSettings(false);

            Assert.True(settings.IsWorldsSettingsLoaded);
            // Expected order is by price of unlocking; animals is free, and the collections tests
            // show that ocean costs 8 stars.
            Assert.Equal(new[] { "animals", "ocean", "space" }, settings.WorldsSettings.WorldsList.Select(w => w.Id));
            // Two priority entries, matching the two groups, Nature and Sky, that the collections
            // screen builds.
            Assert.Equal(2, settings.WorldsSettings.CollectionGroupPriorityTableList.Count);
            Assert.Empty(club.Dialogs);
        }

        [Fact]
        public async Task LoadWorldsSettings_MissingCatalogue_AsksTheDialogThenEndsEmpty()
        {
            // withData: false leaves storage empty, so the catalogue cannot be found.
            using var club = new Club(withData: false);
            var settings = club.Manager.WorldsSettingsService;

            await settings.LoadWorldsSettings(false);

            // The message joins the folder and the file name with a backslash, although club.Write
            // is given forward slashes.
            Assert.Equal("Something went wrong: Resource 103/101/Worlds\\Worlds.js is not in the storage", Assert.Single(club.Dialogs));
            Assert.Empty(settings.WorldsSettings.WorldsList);
            // A failed load still ends with the loaded flag set and the loading flag cleared,
            // leaving an empty list.
            Assert.True(settings.IsWorldsSettingsLoaded);
            Assert.False(settings.IsWorldsSettingsLoading);
        }

        [Fact]
        public async Task LoadWorldsSettings_SilentOrUnreadable_FailsWithoutADialog()
        {
            using var club = new Club();
            // Malformed JSON over an existing file makes the parse fail, not the file lookup.
            club.Write("103/101/Worlds/Worlds.js", "{ not json");

            // true suppresses the dialog, which the empty Dialogs list confirms.
            await club.Manager.WorldsSettingsService.LoadWorldsSettings(true);

            Assert.Empty(club.Dialogs);
            Assert.Empty(club.Manager.WorldsSettingsService.WorldsSettings.WorldsList);
        }

        [Fact]
        public async Task LoadWorldsSettings_SecondCallerWaitsForTheRunningLoad_WhichARetryFinishes()
        {
            using var club = new Club(withData: false);
            var retry = new TaskCompletionSource<bool>();
            // The dialog's answer stays pending until retry completes, which keeps the first load
            // running.
            club.Answer = () => retry.Task;
            var settings = club.Manager.WorldsSettingsService;

            var first = settings.LoadWorldsSettings(false);
            // Both calls start before anything is awaited, so the second finds a load in progress
            // and must wait on it rather than start its own.
            var second = settings.LoadWorldsSettings(false);
            Assert.True(settings.IsWorldsSettingsLoading);
            Assert.False(second.IsCompleted);

            // The file is written before the answer of true, so the retry that this answer
            // triggers finds it.
            club.Write("103/101/Worlds/Worlds.js", Club.Catalogue);
            retry.SetResult(true);
            await Task.WhenAll(first, second);

            // One dialog shows that the second caller ran no load of its own; the three worlds
            // come from the retried read.
            Assert.Single(club.Dialogs);
            Assert.Equal(3, settings.WorldsSettings.WorldsList.Count);
        }

        [Fact]
        public async Task LoadWorldsSettings_ALoadThatThrows_EndsTheWaitOfTheSecondCallerToo()
        {
            using var club = new Club(withData: false);
            var dialog = new TaskCompletionSource<bool>();
            club.Answer = () => dialog.Task;
            var settings = club.Manager.WorldsSettingsService;

            var first = settings.LoadWorldsSettings(false);
            var second = settings.LoadWorldsSettings(false);
            // Faulting the dialog task makes the first load throw that same exception to its
            // caller.
            dialog.SetException(new UnauthorizedAccessException("another dialog is open"));

            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => first);
            // WhenAny returns whichever task finishes first, so the second caller must finish
            // within five seconds instead of hanging on a load that threw.
            Assert.Same(second, await Task.WhenAny(second, Task.Delay(5000)));
            // Unlike the missing-file case, a load that throws leaves the loaded flag false.
            Assert.False(settings.IsWorldsSettingsLoaded);
        }

        [Fact]
        public async Task SetActiveWorld_ReadsTheWorldFileWithPacksOrderedByPrice()
        {
            using var club = new Club();
            var settings = club.Manager.WorldsSettingsService;

            // 201 is the world id; the tests write this world's file to
            // 103/201/Animals/Animals.js.
            await settings.SetActiveWorld(201, "Animals.js");

            Assert.Equal("Animals", settings.ActiveWorld.Name);
            Assert.Equal(new[] { "farm", "jungle" }, settings.ActiveWorld.Packs.Select(p => p.Id));
            Assert.Equal(new[] { "farm-1", "farm-2", "farm-3" }, settings.ActiveWorld.Packs[0].Challenges.Select(c => c.Id));
        }

        [Fact]
        public async Task SetActiveWorld_WorldLackingACriticalMember_SendsThePlayerToTheMainPage()
        {
            using var club = new Club();
            // Removing the WorldId member leaves the world without a critical member.
            club.Write("103/201/Animals/Animals.js", Club.Animals.Replace("\"WorldId\": 201,", ""));

            await club.Manager.WorldsSettingsService.SetActiveWorld(201, "Animals.js");

            // The failure path shows one dialog naming the member, opens the main page once, sends
            // one Home request and sets IsErrorAndExitMainMenu.
            Assert.Contains("misses WorldId", Assert.Single(club.Dialogs));
            Assert.IsType<MainPage>(Assert.Single(club.Pages));
            Assert.Equal(NavigationTarget.Home, Assert.Single(club.Requests));
            Assert.True(club.Manager.Navigation.IsErrorAndExitMainMenu);
        }

        [Fact]
        public async Task SetActiveWorldBySettings_PicksTheWorldFromTheCatalogue()
        {
            using var club = new Club();
            // SetActiveWorldBySettings finds the world in the loaded catalogue, so the catalogue
            // has to be loaded first.
            await club.Manager.WorldsSettingsService.LoadWorldsSettings(false);

            club.Manager.WorldsSettingsService.SetActiveWorldBySettings("Ocean.js");

            // Ocean.js resolves to world id 202, the same pair that the collections screen
            // navigates to.
            Assert.Equal(202, club.Manager.WorldsSettingsService.ActiveWorld.WorldId);
        }

        [Fact]
        public async Task SetActivePack_RaisesPackSelectedWithTheChallengeData()
        {
            using var club = new Club();
            var selected = new List<ChallengeData>();
            // The assertions follow SetActivePack without an await, so the event must be raised
            // before the call returns.
            club.Manager.PackSelected += (sender, e) => selected.AddRange(e.Challenges);
            await club.Manager.WorldsSettingsService.SetActiveWorld(201, "Animals.js");

            club.Manager.WorldsSettingsService.SetActivePack("farm");

            Assert.Equal("farm", club.Manager.WorldsSettingsService.ActivePack.Id);
            // The event carries the host challenge data, deal-101 to deal-103 with difficulties 1
            // to 3, not the pack's own farm-1 to farm-3 ids.
            Assert.Equal(new[] { "deal-101", "deal-102", "deal-103" }, selected.Select(c => c.Id));
            Assert.Equal(new[] { 1, 2, 3 }, selected.Select(c => c.Difficulty));
        }

        [Fact]
        public async Task GetIconPath_GivesTheStorageReferenceOrTheGreyDefault()
        {
            using var club = new Club();
            var settings = club.Manager.WorldsSettingsService;
            await settings.LoadWorldsSettings(false);
            await settings.SetActiveWorld(201, "Animals.js");
            var animals = settings.WorldsSettings.WorldsList.First(w => w.Id == "animals");

            // The world icon resolves under the catalogue folder 103/101/Worlds, the farm icon
            // under the world folder 103/201/Animals, and jungle gets the packaged grey asset
            // instead of a storage path.
            var worldIcon = await settings.GetIconPath(animals);
            var packIcon = await settings.GetIconPath(settings.ActiveWorld, settings.ActiveWorld.Packs[0]);
            var defaultIcon = await settings.GetIconPath(settings.ActiveWorld, settings.ActiveWorld.Packs[1]);

            Assert.EndsWith(Path.Combine("103", "101", "Worlds", "animals.png"), worldIcon);
            Assert.EndsWith(Path.Combine("103", "201", "Animals", "farm.png"), packIcon);
            Assert.Equal("ms-appx:///Torrarex.Win10.StarClub/Assets/collection_grey.png", defaultIcon);
            Assert.Empty(club.Dialogs);
        }

        [Fact]
        public async Task GetIconPath_MissingImage_GoesThroughTheRetryDialog()
        {
            using var club = new Club();
            var retries = 0;
            // retries is post-incremented, so the first dialog answers true (retry) and the second
            // false.
            club.Answer = () => Task.FromResult(retries++ == 0);
            await club.Manager.WorldsSettingsService.LoadWorldsSettings(false);
            var animals = club.Manager.WorldsSettingsService.WorldsSettings.WorldsList.First(w => w.Id == "animals");
            // Pointing the world at an image that is not stored forces the lookup to fail.
            animals.ImgPath = "missing.png";

            var icon = await club.Manager.WorldsSettingsService.GetIconPath(animals);

            // One retry that fails again, then a refusal, leaves a null path after two dialogs.
            Assert.Null(icon);
            Assert.Equal(2, club.Dialogs.Count);
        }

        [Fact]
        public async Task Validation_FiltersEntriesMissingACriticalMember_AndReportsTheOthers()
        {
            using var club = new Club();
            // Ocean loses its Name in the catalogue; in the world file jungle loses its Name and
            // farm keeps only its ID.
            club.Write("103/101/Worlds/Worlds.js", Club.Catalogue.Replace("\"Name\": \"Ocean\",", ""));
            club.Write("103/201/Animals/Animals.js", Club.Animals
                .Replace("\"Name\": \"Jungle\",", "")
                .Replace("\"ID\": \"farm\", \"Name\": \"Farm\", \"DigitNamePack\": \"1\", \"ImgPath\": \"farm.png\", \"PriceOfUnlocking\": 0,", "\"ID\": \"farm\","));
            // Gaps in members that are not critical are reported through Trace, so a listener
            // captures them in a StringWriter.
            var trace = new StringWriter();
            var listener = new TextWriterTraceListener(trace);
            Trace.Listeners.Add(listener);
            try
            {
                var settings = club.Manager.WorldsSettingsService;
                await settings.LoadWorldsSettings(false);
                await settings.SetActiveWorld(201, "Animals.js");

                // Ocean is filtered out of WorldsList, yet PMWorldsListList still holds all three
                // raw entries.
                Assert.Equal(new[] { "animals", "space" }, settings.WorldsSettings.WorldsList.Select(w => w.Id));
                Assert.Equal(3, settings.WorldsSettings.PMWorldsListList.Count);
                // Farm, stripped down to its ID, is dropped; jungle, lacking only Name, is kept
                // with a null Name and a trace line.
                var jungle = Assert.Single(settings.ActiveWorld.Packs);
                Assert.Null(jungle.Name);
                Assert.Equal(2, settings.ActiveWorld.PMPacks.Count);
                Assert.Empty(club.Dialogs);
                // Flush so that buffered trace output reaches the writer before it is read.
                listener.Flush();
                Assert.Contains("Pack (PackId jungle) misses Name", trace.ToString());
            }
            finally
            {
                // Trace.Listeners is process-wide, so the listener is removed even when an
                // assertion fails, and other tests do not write into it.
                Trace.Listeners.Remove(listener);
            }
        }

        [Fact]
        public async Task Validation_DropsChallengesMissingACriticalMember()
        {
            using var club = new Club();
            // Only farm-2 loses its PriceOfUnlocking member.
            club.Write("103/201/Animals/Animals.js", Club.Animals.Replace("\"ID\": \"farm-2\", \"PriceOfUnlocking\": 0,", "\"ID\": \"farm-2\","));
            var settings = club.Manager.WorldsSettingsService;

            await settings.SetActiveWorld(201, "Animals.js");

            // The challenge without a price is dropped from Challenges, while PMChallenges keeps
            // all three raw entries.
            Assert.Equal(new[] { "farm-1", "farm-3" }, settings.ActiveWorld.Packs[0].Challenges.Select(c => c.Id));
            Assert.Equal(3, settings.ActiveWorld.Packs[0].PMChallenges.Count);
        }
    }
}
