/// <summary>
/// Base for actions that run through Execute and that subclasses may undo through Reverse.
/// </summary>
public abstract class Command
{
    public abstract void Execute();

    public abstract void Reverse();
}
