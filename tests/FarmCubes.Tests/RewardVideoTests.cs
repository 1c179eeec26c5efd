using FarmCubesHost;
using Soomla.Store;
using Xunit;

namespace FarmCubesTests
{
    public class RewardVideoTests
    {
        /// <summary>A player whose last unlocked level is the given one, out of hearts, presses play on its briefing.</summary>
        static void OutOfHearts(int lastUnlockedLevel)
        {
            MapTests.ReturnToTheMap(progress => progress.UnlockAllLevelToLevelId(lastUnlockedLevel));
            UserItemHandler.GetInstance().Controller.UseHeart(5);
            // The scripted steps open the briefing and press play; with no hearts left, the
            // out-of-hearts popup opens in place of the level.
            MapTests.Run("wait 6", "tap 384 512", "frames 20", "click buttonPlayAll01", "frames 20");
            Assert.StartsWith("== OutOfHeartsPopUp(Clone)", MapTests.Top());
        }

        [Fact]
        public void Past_level_22_an_out_of_hearts_player_watches_a_video_to_its_end_for_one_heart()
        {
            OutOfHearts(21);
            // With level 21 as the last unlocked, no video button is offered; with 22 it is.
            Assert.DoesNotContain("buttonVideo01", SwfInput.Screen());

            OutOfHearts(22);
            MapTests.Run("click videoBtnContainer01.buttonVideo01", "frames 20");
            // Starting the video grants nothing yet; hearts stay at 0 until it ends.
            Assert.Equal(0, UserItemHandler.GetInstance().Controller.Hearts);
            // While it plays, the plug-in refuses to ask for another: none is available.
            bool? available = null;
            FyberAdsManager.Instance.CheckVideoReward(ok => available = ok);
            Assert.False(available);
            Assert.False(FyberAdsManager.Instance.IsRewardVideoAvailable);
            MapTests.Run("wait " + SponsorPay.SponsorPayPlugin.VideoSeconds);
            // Only after the full video length does the one-heart popup appear with one heart
            // granted.
            Assert.StartsWith("== OneHeartPopup(Clone)", MapTests.Top());
            Assert.Equal(1, UserItemHandler.GetInstance().Controller.Hearts);

            MapTests.Run("click buttonOk01", "wait 2");
            Assert.StartsWith("== BriefingPopUp(Clone)", MapTests.Top());
            // Going back to the briefing does not spend the granted heart.
            Assert.Equal(1, UserItemHandler.GetInstance().Controller.Hearts);
        }

        [Fact]
        public void An_out_of_hearts_player_buys_gold_and_refills_the_hearts_for_it_but_pays_nothing_once_they_have_come_back()
        {
            OutOfHearts(21);
            var items = UserItemHandler.GetInstance().Controller;
            MapTests.Run("click buttonRefillFor", "frames 20");
            // The hearts come back while the gold is bought, and again after they are used.
            items.AddHeart(5);
            // The purchase switch is static, so it is reset in finally for the tests that follow.
            SoomlaStore.TestPurchasesSucceed = true;
            try { MapTests.Run("click goldPack01.buttonGoldPack01", "frames 20", "click buttonGreenCheck01", "frames 20"); }
            finally { SoomlaStore.TestPurchasesSucceed = false; }
            MapTests.Run("click buttonRefillFor", "frames 20");
            // The hearts came back by themselves, so the refill takes no gold and all 15 gold from
            // the pack is left.
            Assert.Equal((5, 15), (items.Hearts, GoldStore.GetGoldLeft()));

            items.UseHeart(5);
            MapTests.Run("click buttonRefillFor", "frames 20");
            // With five hearts missing, the refill costs 12 gold: 15 becomes 3.
            Assert.Equal((5, 3), (items.Hearts, GoldStore.GetGoldLeft()));
        }
    }
}
