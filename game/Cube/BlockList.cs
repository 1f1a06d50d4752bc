/*
 * Scene component whose serialised lists map block and surface type values to prefabs, display
 * names and sprites. These are read through static getters once Awake has stored the component in
 * Instance. The lists are parallel and must follow enum order: each getter uses the enum value
 * minus one as the index, so type 1 sits at index 0. A value past the end of a list logs a warning
 * and returns the first entry instead.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cube
{
    /// <summary>
    /// Overall class for accessing all block prefabs in-game
    /// </summary>
    public class BlockList : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. The static getters read through it, so calling them before a BlockList has
        /// woken throws NullReferenceException.
        /// </summary>
        public static BlockList Instance;

        [SerializeField] private List<string> _blockNames;
        [SerializeField] private List<GameObject> _blockPrefabs;
        [SerializeField] private List<Sprite> _blockImages;

        [SerializeField] private List<string> _surfaceNames;
        [SerializeField] private List<GameObject> _surfacePrefabs;
        [SerializeField] private List<Sprite> _surfaceImages;

        /// <summary>
        /// These properties create empty lists on demand, but the static getters read the fields
        /// directly and do not.
        /// </summary>
        public List<string> BlockNames {
            get { if (_blockNames == null)
                {
                    _blockNames = new List<string>();
                }
                return _blockNames;
            }
            set { _blockNames = value; }
        }

        public List<GameObject> BlockPrefabs
        {
            get
            {
                if (_blockPrefabs == null)
                {
                    _blockPrefabs = new List<GameObject>();
                }
                return _blockPrefabs;
            }
            set { _blockPrefabs = value; }
        }

        public List<Sprite> BlockImages
        {
            get
            {
                if (_blockImages == null)
                {
                    _blockImages = new List<Sprite>();
                }
                return _blockImages;
            }
            set { _blockImages = value; }
        }

        public List<string> SurfaceNames
        {
            get
            {
                if (_surfaceNames == null)
                {
                    _surfaceNames = new List<string>();
                }
                return _surfaceNames;
            }
            set { _surfaceNames = value; }
        }

        public List<GameObject> SurfacePrefabs
        {
            get
            {
                if (_surfacePrefabs == null)
                {
                    _surfacePrefabs = new List<GameObject>();
                }
                return _surfacePrefabs;
            }
            set { _surfacePrefabs = value; }
        }

        public List<Sprite> surfaceImages
        {
            get
            {
                if (_surfaceImages == null)
                {
                    _surfaceImages = new List<Sprite>();
                }
                return _surfaceImages;
            }
            set { _surfaceImages = value; }
        }

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Block type 3 reads index 2. With four prefabs, type 9 gives index 8, past the end, so
        /// prefab 0 is returned. A value of 0 or less gives a negative index that the range check
        /// does not cover, and List indexing throws ArgumentOutOfRangeException, as it also does
        /// for an empty list; LevelLoader catches this as an ArgumentException.
        /// </summary>
        public static GameObject GetBlockPrefab(BlockTypes blockType)
        {
            if (((int)blockType - 1) >= Instance._blockPrefabs.Count)
            {
                Debug.LogWarning("Unrecognised Block Type in Level, Replace With Default");
                return Instance._blockPrefabs[0];
            }
            return Instance._blockPrefabs[(int)blockType - 1];
        }

        /// <summary>
        /// Uses the same index scheme as GetBlockPrefab, applied to the names list.
        /// </summary>
        public static string GetBlockName(BlockTypes blockType)
        {
            if (((int)blockType - 1) >= Instance._blockNames.Count)
            {
                Debug.LogWarning("Unrecognised Block Type in Level, Replace With Default");
                return Instance._blockNames[0];
            }
            return Instance._blockNames[(int)blockType - 1];
        }

        public static Sprite GetBlockImage(BlockTypes blockType)
        {
            if (((int)blockType - 1) >= Instance._blockImages.Count)
            {
                Debug.LogWarning("Unrecognised Block Type in Level, Replace With Default");
                return Instance._blockImages[0];
            }
            return Instance._blockImages[(int)blockType - 1];
        }

        /// <summary>
        /// Surface lookups use the same scheme on the surface lists, so SurfaceTypes value 1 also
        /// maps to index 0.
        /// </summary>
        public static GameObject GetSurfacePrefab(SurfaceTypes surfaceType)
        {
            if (((int)surfaceType - 1) >= Instance._surfacePrefabs.Count)
            {
                Debug.LogWarning("Unrecognised Block Type in Level, Replace With Default");
                return Instance._surfacePrefabs[0];
            }
            return Instance._surfacePrefabs[(int)surfaceType - 1];
        }

        public static string GetSurfaceName(SurfaceTypes surfaceType)
        {
            if (((int)surfaceType - 1) >= Instance._surfaceNames.Count)
            {
                Debug.LogWarning("Unrecognised Block Type in Level, Replace With Default");
                return Instance._surfaceNames[0];
            }
            return Instance._surfaceNames[(int)surfaceType - 1];
        }

        public static Sprite GetSurfaceImage(SurfaceTypes surfaceType)
        {
            if (((int)surfaceType - 1) >= Instance._surfaceImages.Count)
            {
                Debug.LogWarning("Unrecognised surface Type in Level, Replace With Default");
                return Instance._surfaceImages[0];
            }
            return Instance._surfaceImages[(int)surfaceType - 1];
        }
    }
}
