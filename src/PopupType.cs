/*
 * Defines a closed set of named popup kinds that other code passes around and looks up by string.
 * Each static instance registers itself under its name in a shared dictionary while the class
 * initializes, so a name read from data can be turned back into the same instance. ToString
 * returns that same name, so the string and the instance convert both ways.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public sealed class PopupType
{
	private readonly string name;
	private readonly Type popupClass;

	/// <summary>
	/// Must stay above every instance field: static initializers run in textual order, and the
	/// constructors below add to this dictionary, so it has to exist before the first one runs.
	/// </summary>
	private static Dictionary<string, PopupType> PopupTypeNames = new Dictionary<string, PopupType>();
	public static readonly PopupType BriefPopup = new PopupType("BriefingPopUp", typeof(BriefingScreenPopup));
	public static readonly PopupType WinPopUpFirst = new PopupType("WinPopUpFirstTime", typeof(WinScreenPopup));
	public static readonly PopupType WinPopUp = new PopupType("WinPopUp", typeof(WinScreenPopup));
	public static readonly PopupType LosePopUp = new PopupType("LosePopUp", typeof(LoseScreenPopup));
	public static readonly PopupType OutOfHeartsPopup = new PopupType("OutOfHeartsPopUp", typeof(OutOfHeartsPopup));
	public static readonly PopupType ComingSoonPopup = new PopupType("ComingSoonPopUp", typeof(ComingSoonPopup));
	public static readonly PopupType GoalReminderPopup = new PopupType("GoalReminderPopUp", typeof(GoalReminderPopup));
	public static readonly PopupType BuyGoldPopup = new PopupType("BuyGoldPopUp", typeof(BuyGoldPopup));
	public static readonly PopupType BuyGoldReconnectPopup = new PopupType("BuyGoldReconnectPopUp", typeof(BuyGoldReconnectPopup));
	public static readonly PopupType GoldBuyingConfirmationPopup = new PopupType("GoldBuyingConfirmationPopUp", typeof(GoldBuyingConfirmationPopup));
	public static readonly PopupType PauseMenuPopup = new PopupType("PauseMenuPopup", typeof(PauseMenuPopup));
	public static readonly PopupType BuyPlusFiveMovesPopup = new PopupType("BuyPlusFiveMovesPopup", typeof(BuyPlusFiveMovesPopup));
	/// <summary>
	/// GodModePopup and GodModeGameBoardPopup share a popup class but are separate instances with
	/// separate lookup names.
	/// </summary>
	public static readonly PopupType GodModePopup = new PopupType("GodModePopUp", typeof(GodModePopup));
	public static readonly PopupType GodModeGameBoardPopup = new PopupType("GodModeGameBoardPopUp", typeof(GodModePopup));
	public static readonly PopupType GameSettingPopup = new PopupType("GameSettingPopUp", typeof(GameSettingPopup));
	public static readonly PopupType MessageCenterPopup = new PopupType("MessageCenterPopup", typeof(MessageCenterPopup));
	public static readonly PopupType PUBCenterPopup = new PopupType("PUBCenterPopup", typeof(PUBCenterPopup));
	public static readonly PopupType ConnectToFaceBookPopup = new PopupType("ConnectToFaceBookPopup", typeof(ConnectToFaceBookPopup));
	public static readonly PopupType PUBUnlockedPopup = new PopupType("PUBUnlockedPopup", typeof(PUBUnlockedPopup));
	public static readonly PopupType RewardPopup = new PopupType("RewardPopup", typeof(RewardPopup));
	public static readonly PopupType MissingSoftCurrencyPopup = new PopupType("MissingSoftCurrencyPopup", typeof(MissingSoftCurrencyPopup));
	public static readonly PopupType PUBUpgradeAnimationPopup = new PopupType("PUBUpgradeAnimationPopup", typeof(PUBUpgradeAnimationPopup));
	public static readonly PopupType PUBUpgradePopup = new PopupType("PUBUpgradePopup", typeof(PUBUpgradePopup));
	public static readonly PopupType PUBFirstTimePopup = new PopupType("PUBFirstTimePopup", typeof(PUBFirstTimePopup));
	public static readonly PopupType StarterPackPopup = new PopupType("StarterPackPopup", typeof(StarterPackPopup));
	public static readonly PopupType DailyTaskPopup = new PopupType("DailyTaskPopup", typeof(DailyTaskPopup));
	public static readonly PopupType BackConfirmPopup = new PopupType("BackConfirmPopup", typeof(BackConfirmPopup));
	/// <summary>
	/// The lookup key is "ExitConfirmPopup"; callers resolving by string use that key, not this
	/// field's spelling.
	/// </summary>
	public static readonly PopupType ExitConfirmPopop = new PopupType("ExitConfirmPopup", typeof(ExitConfirmPopup));
	public static readonly PopupType OneHeartPopup = new PopupType("OneHeartPopup", typeof(OneHeartPopup));
	public static readonly PopupType BuyPUBPopup = new PopupType("BuyPUBPopup", typeof(BuyPUBPopup));
	public static readonly PopupType BuyPUBConfirmPopup = new PopupType("BuyPUBConfirmPopup", typeof(BuyPUBConfirmPopup));
	public static readonly PopupType RateUsPopup = new PopupType("RateUsPopup", typeof(RateUsPopup));
	public static readonly PopupType FeedbackPopup = new PopupType("FeedbackPopup", typeof(FeedBackPopup));

	/// <summary>
	/// Private, so the static fields above are the only instances. Registration happens during type
	/// initialization; a repeated name makes Dictionary.Add throw, which fails initialization of
	/// the whole class.
	/// </summary>
	private PopupType(string name, Type popupClass)
	{
		PopupType.PopupTypeNames.Add(name, this);
		this.name = name;
	}

	/// <summary>
	/// Returns the registered instance for an exact, case-sensitive match, or null for an unknown
	/// name, e.g. "RateUsPopup" returns RateUsPopup and "rateuspopup" returns null. A null name
	/// makes ContainsKey throw instead of returning null.
	/// </summary>
	public static PopupType GetPopupTypeByString(string name)
	{
		if (PopupType.PopupTypeNames.ContainsKey(name))
		{
			return PopupType.PopupTypeNames[name];
		}
		return null;
	}

	/// <summary>
	/// Returns the registration key, so GetPopupTypeByString(x.ToString()) gives back x.
	/// </summary>
	public override string ToString()
	{
		return name;
	}
}
