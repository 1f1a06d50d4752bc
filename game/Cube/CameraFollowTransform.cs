/*
 * Each LateUpdate moves a container transform toward a follow target at a capped speed. It eases a
 * separate child transform's local yaw toward a target angle, which Rotate changes in 90-degree
 * steps, and eases the container's rotation toward a target rotation. IsMoving is recomputed every
 * frame from distance and angle thresholds. Together with the shared IsZooming flag and
 * CubeIsMoving, it gates both Rotate and ZoomToggle. ZoomToggle flips the shared isZoomed flag and
 * starts a coroutine that slides the camera's local position along its own forward and up axes,
 * clearing IsZooming when it ends. Objects tagged MovableCube skip both the OnEnable setup and the
 * per-frame follow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cube
{
    /// <summary>
    /// CameraInputControls finds this component through the IRotatable and IZoomable interfaces and
    /// drives it through them.
    /// </summary>
    public class CameraFollowTransform : MonoBehaviour, IRotatable, IZoomable
    {
        [Header("Follow Details")]
        [SerializeField] internal Transform _followTransform;
        /// <summary>
        /// Read both as units per second for the position step and as a per-second lerp factor for
        /// both rotations; at 0 the camera never moves or turns.
        /// </summary>
        [SerializeField] float _maxMoveSpeed = 0.0f;

        [Header("Camera Transforms")]
        [SerializeField] Transform _camContainerTransform;
        // NOTE: we split x and y rotations, because the camera was flickering 
        // in itch editor when all rotation was on the container. From testing 
        // It seemed to be like a side effect of the render limit frames and 
        // quaternion in 3D rotations
        [SerializeField] internal Transform _yRotationTransform;
        [SerializeField] internal Transform _camTransform;

        /// <summary>
        /// Target yaw in degrees for the y-rotation child; Rotate's modulo keeps it strictly
        /// between -360 and 360.
        /// </summary>
        internal float _targetYRotation = 0f;
        /// <summary>
        /// Set by SetRotation, or copied from a non-Player follow target each frame when the
        /// GameController flag is on.
        /// </summary>
        Quaternion _targetRotation;

        private float _rotationSpeed = 75f;

        [HideInInspector]
        public bool IsMoving = false;
        [HideInInspector]
        public bool CubeIsMoving = false;

        public Quaternion TargetRotation { get => _targetRotation; }
        public float RotationSpeed
        {
            get => _rotationSpeed;
            set => _rotationSpeed = value;
        }

        [SerializeField, Range(0f, 10f)]
        private int zoomForwardDirectionRatio = 5;
        [SerializeField, Range(0f, 10f)]
        private int zoomUpwardsDirectionRatio = 1;
        [SerializeField, Range(0f, 10f)]
        private float zoomDistance = 5.0f;
        [SerializeField, Range(0f, 2f)]
        private float zoomTime = 0.5f;
        public AnimationCurve zoomCurve;

        // shared flags tracking the zoom state of the camera
        [SerializeField]
        private BoolVariable IsZooming;
        [SerializeField]
        private BoolVariable isZoomed;

        /// <summary>
        /// MovableCube-tagged objects keep their parent and skip registration.
        /// </summary>
        private void OnEnable()
        {
            if (tag == "MovableCube")
            {
                return;
            }

            transform.SetParent(null);

            // Clearing the shared flag on enable stops a stale true from blocking ZoomToggle and
            // Rotate.
            IsZooming.Value = false;

            // Registers this object as the cube camera and hides the menu camera, but only when a
            // GameController exists.
            if (GameController.Instance)
            {
                GameController.Instance.CubeCam = gameObject;
                GameController.Instance.menuCamera.gameObject.SetActive(false);
            }
        }

        private void LateUpdate()
        {
            // use a local bool that does not depend on the Cube Movement, as unsubscribing and resubscribing was bug prone
            IsMoving = false;

            if (_camContainerTransform == null || _followTransform == null)
            {
                return;
            }

            // do not que the movement moving until the target has finished resetting
            if (!_followTransform.gameObject.activeSelf)
            {
                return;
            }

            if (tag == "MovableCube")
            {
                return;
            }

            // One threshold serves both checks below: 15 world units for position and 15 degrees
            // for yaw.
            const float movementCompleteDistance = 15f;

            // move the follow position to the target position
            Vector3 currentCamPosition = _camContainerTransform.position;
            Vector3 targetPosition = _followTransform.position;

            // MoveTowards never overshoots, so the step is capped by the remaining distance; for
            // example, a speed of 20 at 0.02 s per frame moves at most 0.4 units.
            float speed = _maxMoveSpeed * Time.deltaTime;
            _camContainerTransform.position = Vector3.MoveTowards(currentCamPosition, targetPosition, speed);

            // still counts as moving while the distance exceeds the threshold
            float dist = Vector3.Distance(_camContainerTransform.position, _followTransform.position);
            if (dist > movementCompleteDistance)
            {
                IsMoving = true;
            }

            // rotate the follow transform y towards the desired y
            float desiredYRotation = _targetYRotation;
            // With a factor of 20 × 0.02 = 0.4, each frame covers 40% of the remaining angle, so
            // the motion eases out; a factor of 1 or more snaps straight to the target.
            _yRotationTransform.localRotation = Quaternion.Lerp(_yRotationTransform.localRotation, Quaternion.Euler(0f, desiredYRotation, 0f), _maxMoveSpeed * Time.deltaTime);

            // After Rotate(Right) from 0 the gap starts at 90 degrees, so IsMoving stays true
            // until the yaw is within 15 degrees of 90.
            if (Quaternion.Angle(_yRotationTransform.localRotation ,Quaternion.Euler(0f, _targetYRotation, 0f)) > movementCompleteDistance)
            {
                IsMoving = true;
            }

            // When following something not tagged Player with the GameController flag on, the
            // container takes the target's full rotation; otherwise it keeps whatever SetRotation
            // last set.
            if (_followTransform.tag != "Player" && GameController.Instance._robotCameraFollowRotation)
            {
                _targetRotation = _followTransform.rotation;
            }

            _camContainerTransform.rotation = Quaternion.Lerp(_camContainerTransform.rotation, _targetRotation, _maxMoveSpeed * Time.deltaTime);
        }

        private bool CheckCanZoom()
        {
            return !(IsZooming.Value || IsMoving || CubeIsMoving);
        }

        /// <summary>
        /// The zoom state is flipped before the coroutine starts, because Zoom reads isZoomed to
        /// choose its direction.
        /// </summary>
        public void ZoomToggle()
        {
            if (CheckCanZoom())
            {
                isZoomed.Value = !isZoomed.Value;
                IsZooming.Value = true;
                StartCoroutine(Zoom(zoomTime));
            }
        }

        /// <summary>
        /// The offset is computed once from the camera's local rotation: with identity rotation and
        /// ratios 5 and 1 it is (0, 1, 5). distanceBetweenStartAndEnd is the distance from the
        /// start position to that offset vector, and it scales the step size.
        /// </summary>
        private IEnumerator Zoom(float time)
        {
            Vector3 startPosition = Vector3.zero;
            Vector3 camTransComputedForward = Vector3.zero;
            Vector3 camTransComputedUpwards = Vector3.zero;
            float distanceBetweenStartAndEnd = 0;

            startPosition = _camTransform.localPosition;
            camTransComputedForward = _camTransform.localRotation * Vector3.forward * zoomForwardDirectionRatio;
            camTransComputedUpwards = _camTransform.localRotation * Vector3.up * zoomUpwardsDirectionRatio;
            distanceBetweenStartAndEnd = Vector3.Distance(startPosition, camTransComputedForward + camTransComputedUpwards);


            float t = 0f;
            // The loop ends after the given time has elapsed, whether or not the target was
            // reached.
            while (t < time)
            {
                // Zooming in moves by the offset from where the zoom started, zooming out moves back by it.
                Vector3 zoomTargetPosition = startPosition + (isZoomed.Value ? 1 : -1) * (camTransComputedForward + camTransComputedUpwards);

                // Dividing by time makes a shorter zoomTime take larger steps per frame; the
                // elapsed t, the total time and zoomCurve go to CubeMethods.MoveTowards.
                _camTransform.localPosition = CubeMethods.MoveTowards(_camTransform.localPosition, zoomTargetPosition,
                    distanceBetweenStartAndEnd * zoomDistance * Time.deltaTime / time, t, time, zoomCurve);

                t += Time.deltaTime;
                yield return null;
            }

            // One extra frame passes before the flags clear and Rotate and ZoomToggle can run
            // again.
            yield return null;
            IsMoving = false;
            IsZooming.Value = false;
        }

        /// <summary>
        /// Taking the target's world yaw lines the camera up with it, so the first frames do not
        /// swing around.
        /// </summary>
        internal void SetTarget(Transform targetTransform)
        {
            _followTransform = targetTransform;
            _targetYRotation = _followTransform.eulerAngles.y;
        }

        /// <summary>
        /// Moves this component's own transform, not the container that LateUpdate eases.
        /// </summary>
        public void ResetPositionToTarget()
        {
            transform.position = _followTransform.position;
        }

        /// <summary>
        /// Sets the container rotation at once by adding axis × angle to its Euler angles; the next
        /// LateUpdate then eases it back toward _targetRotation.
        /// </summary>
        public void SetDownDirection(Vector3 rotationAxis, float rotationAngle)
        {
            Vector3 newRotation = _camContainerTransform.rotation.eulerAngles + rotationAxis * rotationAngle;
            _camContainerTransform.rotation = Quaternion.Euler(newRotation);
        }

        /// <summary>
        /// Each accepted call changes the target yaw by 90 degrees, and further calls are ignored
        /// until IsMoving clears.
        /// </summary>
        public void Rotate(Direction direction)
        {
            if (IsMoving || IsZooming.Value)
            {
                return;
            }

            IsMoving = true;

            switch (direction)
            {
                case Direction.Left:
                    _targetYRotation -= 90;
                    break;
                case Direction.Right:
                    _targetYRotation += 90;
                    break;
            }

            // C# % keeps the sign: 0 - 90 stays -90, while 270 + 90 becomes 0.
            _targetYRotation %= 360;
        }

        /// <summary>
        /// -1.25 works as a sentinel meaning leave the target yaw alone, so that exact yaw can't be
        /// set through this method.
        /// </summary>
        public void SetRotation(Quaternion rotationToSet, float yRotation = -1.25f)
        {
            _targetRotation = rotationToSet;
            if(yRotation != -1.25f)
            {
                _targetYRotation = yRotation;
            }
        }
    }
}
