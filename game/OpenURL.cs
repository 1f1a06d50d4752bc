using UnityEngine;

/// <summary>
/// Opens the URL string in URL through Application.OpenURL when OpenLink is called.
/// </summary>
public class OpenURL : MonoBehaviour
{
    public string URL;

    public void OpenLink()
    {
        Application.OpenURL(URL);
    }
}
