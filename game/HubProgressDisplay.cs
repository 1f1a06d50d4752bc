/*
 * Holds a hub progress icon prefab reference; Start and Update are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class HubProgressDisplay : MonoBehaviour
{
    [SerializeField] private Image _hubProgressIconPrefab;

    private void Start()
    {
    }

    private void Update()
    {
    }
}
