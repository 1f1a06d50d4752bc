/// <summary>
/// Something that moves one grid step at a time.
/// </summary>
public interface IMoveable
{
    void Move(Grid3 moveDirection);
}
