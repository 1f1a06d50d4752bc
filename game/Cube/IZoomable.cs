/*
 * Declares one method, ZoomToggle, taking no argument and returning nothing.
 */
namespace Cube
{
    public interface IZoomable
    {
        void ZoomToggle();
    }
}
