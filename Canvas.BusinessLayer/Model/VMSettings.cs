using System.Collections;
using CanvasDAL;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// The key/value settings of the client (the Settings table). Values are stored as text.
    /// </summary>
    public class VMSettings
    {
        /// <summary>
        /// The stored settings keyed by setting key; all of them when no key is given.
        /// </summary>
        public Hashtable Fetch(string settingKey = "")
        {
            return TblSettings.Fetch(settingKey);
        }

        /// <summary>
        /// Inserts or replaces every key of the table.
        /// </summary>
        public int Save(Hashtable settings)
        {
            return TblSettings.SaveSettings(settings);
        }

        /// <summary>
        /// Sets one key, adding it when it is not stored yet.
        /// </summary>
        public int Update(string settingKey, string settingValue)
        {
            return TblSettings.Update(settingKey, settingValue);
        }

        /// <summary>
        /// Removes every setting except the database version.
        /// </summary>
        public static int Delete()
        {
            return TblSettings.Delete();
        }

        /// <summary>
        /// Changes the values of keys already stored; other keys are skipped.
        /// </summary>
        public static int UpdateConfiguration(Hashtable values)
        {
            return TblSettings.UpdateConfiguration(values);
        }
    }
}
