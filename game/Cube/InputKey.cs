using System.Collections.Generic;
using UnityEngine;

namespace Cube
{

    /* Custom class to store the input keys for different 
    * movements, also provides method to utilize them. 
    * This also allows for controllers to be easily changed
    * if wanted in the future.
    */

    [System.Serializable]
    public class InputKey
    {
        /* contains the key input for a certain control */
        public List<KeyCode> InputKeys;

        public InputKey(List<KeyCode> inputKeys)
        {
            InputKeys = inputKeys;
        }

        /* returns true if the a any of the keys in list for this 
        * object was pressed down this frame */
        public bool KeyDown()
        {
            // Each of these checks returns true if any listed key matches. An empty list always
            // gives false, and a null list throws.
            foreach (var key in InputKeys)
            {
                if (Input.GetKeyDown(key))
                {
                    return true;
                }
            }

            return false;
        }

        /* returns true if the a any of the keys in list for this 
        * object is being held this frame */
        public bool KeyHeld()
        {
            foreach (var key in InputKeys)
            {
                if (Input.GetKey(key))
                {
                    return true;
                }
            }

            return false;
        }

        /* returns true if the any of the keys in list for this 
        * object was released this frame */
        public bool KeyUp()
        {
            foreach (var key in InputKeys)
            {
                if (Input.GetKeyUp(key))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
