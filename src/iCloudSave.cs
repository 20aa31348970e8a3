using System;

/// <summary>
/// Backs the save up to iCloud: the save data, encrypted as GameSettings keeps it, and the date it
/// was stored.
/// </summary>
public class iCloudSave : Singleton<iCloudSave>
{
	private const string DATA_KEY = "savedata";
	private const string DATE_KEY = "savedate";

	public bool SaveToCloud()
	{
		GameSettings gs = Singleton<GameSettings>.Instance;
		// Writes the preferences into the save data (and the local save) first.
		gs.SaveAll();

		string encrypted = new AESKrypto().Encrypt(Serializer.SerializeObject<SaveData>(gs.data));
		iCloudKeyValueStore.SetString(DATA_KEY, encrypted);
		iCloudKeyValueStore.SetString(DATE_KEY, DateTime.Now.ToString("f"));
		// Saved when the store gives the copy back.
		return iCloudKeyValueStore.GetString(DATA_KEY) == encrypted;
	}

	/// <summary>
	/// Replaces the game's data with the cloud copy and keeps it as the local save too.
	/// </summary>
	public bool LoadFromCloud()
	{
		string stored = iCloudKeyValueStore.GetString(DATA_KEY);
		if (string.IsNullOrEmpty(stored))
			return false;

		GameSettings gs = Singleton<GameSettings>.Instance;
		gs.LoadAllWithData(new AESKrypto().Decrypt(stored));
		gs.SaveAll();
		return true;
	}

	/// <summary>
	/// Null when nothing is stored.
	/// </summary>
	public string GetiCloudSaveDate()
	{
		if (string.IsNullOrEmpty(iCloudKeyValueStore.GetString(DATA_KEY)))
			return null;
		return iCloudKeyValueStore.GetString(DATE_KEY);
	}
}
