using System;
using UnityEngine;

/// <summary>
/// An integer grid cell, or a one-cell step. Axes as in Unity: x right, y up, z forward.
/// </summary>
public struct Grid3 : IEquatable<Grid3>
{
    public readonly int x, y, z;

    public static readonly Grid3 Forward = new Grid3(0, 0, 1);
    public static readonly Grid3 Backward = new Grid3(0, 0, -1);
    public static readonly Grid3 Left = new Grid3(-1, 0, 0);
    public static readonly Grid3 Right = new Grid3(1, 0, 0);
    public static readonly Grid3 Down = new Grid3(0, -1, 0);

    public Grid3(int x, int y, int z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public Grid3(int all) : this(all, all, all) { }

    /// <summary>
    /// Rounds each component, since rolled positions carry float error such as 2.9999998.
    /// </summary>
    public Grid3(Vector3 v) : this(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z)) { }

    /// <summary>
    /// An absent model (null) gives (0, 0, 0).
    /// </summary>
    public Grid3(Grid3Model model) : this(model?.X ?? 0, model?.Y ?? 0, model?.Z ?? 0) { }

    public Grid3Model ToModel()
    {
        return new Grid3Model(x, y, z);
    }

    public Vector3 ToVector3()
    {
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// The direction of the dominant axis (y first, then x, on a tie). (0, 0, 0) has none and
    /// throws.
    /// </summary>
    public Direction ToDirection()
    {
        int ax = Math.Abs(x), ay = Math.Abs(y), az = Math.Abs(z);
        if (y != 0 && ay >= ax && ay >= az) return y > 0 ? Direction.Up : Direction.Down;
        if (x != 0 && ax >= az) return x > 0 ? Direction.Right : Direction.Left;
        if (z != 0) return z > 0 ? Direction.Forward : Direction.Back;
        throw new InvalidOperationException("Grid3 (0, 0, 0) has no direction");
    }

    public static Grid3 DirectionToGrid3(Direction direction)
    {
        switch (direction)
        {
            case Direction.Up: return new Grid3(0, 1, 0);
            case Direction.Down: return Down;
            case Direction.Left: return Left;
            case Direction.Right: return Right;
            case Direction.Forward: return Forward;
            default: return Backward;
        }
    }

    /// <summary>
    /// Turns a step by the transform, snapped to the dominant axis: the camera's turn is eased, so
    /// rounding each component at 45 degrees would give a diagonal.
    /// </summary>
    public static Grid3 TransformDirection(Transform transform, Grid3 direction)
    {
        Vector3 v = transform.TransformDirection(direction.ToVector3());
        float ax = Mathf.Abs(v.x), ay = Mathf.Abs(v.y), az = Mathf.Abs(v.z);
        int length = Mathf.RoundToInt(v.magnitude);
        if (ax >= ay && ax >= az) return new Grid3(v.x > 0 ? length : -length, 0, 0);
        if (ay >= az) return new Grid3(0, v.y > 0 ? length : -length, 0);
        return new Grid3(0, 0, v.z > 0 ? length : -length);
    }

    public static Grid3 operator +(Grid3 a, Grid3 b)
    {
        return new Grid3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static Grid3 operator -(Grid3 a, Grid3 b)
    {
        return new Grid3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public static Grid3 operator *(Grid3 a, int factor)
    {
        return new Grid3(a.x * factor, a.y * factor, a.z * factor);
    }

    public static bool operator ==(Grid3 a, Grid3 b)
    {
        return a.x == b.x && a.y == b.y && a.z == b.z;
    }

    public static bool operator !=(Grid3 a, Grid3 b)
    {
        return !(a == b);
    }

    public bool Equals(Grid3 other)
    {
        return this == other;
    }

    public override bool Equals(object obj)
    {
        return obj is Grid3 other && this == other;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(x, y, z);
    }

    public override string ToString()
    {
        return $"({x}, {y}, {z})";
    }
}
