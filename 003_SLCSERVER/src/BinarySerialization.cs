using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace SLC_SERVER
{
    /// <summary>
    /// Saves and loads an object graph to and from a file with the BinaryFormatter
    /// </summary>
    class BinarySerialization
    {
        public static void Serialize(string path, object obj)
        {
            FileStream fs = new FileStream(path, FileMode.Create);
            try
            {
                new BinaryFormatter().Serialize(fs, obj);
            }
            finally
            {
                fs.Close();
            }
        }

        // A missing file throws FileNotFoundException. Read only, so that threads may read at once.
        public static object Deserialize(string path)
        {
            FileStream fs = File.OpenRead(path);
            try
            {
                return new BinaryFormatter().Deserialize(fs);
            }
            finally
            {
                fs.Close();
            }
        }
    }
}
