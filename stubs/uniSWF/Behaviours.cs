// Stand-in for uniSWF's clip components (global namespace, as uniSWF has them): MovieClipBehaviour
// shows the clip of a symbol of a SWF file on its GameObject, InteractiveMovieClipBehaviour adds
// touch input, MovieClipOverlayCameraBehaviour is a stage drawn over a camera.
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;

public class MovieClipBehaviour : MonoBehaviour
{
    /// <summary>The SWF file, e.g. "swf/ExitConfirmPopup.swf".</summary>
    public string swf;
    /// <summary>The symbol of that file shown on the stage.</summary>
    public string symbolName;
    /// <summary>When set, the clip stands on this label from the start.</summary>
    public string gotoAndStopLabel;
    public bool renderOnAwake = true;

    Stage stageObject;
    MovieClip clip;
    GraphicsMeshGenerator generator;

    public MovieClip movieClip { get { return clip; } }
    public Stage stage { get { return stageObject; } }
    public GraphicsMeshGenerator gfxGenerator { get { return generator ?? (generator = new GraphicsMeshGenerator(name)); } }

    /// <summary>Makes the stage and loads the symbol; from then on the clip plays with the frames.</summary>
    public virtual void Awake()
    {
        stageObject = new Stage();
        MovieClipPlayer.play(this);
        if (!string.IsNullOrEmpty(symbolName)) loadMovieClip(swf + ":" + symbolName);
    }

    /// <summary>Replaces the stage's clip by one of the symbol; uri: "file.swf:Symbol".</summary>
    public void loadMovieClip(string uri)
    {
        if (clip != null) stageObject.removeChild(clip);
        clip = SwfViews.CreateSymbol(uri);
        stageObject.addChild(clip);
        if (!string.IsNullOrEmpty(gotoAndStopLabel)) clip.gotoAndStop(gotoAndStopLabel);
    }
}

/// <summary>A clip that takes mouse events; the host's click, press and release reach it only while enableTouch is on.</summary>
public class InteractiveMovieClipBehaviour : MovieClipBehaviour
{
    public bool enableTouch = true;
    public Camera mouseInputCamera;
}

public class MovieClipOverlayCameraBehaviour : MonoBehaviour
{
    readonly Stage stageObject = new Stage();
    GraphicsMeshGenerator generator;

    public Stage stage { get { return stageObject; } }
    public GraphicsMeshGenerator gfxGenerator { get { return generator ?? (generator = new GraphicsMeshGenerator(name)); } }
}
