/*
 * Plays the assigned clip through AudioController when a pointer is released over this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cube
{
    public class UI_PlaySFXOnPointerUp : MonoBehaviour, IPointerUpHandler
    {
        public AudioClip SFXToPlay;
        public void OnPointerUp(PointerEventData eventData)
        {
            AudioController.PlaySFX(SFXToPlay, false, false);
        }
    }
}
