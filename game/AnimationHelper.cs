using UnityEngine;

/// <summary>
/// Plays a state by name on the Animator of this object; with no Animator or no such state it
/// does nothing. The states' animation events reach the other components of the object.
/// </summary>
public class AnimationHelper : MonoBehaviour
{
    public void PlayAnimationByName(string stateName)
    {
        PlayAnimationByName(stateName, false);
    }

    /// <summary>
    /// With restart, the state plays from its start even when it is already playing.
    /// </summary>
    public void PlayAnimationByName(string stateName, bool restart)
    {
        Animator animator = GetComponent<Animator>();
        if (!animator || !animator.HasState(0, Animator.StringToHash(stateName))) return;
        if (restart) animator.Play(stateName, 0, 0f);
        else animator.Play(stateName);
    }
}
