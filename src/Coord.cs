using System;

/// <summary>
/// A tile coordinate (row y grows downward).
/// </summary>
[Serializable]
public class Coord
{
    public int x;
    public int y;
}
