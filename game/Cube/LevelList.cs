/*
 * In-memory collection of levels that supports lookup by name, membership checks by reference,
 * renaming and removal.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cube
{
    public class LevelList
    {

        private List<Level> _levels = null;

        public List<Level> Levels {
            get
            {
                if (_levels == null)
                {
                    _levels = new List<Level>();
                }
                return _levels;
            }
            set { _levels = value; }
        }

        public LevelList() { }

        // Get Level from name, this is resourceful but w/e
        public Level GetLevelByName(string levelName)
        {
            // Linear scan that returns the first level with an equal name, or null if none
            // matches. A level with a null name throws NullReferenceException.
            foreach (Level level in Levels)
            {
                if (level.LevelName.Equals(levelName))
                {
                    return level;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares references, since Level defines no equality operator, so a separately loaded
        /// copy with the same name counts as new.
        /// </summary>
        public bool IsLevelNew(Level levelToCheck)
        {
            foreach (Level level in Levels)
            {
                if (level == levelToCheck)
                {
                    return false;
                }
            }
            return true;
        }
        
        public void AddLevel(Level levelToAdd)
        {
            Levels.Add(levelToAdd);
        }

        /// <summary>
        /// Matches by reference; a level not in the list is left unrenamed.
        /// </summary>
        public void RenameLevel(Level levelToRename, string newLevelName)
        {
            foreach (Level level in Levels)
            {
                if (level == levelToRename)
                {
                    level.LevelName = newLevelName;
                }
            }
        }

        public void RemoveLevel(Level levelToRemove)
        {
            Levels.Remove(levelToRemove);
        }
    }
}
