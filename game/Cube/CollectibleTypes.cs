namespace Cube
{
    /// <summary>
    /// What a collectable gives, one per collectable surface type, in the same order.
    /// </summary>
    public enum CollectibleTypes
    {
        MoveForward,
        RotateLeft,
        RotateRight,
        Loop,
        While,
        If,
        Function
    }
}
