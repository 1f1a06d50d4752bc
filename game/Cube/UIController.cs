using System;
using UnityEngine;
using UnityEngine.Events;

namespace Cube
{
    /// <summary>
    /// Shows and hides a panel through its Canvas. With an Animator that has a "Show" or "Hide"
    /// state, that state plays and its end event (ShowAnimationFinished, HideAnimationFinished)
    /// completes the call; without one it completes at once. _onShown is raised as the panel
    /// shows, _onHidden once it is hidden.
    /// </summary>
    public class UIController : MonoBehaviour
    {
        private const string ShowState = "Show";
        private const string HideState = "Hide";

        [SerializeField] private UnityEvent _onShown = new UnityEvent();
        [SerializeField] private UnityEvent _onHidden = new UnityEvent();

        private Canvas _canvas;
        private Action _onShowFinished;
        private Action _onHideFinished;

        /// <summary>
        /// The Canvas on this object, found on first use so it works before Awake.
        /// </summary>
        public Canvas CanvasComponent
        {
            get
            {
                if (!_canvas) _canvas = GetComponent<Canvas>();
                return _canvas;
            }
        }

        public void Show()
        {
            Show(null);
        }

        public void Show(Action onShown)
        {
            CanvasComponent.enabled = true;
            _onShowFinished = onShown;
            _onShown.Invoke();
            if (!PlayState(ShowState)) ShowAnimationFinished();
        }

        public void Hide()
        {
            Hide(null);
        }

        public void Hide(Action onHidden)
        {
            _onHideFinished = onHidden;
            if (!PlayState(HideState)) HideAnimationFinished();
        }

        // Animation event at the end of the Show state.
        private void ShowAnimationFinished()
        {
            Action onShown = _onShowFinished;
            _onShowFinished = null;
            onShown?.Invoke();
        }

        // Animation event at the end of the Hide state.
        private void HideAnimationFinished()
        {
            CanvasComponent.enabled = false;
            _onHidden.Invoke();
            Action onHidden = _onHideFinished;
            _onHideFinished = null;
            onHidden?.Invoke();
        }

        private bool PlayState(string state)
        {
            Animator animator = GetComponent<Animator>();
            if (!animator || !animator.HasState(0, Animator.StringToHash(state))) return false;
            animator.Play(state, 0, 0f);
            return true;
        }
    }
}
