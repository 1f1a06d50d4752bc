/*
 * Models one cell of a level: a block type, a grid position and its surfaces. The surfaces are
 * held in two forms: a list that is serialised and a dictionary keyed by direction that is used
 * while editing and playing. A block built from a saved model has only the list until the loader
 * or AddSurface creates the map. Save copies the map back into the list, and ToModel reads only
 * the list, so Save must come first for surfaces added since loading to reach the model. Removing
 * a surface destroys its world object and drops it from whichever form is in use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarviZo;

namespace Cube
{
    // This represents a "cube" of the level
    public class Block
    {
        private List<Surface> _surfaces;

        /// <summary>
        /// Holds at most one surface per direction. It is null on blocks made by the model or
        /// parameterless constructor until AddSurface or LevelLoader sets it; while it is null, the
        /// removal methods fall back to the list.
        /// </summary>
        public Dictionary<Direction, Surface> DirectionSurfaceMap;

        /// <summary>
        /// Level.AnyActiveBlockInPositionExcluding treats an inactive block as an empty cell, so
        /// clearing this lets things move through it. LevelLoader clears it for robot platforms
        /// outside edit mode.
        /// </summary>
        public bool IsActive = true;

        #region Surface Handling

        public Block()
        {
        }

        /// <summary>
        /// Copies type and position and wraps each saved surface. DirectionSurfaceMap is left null,
        /// so lookups by direction return Empty surfaces until the map is built.
        /// </summary>
        public Block(BlockModel model)
        {
            IsActive = true;
            BlockType = model.BlockType;
            Position = new Grid3(model.Position);
            if (model.Surfaces != null)
            {
                foreach (SurfaceModel surface in model.Surfaces)
                {
                    Surfaces.Add(new Surface(surface));
                }
            }
        }

        /// <summary>
        /// Starts with an empty map and an empty list, so surfaces for a new block go in through
        /// AddSurface.
        /// </summary>
        public Block(BlockTypes blockType, Grid3 position)
        {
            BlockType = blockType;
            Position = position;
            DirectionSurfaceMap = new Dictionary<Direction, Surface>();
        }

        // Type of block
        // Position in worldspace
        public BlockTypes BlockType { get; set; }

        public Grid3 Position { get; set; }

        // Do not allow this property to be null
        public List<Surface> Surfaces {
            // Creates an empty list on first read, so callers can enumerate and add without a null
            // check; a null assigned through the setter is replaced on the next read.
            get
            {
                if (_surfaces == null)
                {
                    _surfaces = new List<Surface>();
                }

                return _surfaces;
            }
            set
            {
                _surfaces = value;
            }
        }

        public GameObject WorldObject { get; set; }

        public BlockObject BlockObjectScript { get; set; }

        /// <summary>
        /// Serialises the list only. Surfaces in the map reach it through Save, which Level.Save
        /// calls on every block in the grid before the level is stored.
        /// </summary>
        public BlockModel ToModel()
        {
            BlockModel model = new BlockModel();
            model.BlockType = BlockType;
            model.Position = Position.ToModel();
            model.Surfaces = new List<SurfaceModel>();
            foreach (Surface surface in Surfaces)
            {
                model.Surfaces.Add(surface.ToModel());
            }
            return model;
        }

        /// <summary>
        /// Never returns null: a missing map or a missing direction yields a new Empty surface,
        /// which Level.GetSurfacesBorderingPosition filters out by type.
        /// </summary>
        public Surface GetSurfaceInDirection(Direction direction)
        {
            if (DirectionSurfaceMap != null)
            {
                Surface surface = null;
                if (DirectionSurfaceMap.TryGetValue(direction, out surface))
                {
                    return surface;
                }
                else
                {
                    return new Surface(SurfaceTypes.Empty);
                }
            } else {
                return new Surface(SurfaceTypes.Empty);
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so an existing surface at this direction is
        /// removed first, which also destroys its world object.
        /// </summary>
        public void AddSurface(Direction direction, Surface surface)
        {
            if (DirectionSurfaceMap == null)
            {
                DirectionSurfaceMap = new Dictionary<Direction, Surface>();
            }

            if (DirectionSurfaceMap.ContainsKey(direction))
            {
                RemoveSurface(DirectionSurfaceMap[direction]);
            }
            DirectionSurfaceMap.Add(direction, surface);
        }

        /// <summary>
        /// Walks the list, not the map. When the block has no map, each removal assigns a new
        /// filtered list, so the loop keeps walking the old one without being disturbed.
        /// </summary>
        public void RemoveAllSurfaces()
        {
            foreach (Surface surface in Surfaces)
            {
                RemoveSurface(surface);
            }
        }

        /// <summary>
        /// The dictionary entry is keyed by the surface's own Direction, so the surface must be
        /// stored under that same key. A block built from a model without a map loses it from a new
        /// list instead, so that a caller walking Surfaces goes on.
        /// </summary>
        public void RemoveSurface(Surface surfaceToRemove)
        {
            MonoBehaviour.Destroy(surfaceToRemove.WorldObject);
            if (DirectionSurfaceMap != null) DirectionSurfaceMap.Remove(surfaceToRemove.Direction);
            else Surfaces = Surfaces.FindAll(surface => surface != surfaceToRemove);
        }

        /// <summary>
        /// Without a map, every listed surface facing that direction is removed; FindAll returns a
        /// copy, so the removals that replace the list do not disturb the ForEach. With a map, at
        /// most one surface is removed, and a missing direction does nothing.
        /// </summary>
        public void RemoveSurface(Direction directionOfSurfaceToRemove)
        {
            if (DirectionSurfaceMap == null) Surfaces.FindAll(surface => surface.Direction == directionOfSurfaceToRemove).ForEach(RemoveSurface);
            else if (DirectionSurfaceMap.ContainsKey(directionOfSurfaceToRemove))
            {
                RemoveSurface(DirectionSurfaceMap[directionOfSurfaceToRemove]);
            }
        }

        /// <summary>
        /// Rebuilds the serialised list from the map, so the list order follows the dictionary's
        /// enumeration order. A block built from a model and never given a map keeps its list.
        /// </summary>
        public void Save()
        {
            if (DirectionSurfaceMap != null)
            {
                Surfaces = new List<Surface>();
                foreach (Surface surface in DirectionSurfaceMap.Values)
                {
                    // Each surface saves its own state before it is listed.
                    surface.Save();
                    Surfaces.Add(surface);
                }
            }
        }
        #endregion Surface Handling

        #region Directions!

        /// <summary>
        /// Buckets an angle in degrees into quarter turns: 100 gives Quarter, 200 Half, 300
        /// ThreeQuarter, and 10 or 320 gives Zero. Values below 0 or from 315 up fall through to
        /// Zero, so -90 gives Zero rather than ThreeQuarter.
        /// </summary>
        private BlockRotation FloatToBlockRotation(float rotation)
        {
            if (rotation >= 45 && rotation < 135)
            {
                return BlockRotation.Quarter;
            }
            else if (rotation >= 135 && rotation < 225)
            {
                return BlockRotation.Half;
            }
            else if (rotation >= 225 && rotation < 315)
            {
                return BlockRotation.ThreeQuarter;
            }
            return BlockRotation.Zero;
        }

        /// <summary>
        /// Returns a unit direction vector rather than Euler angles. An unlisted direction returns
        /// up.
        /// </summary>
        public static Vector3 GetDirectionVector(Direction direction)
        {
            Vector3 directionVector = Vector3.up;
            // Unity axes: y carries up and down, x right and left, z forward and back.
            switch (direction)
            {
                case Direction.Up:
                    directionVector = Vector3.up;
                    break;
                case Direction.Down:
                    directionVector = -Vector3.up;
                    break;
                case Direction.Left:
                    directionVector = -Vector3.right;
                    break;
                case Direction.Right:
                    directionVector = Vector3.right;
                    break;
                case Direction.Forward:
                    directionVector = Vector3.forward;
                    break;
                case Direction.Back:
                    directionVector = -Vector3.forward;
                    break;
            }
            return directionVector;
        }
        #endregion Directions!
    }
}
