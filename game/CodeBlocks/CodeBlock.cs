/*
 * Defines every kind of code block as a singleton subclass of CodeBlock, each fixing its block
 * type, library position and display name through a private constructor. Command kinds derive from
 * CommandCodeBlock, while the two repeat loops and the if block derive from CodeBlock directly.
 * Condition kinds carry a colour and an Evaluate that inspects the grid under the active
 * terminal's robot. GetCodeBlocksByCollectibleType turns a collectable into a fresh list holding
 * the instance it grants.
 */
using System.Collections.Generic;
using Cube;
using UnityEngine;

namespace CodeBlocks
{
    /// <summary>
    /// One kind of code block. Each concrete kind is a single shared instance (X.Instance), so blocks
    /// are compared by reference and used as dictionary keys; the class name is what
    /// Terminal.ExecuteCommand and the tutorial checkers match on.
    /// </summary>
    public abstract class CodeBlock
    {
        /// <summary>
        /// Both repeat loops are Loop; the if block has its own If value, which RunBlocks uses to
        /// run its body at most once.
        /// </summary>
        public enum CodeBlockType { Command, Loop, If, Condition }

        public readonly CodeBlockType type;
        /// <summary>
        /// The eleven concrete kinds pass the distinct values 0 to 10, in the order they are
        /// declared below.
        /// </summary>
        public readonly int libraryOrder;
        /// <summary>
        /// Also serves as the phrase name CodeBlockPanel.AddLocalisation looks up; every condition
        /// kind shares "Tile Colour".
        /// </summary>
        public readonly string upperDisplayName;

        protected CodeBlock(CodeBlockType type, int libraryOrder, string upperDisplayName)
        {
            this.type = type;
            this.libraryOrder = libraryOrder;
            this.upperDisplayName = upperDisplayName;
        }

        /// <summary>
        /// The blocks a collectable gives. Function collectables give function uses instead, so
        /// their list is empty.
        /// </summary>
        public static List<CodeBlock> GetCodeBlocksByCollectibleType(CollectibleTypes collectibleType)
        {
            // Each call builds a new list, so a caller may change it without affecting later
            // calls; CollectibleTypes.Function and any value not listed fall to the empty default.
            switch (collectibleType)
            {
                case CollectibleTypes.MoveForward: return new List<CodeBlock> { MoveForwardCommand.Instance };
                case CollectibleTypes.RotateLeft: return new List<CodeBlock> { RotateLeftCommand.Instance };
                case CollectibleTypes.RotateRight: return new List<CodeBlock> { RotateRightCommand.Instance };
                case CollectibleTypes.Loop: return new List<CodeBlock> { RepeatNTimesLoop.Instance };
                case CollectibleTypes.While: return new List<CodeBlock> { RepeatWhileLoop.Instance };
                case CollectibleTypes.If: return new List<CodeBlock> { IfCodeBlock.Instance };
                default: return new List<CodeBlock>();
            }
        }
    }

    /// <summary>
    /// RunBlocks casts any block that is neither a loop nor a function call to this type before
    /// handing it to the terminal.
    /// </summary>
    public abstract class CommandCodeBlock : CodeBlock
    {
        protected CommandCodeBlock(int libraryOrder, string upperDisplayName) : base(CodeBlockType.Command, libraryOrder, upperDisplayName) { }
    }

    /// <summary>
    /// A condition placed in a loop or if block; yellow is the neutral colour no condition uses.
    /// </summary>
    public abstract class ConditionCodeBlock : CodeBlock
    {
        /// <summary>
        /// Unity's built-in colours; red, green and blue are passed by the three tile conditions.
        /// </summary>
        public static readonly Color Yellow_Color = Color.yellow;
        public static readonly Color Red_Color = Color.red;
        public static readonly Color Green_Color = Color.green;
        public static readonly Color Blue_Color = Color.blue;

        /// <summary>
        /// CodeBlockPanel.Init copies this onto the panel's image when the panel has a condition
        /// section.
        /// </summary>
        public readonly Color color;

