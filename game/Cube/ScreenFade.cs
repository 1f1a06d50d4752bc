/*
 * Fades a CanvasGroup's alpha to 1 or 0 over _fadeInSeconds along _fadeInCurve, after
 * _delaySeconds. Both directions share that duration and curve, and each raises its own UnityEvent
 * once the final alpha is set. The GraphicRaycaster, if present, only takes input while fully
 * shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Cube
{
    [RequireComponent(typeof(CanvasGroup))]
    public class ScreenFade : MonoBehaviour
    {
        internal CanvasGroup _canvasGroup;
        private GraphicRaycaster _graphicRaycaster;
        public float _delaySeconds = 0F;
        public float _fadeInSeconds;
        public AnimationCurve _fadeInCurve;
        [SerializeField] private UnityEvent _fadeOutDoneEvent;
        [SerializeField] private UnityEvent _fadeInDoneEvent;

        void Awake()
        {
            _canvasGroup = this.GetComponent<CanvasGroup>();
            _graphicRaycaster = GetComponent<GraphicRaycaster>();

            // An empty curve would evaluate to 0 everywhere and the fade would never move, so a
            // linear 0-to-1 ramp replaces it.
            if (_fadeInCurve.length == 0)
            {
                _fadeInCurve = AnimationCurve.Linear(0F, 0F, 1F, 1F);
            }
        }


        public void FadeIn()
        {
            StartCoroutine(FadeInCoroutine());
        }

        public void FadeOut()
        {
            StartCoroutine(FadeOutCoroutine());
        }

        IEnumerator FadeInCoroutine()
        {
            yield return new WaitForSeconds(_delaySeconds);

            // The object is activated after the delay, so a hidden screen stays hidden until the
            // fade actually starts.
            gameObject.SetActive(true);
            float startAlpha = _canvasGroup.alpha;
            // Only the remaining gap to 1 is animated. Starting at 0.4 with a linear curve, alpha
            // is 0.4 + 0.6 * 0.5 = 0.7 halfway through.
            float distanceAlpha = 1F - startAlpha;

            float currentSeconds = default;
            float progressFraction = 0F;

            // With _fadeInSeconds at 0 the loop is skipped and alpha jumps straight to its end
            // value.
            while (currentSeconds < _fadeInSeconds)
            {
                yield return null;
                currentSeconds += Time.deltaTime;
                progressFraction = currentSeconds / _fadeInSeconds;
                _canvasGroup.alpha = startAlpha + distanceAlpha * _fadeInCurve.Evaluate(progressFraction);
            }

            // The last frame can overshoot or stop short of the curve's end, so alpha is set
            // exactly.
            _canvasGroup.alpha = 1F;
            if (_graphicRaycaster)
            {
                // Input is only re-enabled once the screen is fully opaque.
                _graphicRaycaster.enabled = true;
            }

            _fadeInDoneEvent.Invoke();
        }

        IEnumerator FadeOutCoroutine()
        {
            yield return new WaitForSeconds(_delaySeconds);

            // Raycasts are switched off before fading, so the screen stops taking clicks as soon
            // as it starts to disappear.
            if (_graphicRaycaster)
            {
                _graphicRaycaster.enabled = false;
            }

            float startAlpha = _canvasGroup.alpha;
            float distanceAlpha = startAlpha;

            float currentSeconds = default;
            float progressFraction = 0F;

            while (currentSeconds < _fadeInSeconds)
            {
                yield return null;
                currentSeconds += Time.deltaTime;
                progressFraction = currentSeconds / _fadeInSeconds;
                // Subtracting start * curve takes alpha from its current value down to 0. From 0.8
                // at a curve value of 0.25, alpha is 0.6.
                _canvasGroup.alpha = startAlpha - (distanceAlpha * _fadeInCurve.Evaluate(progressFraction));
            }

            _canvasGroup.alpha = 0F;
            _fadeOutDoneEvent.Invoke();
        }
    }
}
