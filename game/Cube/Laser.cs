/*
 * Draws a straight laser beam with the required LineRenderer. Start applies width and color once,
 * and FireLaser shows the beam from this object along its forward axis, while StopLaser hides it.
 */
using UnityEngine;

namespace Cube
{
    [RequireComponent(typeof(LineRenderer))]
    public class Laser : MonoBehaviour
    {
        public float laserWidth = 1f;

        public float noise = 1f;
        public bool isFiring;

        private Vector3 endPosition;
        private LineRenderer lineRenderer;

        public Color color = Color.red;

        // Initialize lineRenderer etc.
        void Start()
        {
            lineRenderer = GetComponent<LineRenderer>();
            // Width and color are applied only here, so changing the fields later does not restyle
            // the beam.
            lineRenderer.startWidth = laserWidth;
            lineRenderer.endWidth = laserWidth;
            lineRenderer.startColor = color;
            lineRenderer.endColor = color;
        }

        public void FireLaser(Direction direction)
        {
            isFiring = true;
            lineRenderer.enabled = true;
            lineRenderer.SetPosition(0, transform.position);

            // The end point is 100 units along this object's forward axis.
            lineRenderer.SetPosition(1, transform.position + transform.forward * 100);
        }
        
        private void StopLaser()
        {
            isFiring = false;
            lineRenderer.enabled = false;
        }
    }
}
