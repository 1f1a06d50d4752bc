/*
 * Keeps level file names, built as "Level_" plus the level name plus ".dat", in a list parallel to
 * integer ids at the same index. It writes itself through SaveLoad after every change.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GarviZo;

namespace Cube
{
    public class LevelNames
    {
        public List<String> LevelNameStrings = new List<String>();
        public List<int> LevelIDs = new List<int>();

        public LevelNames() {
        }

        /// <summary>
        /// Copies the model's lists so later edits do not alter the model; a null list in the model
        /// leaves an empty one.
        /// </summary>
        public LevelNames(LevelNamesModel model)
        {
            if (model.LevelNameStrings != null)
                LevelNameStrings = new List<string>(model.LevelNameStrings);
            if (model.LevelIDs != null)
                LevelIDs = new List<int>(model.LevelIDs);
        }

        /// <summary>
        /// A level named Ice gives "Level_Ice.dat".
        /// </summary>
        private string GetLevelFileName(Level level)
        {
            return "Level_" + level.LevelName + ".dat";
        }

        public void AddLevelName(Level level)
        {
            AddLevelName(GetLevelFileName(level));
        }

        public void AddLevelName(string levelName)
        {
            // Duplicates are not checked, and the same name can be added twice. Its id, at the same
            // index, is one past the last.
            LevelNameStrings.Add(levelName);
            // Ids [0, 1, 5] give 6 and an empty list gives 0, so an id freed by removing the last
            // entry is handed out again.
            LevelIDs.Add(LevelIDs.Count > 0 ? LevelIDs[LevelIDs.Count - 1] + 1 : 0);
            Save();
        }

        public void RemoveLevelName(Level level)
        {
            RemoveLevelName(GetLevelFileName(level));
        }

        /// <summary>
        /// The first matching name is removed along with the id at its index. A name that is not
        /// found changes nothing, but the list is still saved.
        /// </summary>
        public void RemoveLevelName(string levelName)
        {
            int index = LevelNameStrings.IndexOf(levelName);
            LevelNameStrings.Remove(levelName);
            if (index >= 0 && index < LevelIDs.Count) LevelIDs.RemoveAt(index);
            Save();
        }

        /// <summary>
        /// Accepts either a bare level name or a full file name as the old name. Only the first
        /// match is renamed, its id stays the same, and the list is saved even when nothing
        /// matched.
        /// </summary>
        public void UpdateLevelName(string oldName, string newName)
        {
            if (oldName.EndsWith(".dat") == false)
            {
                oldName = "Level_" + oldName + ".dat";
            }
            for (int i = 0; i < LevelNameStrings.Count; ++i)
            {
                if (LevelNameStrings[i] == oldName)
                {
                    LevelNameStrings[i] = "Level_" + newName + ".dat";
                    break;
                }
            }
            Save();
        }

        public void Save()
        {
            SaveLoad.SaveLevelNames(this);
        }
    }
}
