/// <summary>
/// The clip component of every SWF screen and popup: SwfScreen looks its clip up by this type.
/// Touch goes through the inherited enableTouch, and the camera through mouseInputCamera, which
/// SwfScreen sets to the UI camera when the object names none.
/// </summary>
public class InteractiveUIMovieClipBehaviour : InteractiveMovieClipBehaviour
{
}
