/*
 * Each LateUpdate, once the followed camera has settled, two rays are cast from just above the
 * camera toward the follow target. Every mesh renderer hit, along with its children, gets all its
 * material slots swapped to one transparency material, and the originals are remembered. Renderers
 * not hit in the current pass get their originals back and are forgotten. The map of originals is
 * the only record of what was swapped, so ClearTransparencies restores everything.
 */
using CodeBlocks;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cube
{
    public class CameraTransparencies : MonoBehaviour
    {
        [SerializeField]
        Transform cameraTransform;
        [SerializeField]
        CameraFollowTransform cameraFollow;

        [SerializeField]
        Material _transparencyMaterial;

        // dictionaries allow us to store two values that are connected
        Dictionary<MeshRenderer, Material[]> transparentMeshMaterialsMap = new Dictionary<MeshRenderer, Material[]>();
        Color fadeColor;
        /// <summary>
        /// Rebuilt on each pass; any mapped renderer missing from it is restored.
        /// </summary>
        HashSet<MeshRenderer> raycastHitObjectList = new HashSet<MeshRenderer>();

        /// <summary>
        /// Fixed buffers: RaycastNonAlloc drops hits beyond 100 per ray.
        /// </summary>
        private RaycastHit[] _lowerRayHits = new RaycastHit[100];
        private RaycastHit[] _upperRayHits = new RaycastHit[100];
        [SerializeField]
        private LayerMask _layerMask;

        [SerializeField]
        private float _playerCubeSize = 1f;

        List<MeshRenderer> renderers;

        // Start is called before the first frame update
        void Start()
        {
            // Falls back to this object's transform when none is assigned.
            if (cameraTransform == null)
            {
                cameraTransform = transform;
            }
        }

        // Update is called once per frame
        void LateUpdate()
        {
            // While the camera is moving, no pass runs, so the current transparencies stay frozen
            // until it settles.
            if (cameraFollow?._followTransform && cameraFollow.isActiveAndEnabled &&
                !cameraFollow.IsMoving)
            {
                ProcessTransparencies();
            }
        }

        internal void ProcessTransparencies()
        {
            // Reset the raycast hit object list. We will add all the objects that is being hit in this frame.
            raycastHitObjectList.Clear();

            // With the camera 10 units from the target and a size of 1, both rays are 9 units
            // long.
            var distance = (Vector3.Distance(cameraTransform.position, cameraFollow._followTransform.position) - _playerCubeSize);
            // The two rays start 0.05 and 0.25 units up along the camera's up axis, so thin
            // occluders near the line of sight are caught.
            var lowerHitCount = Physics.RaycastNonAlloc(cameraTransform.position + cameraTransform.up * 0.05f, (cameraFollow._followTransform.position - cameraTransform.position), _lowerRayHits, distance, _layerMask);
            var upperHitCount = Physics.RaycastNonAlloc(cameraTransform.position + cameraTransform.up * 0.25f, (cameraFollow._followTransform.position - cameraTransform.position), _upperRayHits, distance, _layerMask);
            
            for (var i = 0; i < lowerHitCount; i++)
            {
                ProcessHit(_lowerRayHits[i]);
            }

            for (var i = 0; i < upperHitCount; i++)
            {
                ProcessHit(_upperRayHits[i]);
            }

            RemoveInvalidTransparencies();
        }

        // Process each raycast hit. 
        private void ProcessHit(RaycastHit hit)
        {
            // Hits whose transform sits at the camera position are skipped.
            if (hit.transform.position == cameraTransform.position)
            {
                return;
            }

            // IsValidObject returns true for every hit, so no hit is filtered here.
            if (IsValidObject(hit))
            {
                renderers = GetMeshRenderersOnObjectAndChildren(hit.transform.gameObject);
                
                foreach (var renderer in renderers)
                {
                    // Add to raycast hit object lis
                    raycastHitObjectList.Add(renderer);

                    // Store object info in map if not already present
                    if (!transparentMeshMaterialsMap.Keys.Contains(renderer))
                    {
                        transparentMeshMaterialsMap.Add(renderer, renderer.materials);

                        // The slot count is kept and every slot gets the same transparency
                        // material.
                        Material[] newMaterials = renderer.materials;
                        for (int i = 0; i < newMaterials.Length; i++)
                        {
                            newMaterials[i] = _transparencyMaterial;
                        }
                        renderer.materials = newMaterials;
                    }
                    
                }
            }
        }

        // Filter logic for what counts as a transparent-able object
        private bool IsValidObject(RaycastHit hit)
        {
            return true;
        }

        internal void ClearTransparencies()
        {
            raycastHitObjectList.Clear();
            RemoveInvalidTransparencies();
        }

        // Remove invalid material changes
        private void RemoveInvalidTransparencies()
        {
            // ToList takes a snapshot so entries can be removed while looping.
            foreach (var materialMap in transparentMeshMaterialsMap.ToList())
            {
                MeshRenderer renderer = materialMap.Key;
                Material[] mats = materialMap.Value;

                // A destroyed renderer compares equal to null in Unity; its entry is dropped
                // without restoring anything.
                if (renderer == null)
                {
                    transparentMeshMaterialsMap.Remove(renderer);
                }
                else if (!raycastHitObjectList.Contains(renderer))
                {
                    transparentMeshMaterialsMap.Remove(renderer);
                    renderer.materials = mats;
                }
            }
        }

        /// <summary>
        /// GetComponentsInChildren already includes the root's own renderers, so the AddRange can
        /// repeat them; the HashSet and the map key check absorb the duplicates.
        /// </summary>
        internal static List<MeshRenderer> GetMeshRenderersOnObjectAndChildren(GameObject gameObject)
        {
            List<MeshRenderer> allRenderers = new List<MeshRenderer>(gameObject.GetComponentsInChildren<MeshRenderer>());
            allRenderers.AddRange(gameObject.GetComponents<MeshRenderer>());
            return allRenderers;
        }
    }
}
