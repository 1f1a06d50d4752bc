using UnityEngine;

/// <summary>
/// Mirrors this component's enabled state onto obj: enabling it activates obj, disabling
/// deactivates it.
/// </summary>
public class ToggleObjectOnEnableDisable : MonoBehaviour
{
    [SerializeField] GameObject obj;

    private void OnEnable()
    {
        obj.SetActive(true);
    }

    private void OnDisable()
    {
        obj.SetActive(false);
    }
}
