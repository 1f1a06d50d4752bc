/// <summary>
/// Command that rotates the wrapped object left; Reverse rotates it right, undoing one rotation
/// step.
/// </summary>
public class RotateLeft : Command
{
    private IRotatable _rotatable;

    public RotateLeft(IRotatable rotatable)
    {
        _rotatable = rotatable;
    }

    public override void Execute()
    {
        _rotatable.Rotate(Direction.Left);
    }

    public override void Reverse()
    {
        _rotatable.Rotate(Direction.Right);
    }
}
