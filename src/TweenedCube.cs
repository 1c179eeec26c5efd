using UnityEngine;

/// <summary>
/// A cube that travels between board cells. Move takes the target cell; the cube slides there in
/// its own Update, where the board is drawn with rows going down (the cell (x, y) is drawn at
/// (x, -y)), then reports its arrival.
/// </summary>
public class TweenedCube : Cube
{
    public delegate void MoveCompleteDelegate(Cube cube, bool isHorizontal);

    /// <summary>Tiles per second, before CubeSpeedMultiplier.</summary>
    private const float MOVE_SPEED = 8f;

    private int targetX;
    private int targetY;
    private bool moveInstantly;
    private bool moveIsHorizontal;
    private MoveCompleteDelegate moveComplete;

    public bool IsMoving { get; private set; }

    /// <summary>
    /// Sends the cube to cell (x, y). With instant set it is placed there on its next frame (the
    /// shuffle uses this at the top of its jump). onComplete gets whether the move was sideways.
    /// </summary>
    public void Move(int x, int y, MoveCompleteDelegate onComplete, bool instant)
    {
        moveIsHorizontal = Mathf.Abs(transform.position.x - x) > 0.01f;
        targetX = x;
        targetY = y;
        moveInstantly = instant;
        moveComplete = onComplete;
        IsMoving = true;
    }

    public override void Reset()
    {
        base.Reset();
        IsMoving = false;
        moveComplete = null;
    }

    protected override void Update()
    {
        base.Update();
        if (!IsMoving)
        {
            return;
        }

        Vector3 target = new Vector3(targetX, -targetY, transform.position.z);
        float step = MOVE_SPEED * CubeSpeedMultiplier * M3Time.deltaTime;
        if (moveInstantly || Vector3.Distance(transform.position, target) <= step)
        {
            transform.position = target;
            IsMoving = false;
            MoveCompleteDelegate onComplete = moveComplete;
            moveComplete = null;
            if (onComplete != null)
            {
                onComplete(this, moveIsHorizontal);
            }
        }
        else
        {
            transform.position = Vector3.MoveTowards(transform.position, target, step);
        }
    }
}
