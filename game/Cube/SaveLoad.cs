using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Cube
{
    /// <summary>
    /// The shipped levels, in StreamingAssets/Levels: the names list LevelNames.dat (a
    /// LevelNamesModel holding the level file names in play order) and a Level_&lt;name&gt;.dat (a
    /// LevelModel) per level, both written and read through SelledexSerializer.
    /// </summary>
    public static class SaveLoad
    {
        private const string LevelNamesFileName = "LevelNames.dat";
        private static readonly SelledexSerializer Serializer = new SelledexSerializer();

        public static LevelNames LevelNameList { get; private set; } = new LevelNames();

        private static string LevelsFolder
        {
            get { return Path.Combine(Application.streamingAssetsPath, "Levels"); }
        }

        /// <summary>
        /// Creates the LevelListController when there is none, adds each listed level not yet held
        /// to its standard levels in the list's order, then calls back. Without a names list
        /// nothing is loaded.
        /// </summary>
        public static void LoadLevels(Action<LevelListController> onLoaded)
        {
            if (LevelListController.Instance == null) new LevelListController();
            string namesPath = Path.Combine(LevelsFolder, LevelNamesFileName);
            if (File.Exists(namesPath))
            {
                LevelNameList = new LevelNames(Read<LevelNamesModel>(namesPath));
                LevelList levels = LevelListController.GetStandardLevels();
                foreach (string fileName in LevelNameList.LevelNameStrings)
                {
                    Level level = new Level(Read<LevelModel>(Path.Combine(LevelsFolder, fileName)));
                    if (levels.GetLevelByName(level.LevelName) == null) levels.AddLevel(level);
                }
            }
            onLoaded(LevelListController.Instance);
        }

        public static void SaveLevelNames(LevelNames levelNames)
        {
            Write(LevelNamesFileName, new LevelNamesModel { LevelNameStrings = levelNames.LevelNameStrings, LevelIDs = levelNames.LevelIDs });
        }

        public static void SavePermanentLevel(Level level)
        {
            Write(LevelFileName(level), level.ToModel());
        }

        public static void RemoveLevel(Level level)
        {
            File.Delete(Path.Combine(LevelsFolder, LevelFileName(level)));
        }

        /// <summary>
        /// Drops the characters a file name cannot hold, here or on Windows.
        /// </summary>
        public static string SanitizeFileName(string fileName)
        {
            char[] invalid = Path.GetInvalidFileNameChars().Concat("<>:\"/\\|?*").ToArray();
            return new string(fileName.Where(c => !invalid.Contains(c)).ToArray());
        }

        private static string LevelFileName(Level level)
        {
            return "Level_" + level.LevelName + ".dat";
        }

        private static T Read<T>(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return (T)Serializer.Deserialize(stream, null, typeof(T));
            }
        }

        private static void Write(string fileName, object model)
        {
            Directory.CreateDirectory(LevelsFolder);
            using (FileStream stream = File.Create(Path.Combine(LevelsFolder, fileName)))
            {
                Serializer.Serialize(stream, model);
            }
        }
    }
}
