/// <summary>
/// Command that moves the wrapped object one grid step forward; Reverse moves it backward again.
/// </summary>
public class MoveForward : Command
{
    private IMoveable _moveable;

    public MoveForward(IMoveable moveable)
    {
        _moveable = moveable;
    }

    public override void Execute()
    {
        _moveable.Move(Grid3.Forward);
    }

    public override void Reverse()
    {
        _moveable.Move(Grid3.Backward);
    }
}
