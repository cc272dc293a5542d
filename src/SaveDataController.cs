/*
 * Keeps one lazily created instance that saves objects to files under the persistent data path
 * with BinaryFormatter. WriteData overwrites the named file, ReadData returns null when the file
 * is missing, and DeleteFile does nothing in that case. Dispose drops the instance, so the next
 * access creates a new one.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class SaveDataController
{
    static SaveDataController instance;
    SaveDataController()
    {

    }
    public static SaveDataController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SaveDataController();
            }
            return instance;
        }
    }
    public void WriteData(object obj, string fileName)
    {
        // FileMode.Create truncates an existing file, so each write replaces the whole earlier
        // content.
        using (Stream stream = File.Open(Path.Combine(Application.persistentDataPath, fileName), FileMode.Create))
        {
            var binaryFormatter = new BinaryFormatter();
            binaryFormatter.Serialize(stream, obj);
        }
    }
    public object ReadData(string fileName)
    {
        var path = Path.Combine(Application.persistentDataPath, fileName);
        object returnObject = null;
        if (File.Exists(path))
        {
            using (Stream stream = File.Open(path, FileMode.Open))
            {
                var binaryFormatter = new BinaryFormatter();
                // The object comes back untyped, and the caller must cast it to the type that was
                // written.
                returnObject = binaryFormatter.Deserialize(stream);
            }
        }
        else
        {
            Debug.Log("NOT Found");
        }
        return returnObject;
    }
    public void DeleteFile(string fileName)
    {
        var path = Path.Combine(Application.persistentDataPath, fileName);
        if (File.Exists(path))
        {
            Debug.Log("file exist");
            File.Delete(path);
        }
    }
    public static void Dispose()
    {
        instance = null;
    }
    static void DeletePlayerPref()
    {
        PlayerPrefs.DeleteAll();
    }
}
