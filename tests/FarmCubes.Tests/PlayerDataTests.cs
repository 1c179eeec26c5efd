/*
 * Tests for the heart store and the bean (soft currency) store, each run on a game freshly started
 * by Engine.StartNewGame. The heart test spends hearts and then pauses the headless player, which
 * schedules a notification for when the hearts are full again. It then shortens the heart cooldown
 * on the shared config instance and waits for the missing heart to return. The bean test follows
 * the balance and the change event through a purchase, a spend, and two requests that are refused.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace FarmCubesTests
{
    public class PlayerDataTests
    {
        [Fact]
        public void Hearts_are_used_come_back_over_time_up_to_the_slots_and_their_refill_is_announced_on_pause()
        {
            Engine.StartNewGame();
            UserItemController hearts = UserItemHandler.GetInstance().Controller;
            // The start count is five: spending three succeeds and leaves two.
            Assert.True(hearts.UseHeart(3));
            // A second spend of three is refused because only two remain, and the count stays at 2
            // as the next assertion checks.
            Assert.False(hearts.UseHeart(3));
            Assert.Equal(2, hearts.Hearts);

            // Earlier notifications are cleared first, so Single finds only the one that this
            // pause schedules.
            EtceteraAndroid.ScheduledNotifications.Clear();
            HeadlessPlayer.Pause(true);
            var refill = EtceteraAndroid.ScheduledNotifications.Single(n => n.Subtitle == "Your hearts are full! Come back and play.");
            // Three hearts are missing and each takes a 1800-second cooldown, so the refill is
            // 5400 seconds away; the lower bound leaves up to ten seconds for time spent since the
            // hearts were used.
            Assert.InRange(refill.SecondsFromNow, 3 * 1800 - 10, 3 * 1800);

            hearts.AddHeart(2);
            // With 4 of 5 hearts and a one-second cooldown, the one missing heart comes back
            // within the 2.2-second sleep.
            CYROTOConfig.inst.HeartCooldown = 1;
            try
            {
                System.Threading.Thread.Sleep(2200);
                Assert.Equal(5, hearts.Hearts);
                Assert.True(hearts.IsHeartFull());
            }
            finally
            {
                // CYROTOConfig.inst is shared by every test, so the cooldown is put back even when
                // an assertion fails.
                CYROTOConfig.inst.HeartCooldown = 1800;
            }
        }

        [Fact]
        public void Beans_are_bought_spent_and_counted_but_never_spent_below_zero()
        {
            Engine.StartNewGame();
            ISoftCurrencyController beans = FarmCubes.getInstance().SoftCurrencyController;
            // -1 stays if the event is never raised, so the later check proves it fired with the
            // new count.
            int announced = -1;
            beans.OnSoftCurrencyChanged += count => announced = count;

            Assert.True(beans.Purchase(300));
            beans.Spend(120);
            // 300 bought minus 120 spent gives 180.
            Assert.Equal(180, beans.GetSoftCurrencyCount());
            Assert.Equal(180, announced);

            // Spending 500 of 180 changes nothing, and a negative purchase returns false; the
            // balance stays at 180.
            beans.Spend(500);
            Assert.False(beans.Purchase(-200));
            Assert.Equal(180, beans.GetSoftCurrencyCount());
        }
    }
}
