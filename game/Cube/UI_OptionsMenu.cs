/*
 * Options menu that inherits all of its behaviour from UI_CameraChangeMenu.
 */
using UnityEngine;

namespace Cube
{
    public class UI_OptionsMenu : UI_CameraChangeMenu
    {
    }
}
