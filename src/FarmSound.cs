using System;
using UnityEngine;

/// <summary>
/// One named sound of FarmSoundManager's table. Callers play it by Name.GetHashCode(); when it has
/// several clips, one of them is picked at random each time.
/// </summary>
[Serializable]
public class FarmSound
{
    public string Name;
    public AudioClip[] clips;
}
