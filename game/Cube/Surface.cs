/*
 * Holds one surface of a level: its type, its facing Direction, its up Rotation, the GameObject
 * that shows it and its grid position. Conversion to and from SurfaceModel carries only type,
 * direction and rotation; WorldObject and LevelPosition are left out. Save reads direction and
 * rotation back from the world object's transform. The indicator methods play an "Open" or "Close"
 * animation when an AnimationHelper is present.
 */
using UnityEngine;
using GarviZo;

namespace Cube
{
    /// <summary>
    /// representation of a surface or just void if no surface is defined
    /// </summary>
    [System.Serializable]
    public class Surface
    {
        public Surface() {

        }

        public Surface(SurfaceModel model) {
            SurfaceType = model.SurfaceType;
            Direction = model.Direction;
            Rotation = model.Rotation;
        }

        /// <summary>
        /// Rotation is always Up here, whatever the direction.
        /// </summary>
        public Surface(SurfaceTypes surfaceType, Direction direction) {
            SurfaceType = surfaceType;
            Direction = direction;
            Rotation = Direction.Up;
        }

        /// <summary>
        /// Defaults the direction to Back and takes Up as rotation through the two-argument
        /// constructor.
        /// </summary>
        public Surface(SurfaceTypes surfaceType) : this(surfaceType, Direction.Back) {
        }

        public SurfaceTypes SurfaceType { get; set; }

        public Direction Direction { get; set; }

        public Direction Rotation { get; set; }

        public GameObject WorldObject { get; set; }

        /// <summary>
        /// The grid position of this surface in the level.
        /// </summary>
        public Grid3 LevelPosition { get; set; }

        public SurfaceModel ToModel() {
            return new SurfaceModel {
                SurfaceType = SurfaceType,
                Direction = Direction,
                Rotation = Rotation
            };
        }

        /// <summary>
        /// Updates the fields of this instance from the worldobject.
        /// </summary>
        public void Save() {
            // Without a world object, the stored Direction and Rotation are kept unchanged.
            if (WorldObject != null) {
                // Facing comes from the transform's forward vector and rotation from its up
                // vector, each turned into a Grid3 and then a Direction.
                var grid = new Grid3(WorldObject.transform.forward);
                Direction = grid.ToDirection();

                grid = new Grid3(WorldObject.transform.up);
                Rotation = grid.ToDirection();
            }
        }

        public void Close3DIndicator()
        {
            // A missing or destroyed object, or one without an AnimationHelper, makes this a
            // silent no-op.
            if (WorldObject) {
                AnimationHelper animationHelper = WorldObject.GetComponent<AnimationHelper>();
                if (animationHelper) {
                    animationHelper.PlayAnimationByName("Close");
                }
            }
        }

        public void Open3DIndicator()
        {
            if (WorldObject) {
                AnimationHelper animationHelper = WorldObject.GetComponent<AnimationHelper>();
                if (animationHelper) {
                    animationHelper.PlayAnimationByName("Open");
                }
            }
        }

    }
}
