using System;
using UnityEngine;

namespace FarmCubesHost
{
    /// <summary>
    /// Placeholder prefabs that carry just the components and values the code reads.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>Every popup the game spawns, by its PopupType name, as a scene's PopupManager lists them.</summary>
        static GameObject[] Popups()
        {
            var popups = new[]
            {
                Popup("BriefingPopUp", typeof(BriefingScreenPopup)), Popup("WinPopUpFirstTime", typeof(WinScreenPopup)),
                Popup("WinPopUp", typeof(WinScreenPopup)), Popup("LosePopUp", typeof(LoseScreenPopup)),
                Popup("OutOfHeartsPopUp", typeof(OutOfHeartsPopup)), Popup("ComingSoonPopUp", typeof(ComingSoonPopup)),
                Popup("GoalReminderPopUp", typeof(GoalReminderPopup)), Popup("BuyGoldPopUp", typeof(BuyGoldPopup)),
                Popup("BuyGoldReconnectPopUp", typeof(BuyGoldReconnectPopup)),
                Popup("GoldBuyingConfirmationPopUp", typeof(GoldBuyingConfirmationPopup)),
                Popup("PauseMenuPopup", typeof(PauseMenuPopup)), Popup("BuyPlusFiveMovesPopup", typeof(BuyPlusFiveMovesPopup)),
                Popup("GodModePopUp", typeof(GodModePopup)), Popup("GodModeGameBoardPopUp", typeof(GodModePopup)),
                Popup("GameSettingPopUp", typeof(GameSettingPopup)), Popup("MessageCenterPopup", typeof(MessageCenterPopup)),
                Popup("PUBCenterPopup", typeof(PUBCenterPopup)), Popup("ConnectToFaceBookPopup", typeof(ConnectToFaceBookPopup)),
                Popup("PUBUnlockedPopup", typeof(PUBUnlockedPopup)), Popup("RewardPopup", typeof(RewardPopup)),
                Popup("MissingSoftCurrencyPopup", typeof(MissingSoftCurrencyPopup)),
                Popup("PUBUpgradeAnimationPopup", typeof(PUBUpgradeAnimationPopup)), Popup("PUBUpgradePopup", typeof(PUBUpgradePopup)),
                Popup("PUBFirstTimePopup", typeof(PUBFirstTimePopup)), Popup("StarterPackPopup", typeof(StarterPackPopup)),
                Popup("DailyTaskPopup", typeof(DailyTaskPopup)), Popup("BackConfirmPopup", typeof(BackConfirmPopup)),
                Popup("ExitConfirmPopup", typeof(ExitConfirmPopup)), Popup("OneHeartPopup", typeof(OneHeartPopup)),
                Popup("BuyPUBPopup", typeof(BuyPUBPopup)), Popup("BuyPUBConfirmPopup", typeof(BuyPUBConfirmPopup)),
                Popup("RateUsPopup", typeof(RateUsPopup)), Popup("FeedbackPopup", typeof(FeedBackPopup))
            };
            // The level waits for the goal reminder to report its end, which a destroyed popup cannot.
            Array.Find(popups, p => p.name == "GoalReminderPopUp").GetComponent<SwfPopup>().ShouldBePooled = true;
            return popups;
        }

        /// <summary>
        /// A scene's PopupManager: it shows the popups through the UI camera, with all the game's popups.
        /// </summary>
        public static void PopupManager(Transform parent)
        {
            var manager = new GameObject("PopupManager").AddComponent<PopupManager>();
            manager.transform.parent = parent;
            manager.UICamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
            manager.popupPrefabs = Popups();
        }

        /// <summary>
        /// A popup prefab as PopupManager finds it: named as the PopupType string, with an
        /// InteractiveUIMovieClipBehaviour showing the symbol of that name in swf/NAME.swf and then
        /// the popup's SwfPopup class (the clip is added first, so it exists when the popup wakes).
        /// </summary>
        static GameObject Popup(string popupTypeName, Type popupClass)
        {
            GameObject prefab = HeadlessPlayer.NewPrefab(popupTypeName);
            var clip = prefab.AddComponent<InteractiveUIMovieClipBehaviour>();
            clip.swf = "swf/" + popupTypeName + ".swf";
            clip.symbolName = popupTypeName;
            prefab.AddComponent(popupClass);
            return prefab;
        }
    }
}
