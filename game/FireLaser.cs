/*
 * Command that fires the wrapped laser forward; it cannot be undone, and Reverse throws
 * InvalidOperationException.
 */
using Cube;
using System;

public class FireLaser : Command
{
    private Laser _laser;

    public FireLaser(Laser laser)
    {
        _laser = laser;
    }

    public override void Execute()
    {
        _laser.FireLaser(Direction.Forward);
    }

    public override void Reverse()
    {
        throw new InvalidOperationException();
    }
}
