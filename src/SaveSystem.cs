using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Saves and loads the game, one file per slot under Application.persistentDataPath.
/// </summary>
public static class SaveSystem
{
    private static string SavePath(int slot)
    {
        return Path.Combine(Application.persistentDataPath, "save" + slot + ".dat");
    }

    public static void SaveGame(int slot, MainHandler main)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        BinaryFormatter formatter = new BinaryFormatter();
        using (FileStream stream = new FileStream(SavePath(slot), FileMode.Create))
        {
            formatter.Serialize(stream, new GameData(main));
        }
    }

    /// <summary>
    /// Returns the saved game of the slot, or null when the slot holds none.
    /// </summary>
    public static GameData LoadGame(int slot)
    {
        if (!CheckSaveFile(slot))
        {
            return null;
        }

        BinaryFormatter formatter = new BinaryFormatter();
        using (FileStream stream = new FileStream(SavePath(slot), FileMode.Open))
        {
            return formatter.Deserialize(stream) as GameData;
        }
    }

    public static bool CheckSaveFile(int slot)
    {
        return File.Exists(SavePath(slot));
    }

    public static void DeleteSaveFile(int slot)
    {
        if (CheckSaveFile(slot))
        {
            File.Delete(SavePath(slot));
        }
    }
}
