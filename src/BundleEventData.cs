using UnityEngine;

/// <summary>
/// main data class for having event occurance which leads to the building of popups
/// </summary>
public class BundleEventData
{
    public int StartLevel;
    public BundleType BundlePackageType;

    public float DurationInHour;

    public string ProductId;
    public string PopupName;
    public int Chapter;
    public string ItemVirtualId;

    /// <summary>
    /// The names must match the "&lt;type&gt;Button" children that BundleEventButtonController
    /// looks up.
    /// </summary>
    public enum BundleType
    {
        None,
        StarterPack,
        HeartPack,
        FirstTimeBuyerPack
    }

}
