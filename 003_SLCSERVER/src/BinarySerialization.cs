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

        // A missing file throws FileNotFoundException
        public static object Deserialize(string path)
        {
            FileStream fs = new FileStream(path, FileMode.Open);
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
