using UnityEngine;

/// <summary>
/// Map navigation button. The map scenes keep a reference to one for going forth and one for
/// going back, but route no input through it.
/// </summary>
public class M3Button : MonoBehaviour
{
}
