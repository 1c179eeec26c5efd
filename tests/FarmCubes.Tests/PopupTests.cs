/*
 * Tests for popups spawned through PopupManager and driven by the headless player. Spawn runs
 * fifteen frames after each spawn so the popup can play in before it is checked. SwfInput.Screen
 * dumps the top popup's display tree as text, and Commands.Run clicks on that popup. SwfInput.Send
 * instead returns the reason a click was not delivered. The tests cover stacking, click routing,
 * the close animation and its callback, the rate-us and exit flows, a pooled scroll area, and the
 * daily task button.
 */
using System.Collections.Generic;
using System.Linq;
using FarmCubesHost;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;
using Xunit;

namespace FarmCubesTests
{
    public class PopupTests
    {
        /// <summary>
        /// The callback receives the closed popup and its return data; the tests check it only
        /// after the close animation has run.
        /// </summary>
        static SwfPopup Spawn(PopupType type, System.Action<SwfPopup, Dictionary<string, string>> callback = null)
        {
            SwfPopup popup = PopupManager.SpawnPopup(type, null, callback);
            HeadlessPlayer.RunFrames(15);
            return popup;
        }

        [Fact]
        public void A_spawned_popup_is_shown_on_top_with_its_texts_and_the_first_one_is_announced()
        {
            Engine.StartNewGame();
            // The level opens with its goal reminder, which leaves by itself.
            for (int frame = 0; frame < 600 && PopupManager.PopupsArePresent; frame++) HeadlessPlayer.RunFrame();
            Assert.False(PopupManager.PopupsArePresent);
            var announced = new List<bool>();
            // Two popups are spawned after this subscription, but only one true is expected:
            // presence is announced when the first popup appears over an empty stack, not again
            // for one stacked on it.
            PopupManager.GetInstance().PopupPresented += presented => announced.Add(presented);

            Spawn(PopupType.RateUsPopup);
            // The dump begins with the topmost popup; "@idle" shows its opening animation has
            // finished within the fifteen frames.
            Assert.StartsWith("== RateUsPopup(Clone) (swf/RateUsPopup.swf:RateUsPopup) @idle", SwfInput.Screen());
            Assert.Contains("txtTitle text \"Enjoying Farm Cubes?\"", SwfInput.Screen());

            Spawn(PopupType.FeedbackPopup);
            Assert.StartsWith("== FeedbackPopup(Clone)", SwfInput.Screen());
            Assert.Equal(new[] { true }, announced);
        }

        [Fact]
        public void A_click_reaches_the_popups_button_unless_it_is_hidden_or_takes_no_touch()
        {
            Engine.StartNewGame();
            SwfPopup rateUs = Spawn(PopupType.RateUsPopup);

            // The positive answer opens the store page and sets the rating flag to 0; the default
            // of 1 makes a missing key fail the check.
            Assert.True(Commands.Run("click buttonAbsolutely01"));
            Assert.Contains(HeadlessPlayer.OpenedUrls, url => url.Contains("itunes.apple.com"));
            Assert.Equal(0, PlayerPrefs.GetInt("ShouldShowRatingPopup", 1));

            MovieClip root = rateUs.GetComponent<MovieClipBehaviour>().movieClip;
            // A hidden button and a popup with touch turned off are both reported by Send with a
            // reason instead of getting the click, so the popup stays open.
            root.getChildByName("buttonClose").visible = false;
            Assert.Equal("hidden", SwfInput.Send("buttonClose", MouseEvent.CLICK));
            rateUs.GetComponent<InteractiveMovieClipBehaviour>().enableTouch = false;
            Assert.Equal("takes no input", SwfInput.Send("buttonNoWay01", MouseEvent.CLICK));
            Assert.True(PopupManager.PopupsArePresent);
        }

        [Fact]
        public void A_closing_popup_plays_out_then_its_caller_gets_its_return_data_and_the_one_below_takes_input_again()
        {
            Engine.StartNewGame();
            SwfPopup dismissed = null;
            Dictionary<string, string> returned = null;
            Spawn(PopupType.ExitConfirmPopop, (popup, data) => { dismissed = popup; returned = data; });
            // OneHeartPopup is stacked above the exit confirmation, which stays underneath.
            SwfPopup oneHeart = Spawn(PopupType.OneHeartPopup);

            // The popup below refuses input while another popup covers it.
            Assert.Equal("takes no input", SwfInput.Send("ExitConfirmPopup(Clone):buttonNo01", MouseEvent.CLICK));
            Commands.Run("click buttonOk01");
            // Unity's overloaded == reports a destroyed object as null, so == is used instead of
            // Assert.Null. The popup still exists right after the click and is gone once its
            // closing plays out.
            Assert.True(oneHeart != null);
            HeadlessPlayer.RunFrames(15);
            Assert.True(oneHeart == null);

            Commands.Run("click buttonNo01");
            // The caller's callback does not run on the click; it runs only after the closing
            // frames.
            Assert.Null(returned);
            HeadlessPlayer.RunFrames(15);
            Assert.NotNull(returned);
            Assert.True(dismissed == null);
            Assert.False(PopupManager.PopupsArePresent);
        }

