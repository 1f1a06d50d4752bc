/*
 * Destroys its own GameObject at Start when GameController reports being in game.
 */
using Cube;
using UnityEngine;

public class DestroySelf : MonoBehaviour
{
    private void Start()
    {
        if (GameController.IsInGame())
            Destroy(gameObject);
    }
}
