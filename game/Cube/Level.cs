/*
 * Holds one level: a name, world bounds, a list of blocks and a 128 by 128 by 128 array grid
 * addressed by world position minus WorldStartPosition. The list is the stored form and the grid
 * the live one. FillLevel rebuilds the grid from the list and finds the spawn surface, while Save
 * rebuilds the list from the grid, saves each block and hands the level to LevelListController.
 * Editor calls change the grid, and movement and neighbour queries read it. The name helpers read
 * hub and level digits out of ids such as "Hub2-3".
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Serialization;
using GarviZo;

namespace Cube
{
    public class Level
    {
        /// <summary>
        /// Created on first read of Blocks. Between Save calls it can lag behind the grid.
        /// </summary>
        private List<Block> _blockList = null;
        /// <summary>
        /// Filled by SetCollectableList from the world objects of spawned surfaces.
        /// </summary>
        private List<Collectable> collectableList = new List<Collectable>();

        /// <summary>
        /// Set only by the parameterless constructor.
        /// </summary>
        public static Level Instance;
        /// <summary>
        /// Edge length of the grid. With WorldStartPosition at -64 on each axis, world coordinates
        /// -64 to 63 are in range.
        /// </summary>
        private int _levelSize = 128;

        /// <summary>
        /// Set by FillLevel to a Spawn surface on a CubePlatform block; if several exist, the last
        /// one visited wins.
        /// </summary>
        public Surface SpawnSurface;

        public string LevelName { get; set; }
        public Grid3 WorldStartPosition { get; set; }
        public Grid3 WorldEndPosition { get; set; }

        // This could be a dictionary using Grid3 as keys to speed things up
        public List<Block> Blocks {
            get
            {
                if (_blockList == null)
                {
                    // Initialize the list of blocks
                    _blockList = new List<Block>();
                }

                return _blockList;
            }
            set { _blockList = value; }
        }

        /// <summary>
        /// Null until FillLevelWithEmpties runs; a null cell means no block there.
        /// </summary>
        internal Block[,,] _blocks;
        /// <summary>
        /// Formatted hubNumber:levelNumber
        /// </summary>
        /// <param name="levelName"></param>
        /// <returns></returns>
        internal static string GetFormattedLevelName(string levelName)
        {
            // "Hub2-3" gives "2-3"; an id not starting with "Hub" gives "0-0".
            return string.Format("{0}-{1}", GetHubNumForLevelID(levelName), GetLevelNumForLevelID(levelName));
        }

        /// <summary>
        /// returns hub number from a formatted level id
        /// </summary>
        /// <param name="levelId"></param>
        /// <returns></returns>
        internal static int GetHubNumForLevelID(string levelId)
        {
            if (string.IsNullOrEmpty(levelId) || !levelId.StartsWith("Hub"))
                return 0; //0 is ignored

            string trimmedId = levelId.Replace(" ", string.Empty);
            int index = trimmedId.IndexOf('-');

            if (index <= 0)
                return 0; //0 is ignored

            // Reads the one character just before the dash. "Hub 12-3" becomes "Hub12-3", the dash
            // is at index 5, and the character "2" gives 2. A non-digit there makes
            // Convert.ToInt32 throw FormatException.
            return Convert.ToInt32(trimmedId.Substring(index - 1, 1));
        }

        /// <summary>
        /// returns level number from a formatted level id
        /// </summary>
        /// <param name="levelId"></param>
        /// <returns></returns>
        internal static int GetLevelNumForLevelID(string levelId)
        {
            if (string.IsNullOrEmpty(levelId) || !levelId.StartsWith("Hub"))
                return 0; //0 is ignored

            string trimmedId = levelId.Replace(" ", string.Empty);
            int index = trimmedId.IndexOf('-');

            if (index <= 0)
                return 0; //0 is ignored

            // Reads the one character just after the dash, once the spaces are stripped ("Hub2-3" gives 3).
            return Convert.ToInt32(trimmedId.Substring(index + 1, 1));
        }

        /// <summary>
        /// Counts the list, so it reflects the last load or Save, not unsaved grid edits.
        /// </summary>
        public int BlockCount
        {
            get
            {
                if (Blocks == null)
                {
                    return 0;
                }
                return Blocks.Count;
            }
        }

        /// <summary>
        /// Makes an empty grid with bounds but no name or blocks, and becomes Instance.
        /// </summary>
        public Level()
        {
            Instance = this;
            FillLevelWithEmpties();
        }

        /// <summary>
        /// Fills only the list; the grid stays null until FillLevel or Save builds it.
        /// </summary>
        public Level(LevelModel model)
        {
            LevelName = model.LevelName;
            WorldStartPosition = new Grid3(model.WorldStartPosition);
            WorldEndPosition = new Grid3(model.WorldEndPosition);
            if (model.Blocks != null)
            {
                foreach (BlockModel block in model.Blocks)
                {
                    Blocks.Add(new Block(block));
                }
            }
        }

        public Level(string levelName)
        {
            LevelName = levelName;
            FillLevelWithEmpties();
            // Grid index 64 on each axis maps to world (0, 0, 0), the centre of the level.
            Block newBlock = new Block(BlockTypes.CubePlatform, LevelIndexToWorldPosition(new Grid3(_levelSize/2)));
            newBlock.AddSurface(Direction.Up, new Surface(SurfaceTypes.BotExit, Direction.Up));
            newBlock.AddSurface(Direction.Down, new Surface(SurfaceTypes.Spawn, Direction.Down));
            newBlock.AddSurface(Direction.Forward, new Surface(SurfaceTypes.Terminal, Direction.Forward));
            newBlock.AddSurface(Direction.Back, new Surface(SurfaceTypes.CubeExit, Direction.Back));
            // Saving here copies the grid into the list and registers the new level with
            // LevelListController.
            AddBlock(newBlock, null, true);
        }

        /// <summary>
        /// Walks each block's list, not its map, and keeps only surfaces whose world object is
        /// still alive and carries a Collectable. Unity's implicit bool treats destroyed objects as
        /// missing.
        /// </summary>
        public void SetCollectableList()
        {
            Collectable collect = null;
            collectableList.Clear();
            foreach (Block block in _blockList)
            {
                foreach(Surface surface in block.Surfaces)
                {
                    collect = null;
                    if (surface.WorldObject)
                        collect = surface.WorldObject.GetComponent<Collectable>();
                    if (collect)
                        collectableList.Add(collect);
                }
            }
        }

        /// <summary>
        /// Counts collectables whose hologram object is set active.
        /// </summary>
        internal int GetRemainingCollectables()
        {
            int remainingCount = 0;
            foreach(Collectable gem in collectableList)
            {
                if (gem.hologram.activeSelf)
                    remainingCount++;
            }
            return remainingCount;
        }

        public override string ToString()
        {
            // A null name yields an empty string.
            return string.Empty + LevelName;
        }

        /// <summary>
        /// Reads the list, so grid edits reach the model only after Save.
        /// </summary>
        public LevelModel ToModel()
        {
            LevelModel model = new LevelModel();
            model.LevelName = LevelName;
            model.WorldStartPosition = WorldStartPosition.ToModel();
            model.WorldEndPosition = WorldEndPosition.ToModel();
            model.Blocks = new List<BlockModel>();
            foreach(Block block in Blocks)
            {
                model.Blocks.Add(block.ToModel());
            }
            return model;
        }

        /// <summary>
        /// The name is sanitised for use in a file name before the controller renames the file, the
        /// name list and this level.
        /// </summary>
        public void SetName(string newLevelName)
        {
            LevelListController.RenameLevel(this, SaveLoad.SanitizeFileName(newLevelName));
        }

        #region level buildin
        /// <summary>
        /// Bounds become -64 and 64 on each axis. Any blocks already in the grid are discarded
        /// along with the old array.
        /// </summary>
        private void FillLevelWithEmpties()
        {
            WorldStartPosition = new Grid3(-_levelSize / 2); // Must be neg half of _levelSize, otherwise weird pos/neg issues arise.
            WorldEndPosition = WorldStartPosition + new Grid3(_levelSize);
            _blocks = new Block[_levelSize, _levelSize, _levelSize];
        }

        public void FillLevel()
        {
            FillLevelWithEmpties();
            if (Blocks != null)
            {
                foreach(Block block in Blocks)
                {
                    // A block positioned outside the bounds gives an index past the array and
                    // throws IndexOutOfRangeException. If two blocks share one position, the later
                    // one is left in the grid.
                    Grid3 LevelIndex = WorldPositionToLevelIndex(block.Position);
                    _blocks[LevelIndex.x, LevelIndex.y, LevelIndex.z] = block;
                    if (block.BlockType == BlockTypes.CubePlatform)
                    {
                        foreach (Surface surface in block.Surfaces)
                        {
                            if (surface.SurfaceType == SurfaceTypes.Spawn)
                            {
                                SpawnSurface = surface;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region position checking
        /// <summary>
        /// The whitelist is empty, so any active block makes the cell unavailable; cells outside
        /// the level count as available.
        /// </summary>
        public bool IsPositionAvailableForMovement(Grid3 position)
        {
            List<BlockTypes> whitelist = new List<BlockTypes>();
            bool unavailable = AnyActiveBlockInPositionExcluding(position, whitelist);
            return !unavailable;
        }

        /// <summary>
        /// Picks where a rolling block ends up, with d the direction and g the down direction. It
        /// returns current, current+d, current+d+g, current+d-g or current-g, and any blocked check
        /// returns current. With d = (1,0,0) and g = (0,-1,0), a free cell ahead, a free cell above
        /// that and an occupied cell below it give (1,0,0).
        /// </summary>
        public Grid3 GetPositionInDirection(Grid3 currentPosition, Grid3 direction, Grid3 downDirection)
        {
            // Offsets in terms of d and g: forwardDiagonalUp is c+d, forwardDiagonalDown c-g,
            // forwardTwoUp c+d+g, forwardTwoDown c+d-g, backDiagonalUp c-d and backDiagonalDown
            // c-g-d.
            Grid3 forwardDiagonalUp = currentPosition + direction;
            Grid3 forwardDiagonalDown = currentPosition - downDirection;
            Grid3 forwardTwoUp = forwardDiagonalUp + downDirection;
            Grid3 forwardTwoDown = forwardDiagonalUp - downDirection;
            Grid3 backDiagonalUp = currentPosition - direction;
            Grid3 backDiagonalDown = forwardDiagonalDown - direction;
            // If this block is blocked by another block
            if (IsPositionAvailableForMovement(forwardDiagonalUp))
            {
                // This block is going to be moved up next frame
                if (IsPositionAvailableForMovement(forwardTwoDown) == false)
                {
                    // Something is either above or to the side, let's just block
                    if (IsPositionAvailableForMovement(backDiagonalUp) == false)
                    {
                        // Here c+d is free and c+d-g is occupied. The result is c-g when both c-d
                        // and c-g-d are free, otherwise c.
                        return currentPosition;
                    }
                    else
                    {
                        // Check back diagonal down
                        if (IsPositionAvailableForMovement(backDiagonalDown) == false)
                        {
                            return currentPosition;
                        }
                        return forwardDiagonalDown;
                    }
                }
                else
                {
                    // Check for the next level up
                    if (IsPositionAvailableForMovement(forwardTwoUp) == false)
                    {
                        // c+d and c+d-g are free and c+d+g is occupied, so the move is straight
                        // ahead to c+d.
                        return forwardDiagonalUp;
                    }
                    else
                    {
                        // We have 4 block in a straight line inside a diagonal wall, this shouldn't be possible 
                        // due to edit mode, but, this is a game, so whatever.
                        Grid3 forwardThree = forwardDiagonalUp + direction;
                        // c+d+g is free too, so c+2d and c+2d+g are checked; c+d+g is returned
                        // only if both are free.
                        if (IsPositionAvailableForMovement(forwardThree) == false)
                        {
                            return currentPosition;
                        }
                        else
                        {
                            Grid3 forwardThreeUp = forwardThree + downDirection;
                            if (IsPositionAvailableForMovement(forwardThreeUp) == false)
                            {
                                return currentPosition;
                            }
                            return forwardTwoUp;
                        }
                    }
                }
            }
            else
            {
                // c+d is occupied, so c-d must be free for any move.
                if (IsPositionAvailableForMovement(backDiagonalUp) == false)
                {
                    return currentPosition;
                }
                else
                {
                    // This position is available, check for below
                    if (IsPositionAvailableForMovement(forwardTwoDown) == true)
                    {
                        // Check for below a below
                        if (IsPositionAvailableForMovement(backDiagonalDown) == false)
                        {
                            // With c+d-g free, the cells c-g-d, c-2g and c-2g+d must all be free
                            // for the move to c+d-g.
                            return currentPosition;
                        }
                        Grid3 forwardTwoDown2 = forwardDiagonalDown - downDirection;
                        if (IsPositionAvailableForMovement(forwardTwoDown2) == false)
                        {
                            return currentPosition;
                        }
                        Grid3 forwardThreeDown = forwardTwoDown2 + direction;
                        if (IsPositionAvailableForMovement(forwardThreeDown) == false)
                        {
                            return currentPosition;
                        }

                        return forwardTwoDown;
                    }
                    else
                    {
                        // With c+d-g occupied, c-g and c-g-d must both be free for the move to
                        // c-g.
                        if (IsPositionAvailableForMovement(forwardDiagonalDown) == false)
                        {
                            return currentPosition;
                        }
                        if (IsPositionAvailableForMovement(backDiagonalDown) == false)
                        {
                            return currentPosition;
                        }
                        return forwardDiagonalDown;
                    }

                }
            }
        }

        #endregion position checking

        #region Private Methods
        /// <summary>
        /// Does no bounds check: world (0,0,0) gives index (64,64,64) and world (-65,0,0) gives x =
        /// -1. Callers either check the range themselves or let array access throw.
        /// </summary>
        internal Grid3 WorldPositionToLevelIndex(Grid3 worldPosition)
        {
            return worldPosition - WorldStartPosition;
        }

        private Grid3 LevelIndexToWorldPosition(Grid3 levelIndex)
        {
            return levelIndex + WorldStartPosition;
        }
        #endregion Private Methods

        /// <summary>
        /// Scans the list, so blocks added since the last Save are missed. The break stops a block
        /// from being added twice when its type is listed twice.
        /// </summary>
        public List<Block> GetBlocksOfType(List<BlockTypes> blockTypes)
        {
            List<Block> resultsList = new List<Block>();
            foreach (Block block in Blocks)
            {
                foreach (BlockTypes type in blockTypes)
                {
                    if (block.BlockType == type)
                    {
                        resultsList.Add(block);
                        break;
                    }
                }
            }
            return resultsList;
        }

        /// <summary>
        /// For each neighbour, takes the neighbour's surface that faces back toward position: the
        /// block above, found with Up, gives its Down surface. Missing neighbours and Empty
        /// surfaces are skipped. GetBlockAtPosition throws for a neighbour outside the level, so a
        /// position on the outer layer throws InvalidOperationException.
        /// </summary>
        public List<Surface> GetSurfacesBorderingPosition (Grid3 position)
        {
            List<Surface> resultList = new List<Surface>();
            foreach (Direction direction in Enum.GetValues(typeof(Direction)))
            {
                Grid3 directionAsGrid3 = Grid3.DirectionToGrid3(direction);
                Grid3 checkPosition = position + directionAsGrid3;
                Block borderingBlock = GetBlockAtPosition(checkPosition);
                if (borderingBlock != null)
                {
                    Surface surfaceToCheck = borderingBlock.GetSurfaceInDirection((directionAsGrid3 * -1).ToDirection());
                    if (surfaceToCheck.SurfaceType != SurfaceTypes.Empty)
                    {
                        resultList.Add(surfaceToCheck);
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Returns false for a cell outside the level, an empty cell, an inactive block, or a block
        /// whose type is in the whitelist. It returns true only for an active, non-whitelisted
        /// block.
        /// </summary>
        public bool AnyActiveBlockInPositionExcluding(Grid3 worldPosition, List<BlockTypes> blockWhitelist)
        {
            Grid3 index = WorldPositionToLevelIndex(worldPosition);
            if (index.x < 0 || index.x >= _levelSize || index.y < 0 || index.y >= _levelSize ||
                index.z < 0 || index.z >= _levelSize)
            {
                return false;
            }

            Block block = _blocks[index.x, index.y, index.z];
            if (block == null)
            {
                return false;
            }
            if (block.IsActive == false)
            {
                return false;
            }

            // Check for exceptions in the whitelist
            foreach (BlockTypes type in blockWhitelist)
            {
                if (block.BlockType == type)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike AnyActiveBlockInPositionExcluding, this throws InvalidOperationException outside
        /// the level and counts inactive blocks as present.
        /// </summary>
        public bool IsPositionEmpty(Grid3 worldPosition)
        {
            return GetBlockAtPosition(worldPosition) == null;
        }

        public Block GetBlockAtPosition(Grid3 worldPosition)
        {
            Grid3 index = WorldPositionToLevelIndex(worldPosition);

            if (index.x < 0 || index.x >= _levelSize || index.y < 0 || index.y >= _levelSize ||
                index.z < 0 || index.z >= _levelSize)
            {
                throw new InvalidOperationException("Position Is Outside Level Boundaries");
            }

            return _blocks[index.x, index.y, index.z];
        }

        #region Editor Functions

        /// <summary>
        /// Throws outside the level; an empty cell gives a null block.
        /// </summary>
        public void RemoveSurface(Grid3 worldPosition, Direction direction)
        {
            Block blockToModify = GetBlockAtPosition(worldPosition);
            blockToModify.RemoveSurface(direction);
        }

        /// <summary>
        /// Removes all surfaces of a given type from all blocks in the level
        /// May break functionality if used with negotiation surfaces
        /// </summary>
        /// <param name="surfaceType">The surface type to remove</param>
        public void RemoveDuplicateSurfaces(SurfaceTypes surfaceType)
        {
            // Only these five types are handled; any other type leaves the level unchanged.
            if (surfaceType == SurfaceTypes.BombArrow
                || surfaceType == SurfaceTypes.BotExit
                || surfaceType == SurfaceTypes.CubeExit
                || surfaceType == SurfaceTypes.Spawn
                || surfaceType == SurfaceTypes.Terminal)
            {
                // Scans every cell of the grid on each call: 128 cubed, or 2,097,152 cells.
                for (int x = 0; x < _levelSize; ++x)
                {
                    for (int y = 0; y < _levelSize; ++y)
                    {
                        for (int z = 0; z < _levelSize; ++z)
                        {
                            // The surfaces are copied before the loop because RemoveSurface
                            // changes the map or replaces the list being walked.
                            if (_blocks[x, y, z] != null)
                            {
                                // The live map when the block has one, so surfaces added since the last Save go too.
                                foreach (Surface surface in new List<Surface>((IEnumerable<Surface>)_blocks[x, y, z].DirectionSurfaceMap?.Values ?? _blocks[x, y, z].Surfaces))
                                {
                                    if (surface.SurfaceType == surfaceType)
                                    {
                                        // Remove surface
                                        _blocks[x, y, z].RemoveSurface(surface);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites whatever block was in the cell without destroying its objects. A position
        /// outside the level throws IndexOutOfRangeException.
        /// </summary>
        public void AddBlock(Block block, Transform blockTransform, bool saveChangeToDisk)
        {
            Grid3 index = WorldPositionToLevelIndex(block.Position);
            _blocks[index.x, index.y, index.z] = block;
            if (saveChangeToDisk) Save();
        }

        /// <summary>
        /// The world object and surfaces are destroyed through the cell before it is cleared, since
        /// the cell is the only reference to the block used here.
        /// </summary>
        public void RemoveBlock(Grid3 position, bool saveChangeToDisk)
        {
            Grid3 index = WorldPositionToLevelIndex(position);
            Block block = _blocks[index.x, index.y, index.z];
            MonoBehaviour.Destroy(block.WorldObject);
            _blocks[index.x, index.y, index.z].RemoveAllSurfaces();
            _blocks[index.x, index.y, index.z] = null;
            if (saveChangeToDisk) Save();
        }

        /// <summary>
        /// The destination block is new and takes the surfaces, but IsActive does not carry over.
        /// The origin cell is only cleared: RemoveBlock would destroy the objects that move.
        /// </summary>
        internal void MoveBlock(Grid3 originPosition, Grid3 destinationPosition, GameObject worldObject)
        {
            // The new block shares the old block's map and list instances rather than copies of
            // them, and the move is not saved to disk.
            Grid3 index = WorldPositionToLevelIndex(originPosition);
            Block block = _blocks[index.x, index.y, index.z];

            Block blockAtDestination = new Block(block.BlockType, destinationPosition);
            blockAtDestination.WorldObject = worldObject;
            blockAtDestination.DirectionSurfaceMap = block.DirectionSurfaceMap;
            blockAtDestination.Surfaces = block.Surfaces;
            _blocks[index.x, index.y, index.z] = null;
            AddBlock(blockAtDestination, null, false);
        }

        /// <summary>
        /// A level built from a model has no grid yet, so FillLevel builds it from the list first;
        /// otherwise the rebuild below would find nothing.
        /// </summary>
        public void Save()
        {
            if (_blocks == null) FillLevel();
            // The list is rebuilt in x, then y, then z index order, so saved block order follows
            // grid position.
            Blocks = new List<Block>();
            for (int x = 0; x < _levelSize; ++x)
            {
                for (int y = 0; y < _levelSize; ++y)
                {
                    for (int z = 0; z < _levelSize; ++z)
                    {
                        if (_blocks[x, y, z] != null)
                        {
                            Block block = _blocks[x, y, z];
                            Blocks.Add(block);
                            block.Save();
                        }

                    }
                }
            }
            // Registers the level and, in the editor, writes it to disk.
            LevelListController.AddOrUpdateLevel(this);
        }

        #endregion Editor Functions
    }
}
