/// <summary>
/// Command that moves the wrapped object one grid step right; Reverse moves it left again.
/// </summary>
public class MoveRight : Command
{
    private IMoveable _moveable;

    public MoveRight(IMoveable moveable)
    {
        _moveable = moveable;
    }

    public override void Execute()
    {
        _moveable.Move(Grid3.Right);
    }

    public override void Reverse()
    {
        _moveable.Move(Grid3.Left);
    }
}