        [Fact]
        public void Rate_us_later_asks_for_feedback_and_exit_confirm_quits_after_scheduling_the_reminders()
        {
            Engine.StartNewGame();
            Spawn(PopupType.RateUsPopup);
            // Declining to rate replaces the rate-us popup with the feedback popup and also clears
            // the rating flag.
            Commands.Run("click buttonNoWay01");
            HeadlessPlayer.RunFrames(15);
            Assert.StartsWith("== FeedbackPopup(Clone)", SwfInput.Screen());
            Assert.DoesNotContain("RateUsPopup", SwfInput.Screen());
            Assert.Equal(0, PlayerPrefs.GetInt("ShouldShowRatingPopup", 1));
            Commands.Run("click buttonNotNow01");
            HeadlessPlayer.RunFrames(15);

            EtceteraAndroid.ScheduledNotifications.Clear();
            Spawn(PopupType.ExitConfirmPopop);
            Commands.Run("click buttonYes01");
            Assert.True(HeadlessPlayer.QuitRequested);
            // Confirming the exit requests a quit and, before that, schedules five notifications.
            Assert.Equal(5, EtceteraAndroid.ScheduledNotifications.Count);
        }

        [Fact]
        public void A_scroll_area_keeps_a_pool_the_size_of_its_view_and_scrolls_with_a_drag()
        {
            Engine.StartNewGame();
            SwfPopup messages = Spawn(PopupType.MessageCenterPopup);
            var area = (SWFScrollArea)messages.GetComponent<MovieClipBehaviour>().movieClip.getChildByName("scrollAreaMessageCenter01");
            var shown = new List<int>();
            // The item count and fill delegate are replaced, then Clear and Init rebuild the pool
            // with them.
            area.itemCount = () => 20;
            area.popDelegate = (index, item) => shown.Add(index);
            area.Clear();
            area.Init();
            // A 480-pixel view of 120-pixel items shows 4, plus 2 spare, so 6 pooled items are
            // filled with indices 0 to 5.
            Assert.Equal(480 / 120 + 2, Enumerable.Range(0, area.numChildren).Count(i => area.getChildAt(i).name.StartsWith("ScrollItem")));
            Assert.Equal(Enumerable.Range(0, 6), shown);

            shown.Clear();
            HeadlessPlayer.MouseDown(400, 300);
            HeadlessPlayer.RunFrame();
            // The area starts its drag on its own MOUSE_DOWN event, while the headless player
            // supplies the pointer position it reads.
            area.dispatchEvent(new MouseEvent(MouseEvent.MOUSE_DOWN));
            // A 250-pixel drag covers just over two 120-pixel rows, so the pool is refilled with
            // indices 2 to 7.
            HeadlessPlayer.MoveMouse(400, 550);
            HeadlessPlayer.RunFrame();
            Assert.Equal(Enumerable.Range(2, 6), shown);
        }

        [Fact]
        public void The_daily_task_button_opens_the_popup_telling_it_of_a_task_finished_since_the_map_last_looked()
        {
            MapTests.ReturnToTheMap(progress =>
            {
                progress.UnlockAllLevelToLevelId(4);
                // Debug analytics write events into the engine log, where the final assertion
                // looks for the daily task event.
                Scenes.DebugAnalytics = true;
            });
            // Meeting every goal of today's first quest and then winning a level finishes a task
            // while the map has not looked, so opening the popup logs NotificationWasOn=True.
            foreach (FarmEventGoal goal in FarmCubes.getInstance().DailyQuestSystem.GetTodaysQuests().AllQuests[0].Goals)
                FarmEventCenter.SubmitEvent(goal.TargetEvent, new[] { goal.TargetCount });
            FarmEventCenter.SubmitEvent(FarmEvent.LevelSuccess);
            Commands.Run("click DailyTaskButton:buttonInvisible01");
            Assert.Matches("402_OpenDailyFarmTask, .*NotificationWasOn=True", Engine.Log.ToString());
        }
    }
}
