using DG.Tweening;
using UnityEngine;

/// <summary>
/// Anything that sits on a board tile and can be combined away: animals and blockers. Combine starts
/// the removal (or, for an upgrading animal, the merge); each frame updateCombineAnimation reports
/// whether the cube is still busy, and when it is not, updateCombined ends the combine. All timing
/// runs on M3Time, so popups freeze the board.
/// </summary>
public class Cube : MonoBehaviour
{
    /// <summary>
    /// Scales every cube's slide and fall speed; the scene raises it during long chains.
    /// </summary>
    public static float CubeSpeedMultiplier = 1f;

    public enum STATE
    {
        DROP = 0,
        SNAPBACK_H,
        SNAPBACK_V,
        FLY,
        DIZZY,
        SHAKE
    }

    /// <summary>The animal type, 1 to 6; blockers keep 0.</summary>
    public int Type;

    public int BaseScore = 50;

    public string[] RandomIdleAnimationNames = new string[0];

    private bool isHidden;

    private float idleTime;

    public virtual int Score
    {
        get { return BaseScore; }
    }

    public virtual bool IsHidden
    {
        get { return isHidden; }
        set
        {
            isHidden = value;
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
            {
                renderer.enabled = !value;
            }

            SwfController swfController = GetComponent<SwfController>();
            if (swfController != null && swfController.IsLoaded)
            {
                swfController.IsHidden = value;
            }
        }
    }

    public bool IsCombining { get; protected set; }

    public bool IsDestroyed { get; protected set; }

    protected bool JustCombined;

    protected float combineDelay;

    protected float combineTime;

    /// <summary>
    /// Starts combining; the cube is busy at least until the next frame's update.
    /// </summary>
    public void Combine(float delay)
    {
        IsCombining = true;
        JustCombined = true;
        combineTime = 0f;
        combineDelay = delay;
    }

    /// <summary>
    /// Ends the cube at once, as when a wolf eats it; the caller despawns it.
    /// </summary>
    public void Kill()
    {
        IsCombining = false;
        JustCombined = false;
        IsDestroyed = true;
    }

    /// <summary>
    /// Clears every state, for a cube taken from the pool.
    /// </summary>
    public virtual void Reset()
    {
        IsCombining = false;
        IsDestroyed = false;
        JustCombined = false;
        combineTime = 0f;
        combineDelay = 0f;
        IsHidden = false;
        transform.localScale = Vector3.one;
        transform.rotation = Quaternion.identity;
        idleTime = Random.Range(3f, 8f);
    }

    protected virtual void Start()
    {
        idleTime = Random.Range(3f, 8f);
    }

    protected virtual void Update()
    {
        if (IsCombining)
        {
            combineTime += M3Time.deltaTime;
            bool busy = updateCombineAnimation();
            JustCombined = false;
            if (!busy)
            {
                updateCombined();
            }

            return;
        }

        if (RandomIdleAnimationNames == null || RandomIdleAnimationNames.Length == 0 || IsDestroyed)
        {
            return;
        }

        idleTime -= M3Time.deltaTime;
        if (idleTime <= 0f)
        {
            idleTime = Random.Range(3f, 8f);
            PlayRandomAnim(Random.Range(0, RandomIdleAnimationNames.Length));
        }
    }

    protected virtual bool updateCombineAnimation()
    {
        return combineTime < combineDelay || JustCombined;
    }

    protected virtual void updateCombined()
    {
        IsCombining = false;
        IsDestroyed = true;
    }

    /// <summary>
    /// Plays one of RandomIdleAnimationNames; cubes without idle art have nothing to play.
    /// </summary>
    protected virtual void PlayRandomAnim(int index)
    {
    }

    /// <summary>
    /// A short shake that points out a cube of the hinted move.
    /// </summary>
    public virtual void Hint()
    {
        if (!DOTween.IsTweening(transform))
        {
            transform.DOShakeScale(0.4f, 0.15f, 10, 90f);
        }
    }

    /// <summary>
    /// The first letter of the cube's name, for board dumps.
    /// </summary>
    public virtual string ShortName()
    {
        return string.IsNullOrEmpty(name) ? "?" : name.Substring(0, 1);
    }

    /// <summary>
    /// Plays one of the STATE animations; cubes without such art have nothing to play.
    /// </summary>
    public virtual void PlayAnimation(int anim)
    {
    }

    public void PlayAnimation(STATE state)
    {
        PlayAnimation((int)state);
    }
}
