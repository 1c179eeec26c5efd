using System.Collections;
using UnityEngine;

/// <summary>
/// A grass tile: each collect removes one layer of grass, shown after the given delay. Its art, if
/// it has a SwfController, shows the frame labelled "Level" plus the layers left.
/// </summary>
public class FarmObjectiveTile : ObjectiveTile
{
    public UnityEngine.Object CollectPrefab;

    public bool CollectOnBlast = true;

    public bool CollectOnCombine = true;

    public override void Collect(float delay)
    {
        base.Collect(delay);
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(updateSprite(delay, Level));
        }
    }

    private IEnumerator updateSprite(float delay, int level)
    {
        float waited = 0f;
        while (waited < delay)
        {
            waited += M3Time.deltaTime;
            yield return null;
        }

        SwfController swfController = GetComponentInChildren<SwfController>();
        if (swfController != null && swfController.IsLoaded && swfController.hasFrameWithLabel("Level" + level))
        {
            swfController.gotoAndStop("Level" + level);
        }
    }
}
