using System.IO;

/// <summary>
/// Reads and writes the save files in the app's persistent data folder.
/// </summary>
public static class StorageManager
{
	public static string PersistentDataPath
	{
		get { return Application.persistentDataPath; }
	}

	/// <summary>
	/// The file's bytes, or null when there is no such file.
	/// </summary>
	public static byte[] ReadFromLocation(string path)
	{
		if (!File.Exists(path))
			return null;
		return File.ReadAllBytes(path);
	}

	/// <summary>
	/// Writes the buffer to both locations (once when they are the same).
	/// </summary>
	public static void WriteToLocation(string location, string otherLocation, byte[] buffer)
	{
		File.WriteAllBytes(location, buffer);
		if (otherLocation != location)
			File.WriteAllBytes(otherLocation, buffer);
	}
}
