/*
 * Checks the small helpers the screens bind to, each in isolation with fixed inputs: the award
 * animation's path points, the difficulty names, the inverse visibility converter, the pack
 * template selector, StringBuilder.AppendIf and the new collection tile text. No Club or manager
 * is built here.
 */
using System;
using System.Linq;
using System.Text;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.ViewModels;
using Torrarex.Win10.StarClub.ViewModels.DataSource;
using Torrarex.Win10.StarClub.ViewModels.ItemTemplates;
using Windows.Foundation;
using Windows.UI.Xaml;
using Xunit;

namespace Torrarex.Win10.StarClub.Tests
{
    /// <summary>
    /// The small helpers that the screens bind to.
    /// </summary>
    public class HelperTests
    {
        [Fact]
        public void AwardAnimation_Init_PlacesStripesOnACurve_AndStarsStraightOrOffset()
        {
            var stripe = new AwardAnimationViewModel();
            // From (0,0) to (100,100) a stripe gets start (43,43), end (133,148) and two curve
            // points, the first well above the line at y -120.
            stripe.Init(new Point(0, 0), new Point(100, 100), AnimationType.Stripe);
            Assert.Equal((new Point(43, 43), new Point(133, 148)), (stripe.StartPos, stripe.EndPos));
            Assert.Equal((new Point(30, -120), new Point(60, 118)), (stripe.FirstPoint, stripe.SecondPoint));

            var simple = new AwardAnimationViewModel();
            // With the final flag true the earning animation's FirstPoint stays at (0,0), giving a
            // straight path.
            simple.Init(new Point(0, 0), new Point(100, 100), AnimationType.EarningAnimation, true);
            Assert.Equal((new Point(44, 50), new Point(149, 150), new Point(0, 0)), (simple.StartPos, simple.EndPos, simple.FirstPoint));

            var curved = new AwardAnimationViewModel();
            // Unlocking gets yet another pair of start and end points from the same inputs.
            curved.Init(new Point(0, 0), new Point(100, 100), AnimationType.UnlockingAnimation);
            Assert.Equal((new Point(30, 33), new Point(143, 143)), (curved.StartPos, curved.EndPos));
        }

        [Fact]
        public void DifficultyTranslator_NamesEachLevel_AndMediumForAnyOther()
        {
            // Levels 1 to 4 have names; 0 and 5 show that any value outside that range reads as
            // Medium.
            Assert.Equal(new[] { "Medium", "Easy", "Medium", "Hard", "Expert", "Medium" },
                new[] { 0, 1, 2, 3, 4, 5 }.Select(DifficultyTranslator.TranslateDifficulty));
        }

        [Fact]
        public void InverseVisibilityConvertor_SwapsVisibleAndCollapsed()
        {
            var convertor = new InverseVisibilityConvertor();

            Assert.Equal(Visibility.Collapsed, convertor.Convert(Visibility.Visible, typeof(Visibility), null, "en-US"));
            Assert.Equal(Visibility.Visible, convertor.Convert(Visibility.Collapsed, typeof(Visibility), null, "en-US"));
        }

        [Fact]
        public void ItemDataTemplateSelector_PicksTheTemplateByTheOpenState()
        {
            // Both templates are fresh objects, so Assert.Same tells which one was picked.
            var selector = new ItemDataTemplateSelector { OpenedPackItemTemplate = new DataTemplate(), ClosedPackItemTemplate = new DataTemplate() };

            Assert.Same(selector.OpenedPackItemTemplate, selector.SelectTemplate(new SetItemTemplate("a") { IsOpen = true }, null));
            // A SetItemTemplate with IsOpen left unset should get the closed template.
            Assert.Same(selector.ClosedPackItemTemplate, selector.SelectTemplate(new SetItemTemplate("b"), null));
        }

        [Fact]
        public void AppendIf_AppendsWhenTheConditionIsMissingOrTrue()
        {
            // A null condition appends like one giving true, so "b" and "d" are added and "c" is
            // skipped.
            var text = new StringBuilder("a").AppendIf("b", null).AppendIf("c", () => false).AppendIf("d", () => true);

            Assert.Equal("abd", text.ToString());
            // The receiver is checked even when the condition is null.
            Assert.Throws<ArgumentNullException>(() => ((StringBuilder)null).AppendIf("x", null));
        }

        [Fact]
        public void MainTileItem_NewPuzzleAvaiableText_NamesANewCollection()
        {
            Assert.Equal("NEW COLLECTION", MainTileItem.NewPuzzleAvaiableText);
        }
    }
}
