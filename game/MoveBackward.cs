/// <summary>
/// Command that moves the wrapped object one grid step backward; Reverse moves it forward again.
/// </summary>
public class MoveBackward : Command
{
    private IMoveable _moveable;

    public MoveBackward(IMoveable moveable)
    {
        _moveable = moveable;
    }

    public override void Execute()
    {
        _moveable.Move(Grid3.Backward);
    }

    public override void Reverse()
    {
        _moveable.Move(Grid3.Forward);
    }
}
