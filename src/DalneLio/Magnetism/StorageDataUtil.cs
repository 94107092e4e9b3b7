namespace DalneLio.Magnetism
{
    /// <summary>
    /// Reads and writes IStorable data and config tables through Easy Save.
    /// </summary>
    public static class StorageDataUtil
    {
        /// <summary>
        /// Where the editor writes config tables back into the project's Resources.
        /// </summary>
        public const string ConfigResourceSavePrefix = "Assets/Resources/";

        /// <summary>
        /// One record from its LoadPath, or the type's default when nothing is saved there.
        /// </summary>
        public static T LoadConfig<T>() where T : IStorable, new()
        {
            string path = new T().LoadPath;
            if (!ES2.Exists(path))
            {
                return default(T);
            }
            return ES2.Load<T>(path);
        }

        /// <summary>
        /// Every row of a config table, or none when the table is missing.
        /// </summary>
        public static T[] LoadConfigs<T>() where T : IStorable, new()
        {
            string path = new T().LoadPath;
            if (!ES2.Exists(path))
            {
                return new T[0];
            }
            return ES2.LoadArray<T>(path);
        }

        public static void SaveConfig<T>(T data) where T : IStorable
        {
            ES2.Save<T>(data, data.SavePath);
        }
    }
}
