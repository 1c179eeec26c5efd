/*
 * Takes the PUB from the popup parameter and sets one clip to its previous level and another to
 * its current level, then closes itself within the same InitPopup call.
 */
using UnityEngine;
using pumpkin.display;

public class PUBUpgradeAnimationPopup : SwfPopup
{

    private MovieClip beforeUpgradingMovieClip;
    private MovieClip afterUpgradedMovieClip;
    private PUB pub;


    protected override void InitPopup()
    {
        pub = (PUB)param;
        setupMovieClip();
        selectUpgradeMovieClipToDisplay(pub);
        selectUpgradeMovieClipToDisplay(pub, false);
        closeSelf();
    }

    private void setupMovieClip()
    {
        beforeUpgradingMovieClip = GetMovieClip("pubDisplayBefore");
        afterUpgradedMovieClip = GetMovieClip("pubDisplayAfter");
    }

    private void selectUpgradeMovieClipToDisplay( PUB pub , bool beforeUpgrading = true)
    {
        if( beforeUpgrading )
        {
            // Level - 1 picks the previous level's frame, e.g. Level 3 shows the label for level
            // 2.
            beforeUpgradingMovieClip.gotoAndStop(pub.GetFrameLabel(pub.Level - 1));
        }
        else
        {
            afterUpgradedMovieClip.gotoAndStop(pub.GetFrameLabel());
        }
    }
}
