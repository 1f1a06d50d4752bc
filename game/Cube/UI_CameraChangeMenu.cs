/*
 * Menu that moves the menu camera on open, from wherever it currently is to _cameraSetTransform's
 * local position and rotation, over _cameraTransitionSeconds along _cameraTransitionCurve.
 * CloseMenu stops any running move and clears the recorded start pose. The move is relative to the
 * pose captured when it starts.
 */
using System.Collections;
using UnityEngine;

namespace Cube
{
    public class UI_CameraChangeMenu : UI_Menu
    {
        [Header("Camera Movement Settings")]
        [SerializeField] private Transform _cameraSetTransform;
        [SerializeField] private AnimationCurve _cameraTransitionCurve;
        [SerializeField] private float _cameraTransitionSeconds;
        private Vector3 _startCameraLocalPosition;
        private Quaternion _startCameraLocalRotation;
        [SerializeField] protected Coroutine _runningCameraCoroutine;

        protected override void Awake()
        {
            base.Awake();
            // An empty curve would hold the camera at its start, so a linear 0-to-1 ramp replaces
            // it.
            if (_cameraTransitionCurve.length == 0)
            {
                _cameraTransitionCurve = AnimationCurve.Linear(0F, 0F, 1F, 1F);
            }
        }

        private void Start()
        {
        }

        public override void OpenMenu()
        {
            _runningCameraCoroutine = StartCoroutine(CameraMovementCoroutine(_cameraTransitionSeconds, _cameraTransitionCurve));
        }

        public override void CloseMenu()
        {
            if (_runningCameraCoroutine != null)
            {
                // Stopping leaves the camera wherever the interrupted move had reached.
                StopCoroutine(_runningCameraCoroutine);
            }

            _runningCameraCoroutine = null;
            _startCameraLocalPosition = default;
            _startCameraLocalRotation = default;
        }

        private void Update()
        {
        }

        protected IEnumerator CameraMovementCoroutine(float targetSeconds, AnimationCurve transitionCurve)
        {
            // Exits when GameController.Instance is null or has no menuCamera, which also keeps
            // the Set... helpers from being reached without a camera.
            if (!GameController.Instance?.menuCamera) yield break;
            _startCameraLocalPosition = GameController.Instance.menuCamera.transform.localPosition;
            _startCameraLocalRotation = GameController.Instance.menuCamera.transform.localRotation;

            var movementFraction = 0F;
            var currentSeconds = 0F;
            var currentCurveValue = 0F;

            while (currentSeconds < targetSeconds)
            {
                yield return null;
                currentSeconds += Time.deltaTime;
                // With targetSeconds 2 and 0.5 s elapsed, the fraction is 0.25. A linear curve
                // then moves the camera a quarter of the way.
                movementFraction = currentSeconds / targetSeconds;
                currentCurveValue = transitionCurve.Evaluate(movementFraction);
                SetCameraTransitionPosition(currentCurveValue);
                SetCameraTransitionRotation(currentCurveValue);
            }

            // Evaluating at exactly 1 after the loop lands the camera on the curve's end value,
            // even if the last frame overshot or targetSeconds was 0.
            movementFraction = 1F;
            currentCurveValue = transitionCurve.Evaluate(movementFraction);
            SetCameraTransitionPosition(currentCurveValue);
            SetCameraTransitionRotation(currentCurveValue);
        }

        private void SetCameraTransitionPosition(float currentCurveValue)
        {
            // Both values are local, so they line up only relative to each transform's own parent.
            Vector3 localPosition = Vector3.Lerp(_startCameraLocalPosition, _cameraSetTransform.localPosition, currentCurveValue);
            GameController.Instance.menuCamera.transform.localPosition = localPosition;
        }

        private void SetCameraTransitionRotation(float currentCurveValue)
        {
            Quaternion localQuaternion = Quaternion.Lerp(_startCameraLocalRotation, _cameraSetTransform.localRotation, currentCurveValue);
            GameController.Instance.menuCamera.transform.localRotation = localQuaternion;
        }
    }
}
