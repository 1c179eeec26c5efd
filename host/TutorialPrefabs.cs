using UnityEngine;

namespace FarmCubesHost
{
    /// <summary>
    /// The prefabs the levels' tutorials load with Resources.Load, registered under their resource
    /// paths: the hand, the narrator, and the steps that the board files' farmTutorialData name. A step
    /// is its TutorialSegment with a mask (for a move, the tiles of the swap it shows: the one the hand
    /// points to, then the one it starts from), a speech bubble (the step's symbol in swf/Tutorial.swf,
    /// with the animator that scales it in and out) and the narrator's place.
    /// </summary>
    public static class TutorialPrefabs
    {
        const string TutorialSwf = "swf/Tutorial.swf";

        public static void Register()
        {
            GameObject hand = HeadlessPlayer.NewPrefab("Hand");
            hand.AddComponent<Animator>().Controller.AddRange(new[]
            {
                new Animator.Transition { Trigger = "TransitionIn", State = "Base Layer.Swipe" },
                new Animator.Transition { Trigger = "TransitionOut", State = "Base Layer.Hidden" }
            });
            HeadlessPlayer.RegisterHostPrefab("Tutorial/Hand", hand);
            HeadlessPlayer.RegisterHostPrefab("Tutorial/Narrator", HeadlessPlayer.NewPrefab("Narrator"));

            // Level 1: swap the sheep at (3, 1) up to (3, 0), which lines up three sheep, then OK.
            Segment("Level001Move", TutorialSegment.CompletionType.MOVE, 3, 0, 3, 1);
            Segment("Level001Button", TutorialSegment.CompletionType.BUTTON);
            // Level 6, where the first PUB comes: its meter fills, the player activates it, it works.
            Segment("Level006ActivatePUB", TutorialSegment.CompletionType.ACTIVATE_PUB);
            Segment("Level006UsePUB", TutorialSegment.CompletionType.USE_PUB);
        }

        /// <summary>A step, under the board when it has tiles (the hand stands on the board), else under the HUD.</summary>
        static void Segment(string name, TutorialSegment.CompletionType completion, params int[] tiles)
        {
            GameObject go = HeadlessPlayer.NewPrefab(name);
            TutorialSegment segment = go.AddComponent<TutorialSegment>();
            segment.SegmentCompletionType = completion;
            segment.SegmentScalingParent = tiles.Length > 0 ? TutorialSegment.ScalingParent.GAME_BOARD : TutorialSegment.ScalingParent.TOP_GUI;
            segment.Mask = Child(go, "Mask").AddComponent<TutorialMask>();
            for (int i = 0; i < tiles.Length; i += 2)
            {
                segment.Mask.validCoords.Add(new Coord { x = tiles[i], y = tiles[i + 1] });
            }

            GameObject bubble = Child(go, "SpeechBubble");
            var clip = bubble.AddComponent<InteractiveUIMovieClipBehaviour>();
            clip.swf = TutorialSwf;
            clip.symbolName = name;
            bubble.AddComponent<Animator>().Controller.AddRange(new[]
            {
                new Animator.Transition { Trigger = "ScaleIn", State = "Base Layer.ScaledIn", Delay = 0.25f },
                new Animator.Transition { Trigger = "ScaleOut", State = "Base Layer.ScaledOut", Event = "OnScaledOut", Delay = 0.25f }
            });
            segment.SpeechBubble = bubble.AddComponent<TutorialSpeechBubble>();
            segment.NarratorPosition = Child(go, "NarratorPosition");
            HeadlessPlayer.RegisterHostPrefab("Tutorial/" + name, go);
        }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }
    }
}
