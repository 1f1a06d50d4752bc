/*
 * Static entry point over one LevelList owned by the instance the constructor stores in Instance,
 * so a controller must be constructed before any static call. It adds, renames and removes levels
 * while keeping SaveLoad's name list and level files in step. It raises UpdateLevels after each
 * add or update.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace Cube
{
    public class LevelListController
    {
        public delegate void LevelsUpdated();
        public static event LevelsUpdated UpdateLevels;
        public static LevelListController Instance;

        private LevelList _standardLevels;

        public LevelListController()
        {
            Instance = this;
        }

        /// <summary>
        /// Creates an empty list on first use; levels are added to it afterwards through
        /// AddOrUpdateLevel.
        /// </summary>
        public static LevelList GetStandardLevels()
        {
            if (Instance._standardLevels == null)
            {
                //Load all levels in
                Instance._standardLevels = new LevelList();
            }
            return Instance._standardLevels;
        }

        public static Level GetLevel(string levelName)
        {
            return GetStandardLevels().GetLevelByName(levelName);
        }

        /// <summary>
        /// Outside the editor, the level is only added to the in-memory list. In the editor, a new
        /// level also goes into the name list, and every call writes the level file.
        /// </summary>
        public static void AddOrUpdateLevel(Level levelToUpdate)
        {
            LevelList levelList = GetStandardLevels();
            DebugLogger.LogMessage("Adding level: " + levelToUpdate.LevelName);
            if (levelList.IsLevelNew(levelToUpdate))
            {
                levelList.AddLevel(levelToUpdate);
                if (Application.isEditor)
                {
                    //Save nameslist if it's a new level
                    SaveLoad.LevelNameList.AddLevelName(levelToUpdate);
                }
            } 

            if (Application.isEditor)
            {
                //Only save out the level if we're in the editor
                SaveLoad.SavePermanentLevel(levelToUpdate);
            }

            //Notify any listeners that the levels have updated
            if (UpdateLevels != null)
            {
                UpdateLevels();
            }
        }

        /// <summary>
        /// Order matters here. The old file is removed while the level still has its old name, then
        /// the name list and the level are renamed, and finally the file is saved under the new
        /// name. This does not raise UpdateLevels.
        /// </summary>
        internal static void RenameLevel(Level levelToUpdate, string newLevelName)
        {
            SaveLoad.RemoveLevel(levelToUpdate);
            SaveLoad.LevelNameList.UpdateLevelName(levelToUpdate.LevelName, newLevelName);
            Instance._standardLevels.RenameLevel(levelToUpdate, newLevelName);
            SaveLoad.SavePermanentLevel(levelToUpdate);
        }

        /// <summary>
        /// Removes the level from memory, the name list and disk, without raising UpdateLevels.
        /// </summary>
        public static void RemoveLevel(Level levelToUpdate)
        {
            Instance._standardLevels.RemoveLevel(levelToUpdate);
            SaveLoad.LevelNameList.RemoveLevelName(levelToUpdate);
            SaveLoad.RemoveLevel(levelToUpdate);
        }

    }
}
