using UnityEngine;

public class StoreLinker : MonoBehaviour
{
    [SerializeField] private string _appleStoreId;

    public void OpenStoreLink()
    {
        // Android market link built from this app's own identifier.
        Application.OpenURL("market://details?id=" + Application.identifier);
    }
}
