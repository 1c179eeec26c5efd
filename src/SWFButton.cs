using pumpkin.display;

/// <summary>
/// A button of a SWF screen: SwfScreen registers every child named "button…" as one and hears its
/// clicks. A disabled button takes no touch; the toggle state is the button's second look (for
/// the sound buttons, muted). Each state shows the button's "normal", "toggled" or "disabled"
/// label when its clip has one.
/// </summary>
public class SWFButton : MovieClip
{
	private bool isToggleButton;

	public SWFButton() : base()
	{
	}

	public SWFButton(string uri) : base(uri)
	{
	}

	public bool IsToggleButton{
		get{
			return isToggleButton;
		}
		set{
			isToggleButton = value;
			showState();
		}
	}

	public void Enable(){
		mouseEnabled = true;
		showState();
	}

	public void Disable(){
		mouseEnabled = false;
		showState();
	}

	private void showState(){
		string label = !mouseEnabled ? "disabled" : (isToggleButton ? "toggled" : "normal");
		if (movieClipInfo != null && movieClipInfo.labels.ContainsKey(label))
			gotoAndStop(label);
	}
}
