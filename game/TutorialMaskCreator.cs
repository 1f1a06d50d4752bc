/*
 * Singleton that builds a screen-sized mask texture for its RawImage: black everywhere except
 * inside an excluded rectangle. A second instance throws in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class TutorialMaskCreator : MonoBehaviour
{
    Texture2D customMask;
    RawImage maskImage;
    Color defCol = Color.black;

    public static TutorialMaskCreator Instance;

    void Awake()
    {
        maskImage = GetComponent<RawImage>();

        if (Instance)
        {
            throw new System.InvalidOperationException(string.Empty + GetType() + "Already Has An Instance");
        }
        else
        {
            Instance = this;
        }
    }

    void CreateMask(Rect excludeRect)
    {
        customMask = new Texture2D(Screen.width, Screen.height);
        for (int y = 0; y < customMask.height; y++)
        {
            for (int x = 0; x < customMask.width; x++)
            {
                // Pixels inside excludeRect are never written, so they keep the new texture's
                // initial contents and form the cut-out. Coordinates are in screen pixels.
                if (excludeRect.Contains(new Vector2(x, y))) continue;
                customMask.SetPixel(x, y, defCol);
            }
        }

        // Apply uploads the SetPixel changes; without it the image would not show them.
        customMask.Apply();
        maskImage.texture = customMask;
    }
}
