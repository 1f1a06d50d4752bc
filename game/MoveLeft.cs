/// <summary>
/// Command that moves the wrapped object one grid step left; Reverse moves it right again.
/// </summary>
public class MoveLeft : Command
{
    private IMoveable _moveable;

    public MoveLeft(IMoveable moveable)
    {
        _moveable = moveable;
    }

    public override void Execute()
    {
        _moveable.Move(Grid3.Left);
    }

    public override void Reverse()
    {
        _moveable.Move(Grid3.Right);
    }
}
