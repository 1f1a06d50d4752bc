/// <summary>
/// Something that turns a quarter about its up axis, Direction.Left or Direction.Right.
/// </summary>
public interface IRotatable
{
    void Rotate(Direction direction);
}
