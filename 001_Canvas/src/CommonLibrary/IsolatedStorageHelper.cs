/*
 * Persists a string-to-object settings dictionary with BinaryFormatter in a file named
 * setting.cfg, in the current user's isolated storage for this assembly. SaveSetting writes the
 * whole dictionary and LoadSetting reads it back, so every stored value must be of a serializable
 * type for both to work.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Formatters.Binary;

namespace Canvas.CommonLibrary
{
    public class IsolatedStorageHelper
    {
        public static void SaveSetting(Dictionary<string, object> values)
        {
            BinaryFormatter serializer = new BinaryFormatter();
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForAssembly();
            using (IsolatedStorageFileStream fs = userStore.OpenFile("setting.cfg", FileMode.OpenOrCreate,
                                                                        FileAccess.Write))
            {
                serializer.Serialize(fs, values);
            }
        }

        public static Dictionary<string, object> LoadSetting()
        {
            BinaryFormatter serializer = new BinaryFormatter();
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForAssembly();
            Dictionary<string, object> values = new Dictionary<string, object>();
            // OpenOrCreate creates an empty file when none exists, and a zero-length file yields
            // an empty dictionary without any deserialize call.
            using (IsolatedStorageFileStream fs = userStore.OpenFile("setting.cfg", FileMode.OpenOrCreate,
                                                                        FileAccess.Read))
            {
                if (fs.Length > 0)
                {
                    values = (Dictionary<string, object>)serializer.Deserialize(fs);
                }
            }
            return values;
        }
    }
}
