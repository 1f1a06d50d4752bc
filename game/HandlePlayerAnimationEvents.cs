/*
 * Forwards the enter-level and exit-level animation-finished calls to UnityEvents that are wired
 * up in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HandlePlayerAnimationEvents : MonoBehaviour
{
    public UnityEvent EnterLevelAnimationFinishedEvent;
    public UnityEvent ExitLevelAnimationFinishedEvent;

    public void EnterLevelAnimationFinished()
    {
        EnterLevelAnimationFinishedEvent.Invoke();
    }

    public void ExitLevelAnimationFinished()
    {
            ExitLevelAnimationFinishedEvent.Invoke();
    }
}
