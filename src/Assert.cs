using UnityEngine;

/// <summary>
/// Flags that represent to turn on or off channels for debug logging.
/// </summary>
public enum Channel
{
    /// <summary>
    /// Each channel is one bit so channels can be combined with | and tested with &amp;.
    /// </summary>
    Null                    = 0,
    LevelLoading            = (1 << 0),
    LoadingOps              = (1 << 1),
    Serialization           = (1 << 2),
    StartLevel              = (1 << 3),
    NotificationManager     = (1 << 4),
    TileInteraction         = (1 << 5),
    SwapInteraction         = (1 << 6),
    BoardState              = (1 << 7),
    IconHandling            = (1 << 8),
    PopManager              = (1 << 9),
    PositionChanges         = (1 << 10),
    CallFunctions           = (1 << 11),
    Algorithms              = (1 << 12),
    ScoreRelated            = (1 << 13),
    GameStateChanges        = (1 << 14),
    ObjRelated              = (1 << 15),
    FastForward             = (1 << 16),
    Tutorial                = (1 << 17),
    BoardControl            = (1 << 18),
    PowerUp                 = (1 << 19),
    SynDrawLine             = (1 << 20),
    Errors                  = (1 << 21),
    Collectibles            = (1 << 22),
    TimePlay                = (1 << 23),
    Special                 = (1 << 24),
    Baking                  = (1 << 25),
    Chest                   = (1 << 26),
    CameraShake             = (1 << 27),
    ObjectiveControls       = (1 << 28),
    VoodooThread            = (1 << 29),
    SpecialPotion           = (1 << 30),
    /// <summary>
    /// 1 &lt;&lt; 31 sets the sign bit, so Cascade is the negative value int.MinValue.
    /// </summary>
    Cascade                 = (1 << 31),
    /// <summary>
    /// ~0 sets all 32 bits, so All matches every channel.
    /// </summary>
    All                     = ~0,
}

/// <summary>
/// The DebugEx class uses the CalledConditionalAttribute, which only allows methods (function) that
/// have no return type, thus most functions in this class return void. This omits those functions during compilation.
/// </summary>
public static class DebugEx {
    /// <summary>
    /// Fixed prefix so these lines can be filtered in the console log.
    /// </summary>
    private const string DEBUG_PREFIX = "$$$$$$$$ ";

    /// <summary>
    /// Only these channels are printed; a message whose channel shares no bit with this mask is
    /// dropped.
    /// </summary>
    private static Channel enabledFlags = Channel.NotificationManager | Channel.Errors;

    public static void Print(Channel channel, string debugString) {
        // Release builds never log, whatever channels are enabled.
        if (UnityEngine.Debug.isDebugBuild == false) return;
        if ((channel & enabledFlags) != 0) {
            // A null message is printed as just the prefix.
            debugString = debugString ?? string.Empty;
            UnityEngine.Debug.Log(DEBUG_PREFIX + debugString);
        }
    }
    /// <summary>
    /// The whole call, including evaluating its arguments, is removed outside the editor.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void Assert(bool condition, string message="") {
        if (condition) return;
        UnityEngine.Debug.LogError("Assert Failed: " + message);
        // Pauses the editor so the failing state can be inspected.
        UnityEngine.Debug.Break();
    }
}
