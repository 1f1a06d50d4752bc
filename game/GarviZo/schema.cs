/*
 * Defines the level data that protobuf-net writes and reads. A level holds a name, a start and an
 * end grid position, and a list of blocks. Each block holds a type, a position and its surfaces. A
 * separate model lists level names alongside IDs. Each field is stored under its ProtoMember tag
 * number rather than its name, so the tags must stay fixed for stored data to read back.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace GarviZo
{
    [ProtoContract]
    public class LevelNamesModel
    {
        /// <summary>
        /// Names and IDs sit in two separate lists, and nothing here keeps their lengths or index
        /// order matched.
        /// </summary>
        [ProtoMember(1)] public List<string> LevelNameStrings { get; set; }
        [ProtoMember(2)] public List<int> LevelIDs { get; set; }
    }

    [ProtoContract]
    public class LevelModel
    {
        [ProtoMember(1)] public string LevelName { get; set; }
        [ProtoMember(2)] public Grid3Model WorldStartPosition { get; set; }
        [ProtoMember(3)] public Grid3Model WorldEndPosition { get; set; }

        [ProtoMember(4)] public List<BlockModel> Blocks { get; set; }
    }

    [ProtoContract]
    public class BlockModel
    {
        [ProtoMember(1)] public BlockTypes BlockType { get; set; }
        [ProtoMember(2)] public Grid3Model Position { get; set; }

        /// <summary>
        /// Tags 3 and 4 are not assigned in this class, and the gap has no effect on reading tag 5.
        /// </summary>
        [ProtoMember(5)] public List<SurfaceModel> Surfaces { get; set; }
    }

    [ProtoContract]
    public class SurfaceModel
    {
        [ProtoMember(1)] public SurfaceTypes SurfaceType { get; set; }
        [ProtoMember(2)] public Direction Direction { get; set; }
        [ProtoMember(3)] public Direction Rotation { get; set; }
    }

    [ProtoContract]
    public class Grid3Model
    {
        [ProtoMember(1)] public int X { get; set; }
        [ProtoMember(2)] public int Y { get; set; }
        [ProtoMember(3)] public int Z { get; set; }

        /// <summary>
        /// protobuf-net creates instances through a parameterless constructor, and this one starts
        /// at the origin (0, 0, 0).
        /// </summary>
        public Grid3Model()
        {
            X = 0;
            Y = 0;
            Z = 0;
        }

        public Grid3Model(int x, int y, int z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        public override string ToString()
        {
            // For example, new Grid3Model(1, -2, 3) gives "(1, -2, 3)".
            return $"({X}, {Y}, {Z})";
        }
    }

    /// <summary>
    /// Members are stored as their integer values, so inserting, removing or reordering any member,
    /// the DONOTUSE entries included, shifts every later value. RedRobotPlatform is 11 only because
    /// eleven members come before it.
    /// </summary>
    public enum BlockTypes
    {
        Empty,
        CubePlatform,
        Bomb,
        RobotPlatform,
        MovableCube,
        DONOTUSE1,
        DONOTUSE2,
        DONOTUSE3,
        DONOTUSE4,
        DONOTUSE5,
        DONOTUSE6,
        RedRobotPlatform,
        GreenRobotPlatform,
        BlueRobotPlatform
    }

    /// <summary>
    /// SurfaceModel uses this enum for both Direction and Rotation, so the same integer-value
    /// ordering rule applies to both.
    /// </summary>
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right,
        Forward,
        Back
    }

    /// <summary>
    /// As with the other enums, each member's position fixes its stored value, with Empty at 0.
    /// </summary>
    public enum SurfaceTypes
    {
        Empty,
        Spawn,
        Button,
        Terminal,
        BotExit,
        CubeExit,
        BombArrow,
        Spikes,
        CollectableMoveForward,
        CollectableRotateLeft,
        CollectableRotateRight,
        CollectableLoop,
        CollectableWhile,
        CollectableIf,
        CollectableFunction
    }
}
