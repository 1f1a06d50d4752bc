namespace Cube
{
    /// <summary>
    /// A block's turn in quarters.
    /// </summary>
    public enum BlockRotation
    {
        Zero,
        Quarter,
        Half,
        ThreeQuarter
    }
}