        protected ConditionCodeBlock(int libraryOrder, Color color) : base(CodeBlockType.Condition, libraryOrder, "Tile Colour")
        {
            this.color = color;
        }

        public abstract bool Evaluate();
    }

    /// <summary>
    /// True when the block under the active terminal's robot (one unit against its up) is the
    /// robot platform of this colour.
    /// </summary>
    public abstract class CurrentTileCondition : ConditionCodeBlock
    {
        readonly BlockTypes platform;

        protected CurrentTileCondition(int libraryOrder, Color color, BlockTypes platform) : base(libraryOrder, color)
        {
            this.platform = platform;
        }

        /// <summary>
        /// For a robot at (2, 1, 3) with up (0, 1, 0), this looks at the cell built from (2, 0, 3).
        /// It needs a current active terminal with a target robot at the time of the call.
        /// </summary>
        public override bool Evaluate()
        {
            Transform robot = Terminal.currentActiveTerminal.targetRobot.transform;
            Block tile = GameController.GetBlockAtPosition(new Grid3(robot.position - robot.up));
            // An empty cell gives null, so it counts as false rather than throwing.
            return tile != null && tile.BlockType == platform;
        }
    }

    public class MoveForwardCommand : CommandCodeBlock
    {
        public static readonly MoveForwardCommand Instance = new MoveForwardCommand();
        /// <summary>
        /// Private so that Instance stays the only object of this kind.
        /// </summary>
        MoveForwardCommand() : base(0, "Forward") { }
    }

    public class RotateLeftCommand : CommandCodeBlock
    {
        public static readonly RotateLeftCommand Instance = new RotateLeftCommand();
        RotateLeftCommand() : base(1, "Turn Left") { }
    }

    public class RotateRightCommand : CommandCodeBlock
    {
        public static readonly RotateRightCommand Instance = new RotateRightCommand();
        RotateRightCommand() : base(2, "Turn Right") { }
    }

    /// <summary>
    /// No collectable grants this block; GetCodeBlocksByCollectibleType has no case for it.
    /// </summary>
    public class FireLaserCommand : CommandCodeBlock
    {
        public static readonly FireLaserCommand Instance = new FireLaserCommand();
        FireLaserCommand() : base(3, "Fire Laser") { }
    }

    public class WaitCommand : CommandCodeBlock
    {
        public static readonly WaitCommand Instance = new WaitCommand();
        WaitCommand() : base(4, "Wait") { }
    }

    public class RepeatNTimesLoop : CodeBlock
    {
        public static readonly RepeatNTimesLoop Instance = new RepeatNTimesLoop();
        RepeatNTimesLoop() : base(CodeBlockType.Loop, 5, "Repeat") { }
    }

    public class RepeatWhileLoop : CodeBlock
    {
        public static readonly RepeatWhileLoop Instance = new RepeatWhileLoop();
        RepeatWhileLoop() : base(CodeBlockType.Loop, 6, "Repeat While") { }
    }

    public class IfCodeBlock : CodeBlock
    {
        public static readonly IfCodeBlock Instance = new IfCodeBlock();
        IfCodeBlock() : base(CodeBlockType.If, 7, "If") { }
    }

    public class CurrentTileRedCondition : CurrentTileCondition
    {
        public static readonly CurrentTileRedCondition Instance = new CurrentTileRedCondition();
        CurrentTileRedCondition() : base(8, Red_Color, BlockTypes.RedRobotPlatform) { }
    }

    public class CurrentTileGreenCondition : CurrentTileCondition
    {
        public static readonly CurrentTileGreenCondition Instance = new CurrentTileGreenCondition();
        CurrentTileGreenCondition() : base(9, Green_Color, BlockTypes.GreenRobotPlatform) { }
    }

    public class CurrentTileBlueCondition : CurrentTileCondition
    {
        public static readonly CurrentTileBlueCondition Instance = new CurrentTileBlueCondition();
        CurrentTileBlueCondition() : base(10, Blue_Color, BlockTypes.BlueRobotPlatform) { }
    }
}
