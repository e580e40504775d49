/*
 * Saves and loads game state as one XML document with five sections: core entities, map entities,
 * missions, timers and fog of war. Save gathers live state into _data, serializes each section on
 * its own and strips each fragment down to its inner content, and caches the fragments in
 * _serializedData. Sections not flagged in saveTypes reuse their cached text. WriteSerializedData
 * then wraps the fragments in a Data root that _serializer can read back, and Save writes the main
 * file and possibly one of two rotating backups. Load deserializes a whole file into _data and
 * Configurate pushes it into the core, map, timers and missions. If the main file fails, Load
 * falls back to the backups, newest first.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Collections.Generic;

public class SaveManager
{
	public enum SaveResult { UNDEF, SUCCESSFULLY, IOEXEPTION, OTHER_EXEPTION }

	/// <summary>
	/// The element names WriteSerializedData emits match these field names, which is what lets
	/// _serializer read a hand-assembled document back into this type.
	/// </summary>
	public class Data
	{
		public List<Entity> entitiesMap;
		public List<Entity> entitiesCore;
		public MissionManager.SaveData missionsData;
		public GlobalTimers.SaveData timersData;
		public byte[] fowData;
	}
	
	/// <summary>
	/// Each field holds one section's XML with the declaration and root element removed. Starting
	/// empty forces every section to be serialized on the first save.
	/// </summary>
	public class SerializedData
	{
		public string map = string.Empty;
		public string core = string.Empty;
		public string missions = string.Empty;
		public string timers = string.Empty;
		public string fow = string.Empty;
	}
	
	/// <summary>
	/// One bit per section, and All is the OR of all five (1+2+4+8+16 = 31). UpdateSerializedData
	/// rewrites timers on every save whatever the Timers bit says.
	/// </summary>
	[Flags]
	public enum SaveType
	{
		None = 0x0,
		Core = 0x1,
		Map = 0x2,
		Missions = 0x4,
		Timers = 0x8,
		FogOfWar = 0x10,
		All = 0x1f
	}
	
	CoreContext _core;
	MapContext _map;

	XmlSerializer _serializer;

	/// <summary>
	/// Each serializer is built with the extra types from Factory.Types(), so subclasses appearing
	/// in entity lists and mission data can be written and read.
	/// </summary>
	XmlSerializer _coreEntityListSerializer;
	XmlSerializer _mapEntityListSerializer;
	XmlSerializer _missionsSerializer;
	XmlSerializer _timersSerializer;
	
	Data _data = new Data();
	SerializedData _serializedData = new SerializedData();
	XmlWriterSettings _writerSettings = new XmlWriterSettings();
	
	public FlagsWrapper<SaveType> saveTypes = new FlagsWrapper<SaveType>(SaveType.All);
	/// <summary>
	/// Minimum age a backup must reach before the older backup may be overwritten.
	/// </summary>
	static double MAX_DELTA_BETWEEN_FILES = 40.0; // sec
	/// <summary>
	/// Static, so main-file writes are serialized across all SaveManager instances.
	/// </summary>
	static object _lock = new object();
	
	public byte[] fowData
	{
		set {_data.fowData = value; }
		get { return _data.fowData; }
	}
	
	public SaveManager(CoreContext core, MapContext map)
	{
		_core = core;
		_map = map;
		
		var t = Factory.Types();		
		_serializer = new XmlSerializer(typeof(Data), t);		
		_coreEntityListSerializer = new XmlSerializer(typeof(List<Entity>), t);
		_mapEntityListSerializer = new XmlSerializer(typeof(List<Entity>), t);
		_missionsSerializer = new XmlSerializer(typeof(MissionManager.SaveData), t);
		_timersSerializer = new XmlSerializer(typeof(GlobalTimers.SaveData), t);
		
		_writerSettings.Indent = true;
		_writerSettings.OmitXmlDeclaration = true;
	}
	
	/// <summary>
	/// Rebuilds default core and map entities, snapshots the resulting mission and timer state into
	/// a fresh Data, then asks the app to save everything.
	/// </summary>
	public void Reset()
	{
		_data = new Data();
		
		_core.SetDefaultEntities();
		MapBuilder.SetDefaultMapEntities(_map);
		_core.missionManager.GetSavingData(out _data.missionsData);
		_data.timersData = _core.app.globalTimers.Serialize();

        GameAnalytics.Log_TUTORIAL_STAGE_SAVE("Tutorial_start");
		
		_core.app.SaveAll();
	}

	/// <summary>
	/// Copies the failing file beside itself as fileName + "_" + type, replacing any earlier copy,
	/// so the next failure of the same kind overwrites it. Example: a deserialize failure leaves a
	/// copy ending in "_deserialize". Nothing is copied if the file does not exist.
	/// </summary>
	private void TrySaveCorruptedFile(System.Exception e, string fileName, string type)
	{
		string fromCorruptedFileName = Path.Combine(StorageManager.PersistentDataPath, fileName);
		if (File.Exists(fromCorruptedFileName))
		{
			GameAnalytics.Log_SAVE_CORRUPTED(type, e.ToString());
			string toCorruptedFileName = Path.Combine(StorageManager.PersistentDataPath, fileName + "_" + type);

			if (File.Exists(toCorruptedFileName))
			{
				File.Delete(toCorruptedFileName);
			}

			File.Copy(fromCorruptedFileName, toCorruptedFileName);
		}
	}

    public bool Load()
    {
        if (!Load(App.saveFileName))
        {
            // A negative delta means backup1 was written before backup2. Example: backup1 written
            // 50 s before backup2 gives -50, so backup2 is tried first and backup1 second.
            if (GetDeltaTimeBetweenFiles(App.saveFileName_backup1, App.saveFileName_backup2).TotalSeconds < 0.0)
            {
                return Load(App.saveFileName_backup2) || Load(App.saveFileName_backup1);
            }

            return Load(App.saveFileName_backup1) || Load(App.saveFileName_backup2);
        }
        return true;
    }
	
	public bool Load(string filename)
	{
		byte[] buffer = null;
		bool success = true;
		try
		{
            buffer = StorageManager.ReadFromLocation(Path.Combine(AJavaTools.GameInfo.GetFilesPath(), filename));
		}
		catch (System.Exception e)
		{
			// Also reached when the read throws, and buffer stays null.
			TrySaveCorruptedFile(e, filename, "load");
			success = false;
		}


		// The && short-circuit keeps buffer.Length from being read when the read failed or
		// returned null.
		success = success && buffer != null;
		success = success && buffer.Length > 0;


		if (success)
		{
			var sr = new MemoryStream(buffer);
			try
			{
				_data = (Data)_serializer.Deserialize(sr);
				return Configurate();
			}
			catch (System.Exception e)
			{
				// Only deserialization exceptions are copied aside. A false result from
				// Configurate returns false without a copy.
				TrySaveCorruptedFile(e, filename, "deserialize");
			}
		}

        return false;
	}

	/// <summary>
	/// Core entities are applied first, and a failure there stops the load. When the "globalMap"
	/// feature version is deprecated, the saved map, fog and mission state are discarded and
	/// rebuilt from defaults. Otherwise map entities, timers and missions are applied in that
	/// order, and the first step that returns false stops the load.
	/// </summary>
	bool Configurate()
	{
		if (!_core.ConfigurationEntities(_data.entitiesCore)) return false;

        if (_core.features.IsVersionDeprecated("globalMap", _core.app.conf.features.versions)) 
        {
            // setting default map
            MapBuilder.SetDefaultMapEntities(_map);
            _core.missionManager.GetSavingData(out _data.missionsData);
            //completing tutorial
            if (_core.isTutorial == false || (int)_core.tutorial.stageCompleted >= (int)Tutorial.Stage.STAGE_4_DUNGEON)
            {
                // Reached for players who are out of the tutorial or past STAGE_4_DUNGEON. On the
                // rebuilt default map, their second tutorial battle is recorded as a win.
                Mission secondBattleMission = _core.missionManager.FindMissionByBattleId(_core.app.conf.tutorial.secondBattleId);
                BattleRef secondBattleRef = Reference.Get<BattleRef>(_core.app.conf.tutorial.secondBattleId);
                //killing goons
                if (secondBattleMission != null && secondBattleRef != null)
                {
                    secondBattleMission.HandleBattleResult(secondBattleRef, BattleResult.Win);
                }
            }
            _data.fowData = null;
            // replacing timers
            if (_core.app.globalTimers.Deserialize(_data.timersData))
            {
                // Saved timers that still deserialize are finished at once. If they cannot be
                // read, the saved timer data is replaced with the current timer state.
                _core.app.globalTimers.FinishAllTimers();
            }
            else
            {
                _data.timersData = _core.app.globalTimers.Serialize();
            }

            _core.gameEventManager.Load();

            _core.features.SetFeatureVersionByName("globalMap", _core.app.conf.features.versions);
            return true;
        }
		// Each step returns false on failure, and the later steps are skipped, so a partial load
		// can leave earlier subsystems already configured.
		if (!MapBuilder.ConfigurateEntities(_map, _data.entitiesMap)) return false;
		if (!_core.app.globalTimers.Deserialize(_data.timersData)) return false;
		if (!_core.missionManager.ApplySavedData(_data.missionsData)) return false;
		_core.gameEventManager.Load();

		return true;
	}

	string ReadString(MemoryStream stream)
	{
		stream.Position = 0;
		var sr = new StreamReader(stream);
		return sr.ReadToEnd();
	}

	/// <summary>
	/// Rewinds the stream, reads it all, drops everything up to the second '&gt;' (the XML
	/// declaration and the root start tag with its namespace attributes) and everything from the
	/// last '&lt;' (the root end tag). This assumes the text starts with a declaration. Example: a
	/// declaration, then "&lt;ArrayOfEntity ...&gt;", "&lt;Entity /&gt;" and
	/// "&lt;/ArrayOfEntity&gt;" leaves "&lt;Entity /&gt;". Text of four characters or fewer is
	/// returned unchanged.
	/// </summary>
	string ExtractStringHeader(MemoryStream stream)
	{
		stream.Position = 0;
		var sr = new StreamReader(stream);

		var str = sr.ReadToEnd();
		if(str.Length <= 4) return str;
		
		int contentStart = str.IndexOf('>');	// <?xml version="1.0" encoding="us-ascii"?>
		if(contentStart > 0) contentStart = str.IndexOf('>', contentStart + 1); // <Map>
		int contentEnd = str.LastIndexOf('<'); // </Data>
		
		if(contentStart > 0 && contentEnd > 0 && contentStart < contentEnd)
		{
			str = str.Remove(0, contentStart + 1);
			// After the prefix is removed, the end tag's index has shifted left by contentStart +
			// 1.
			str = str.Remove(contentEnd - (contentStart + 1));
			str = str.Trim();		
		}
		// A self-closing root (an empty or null list) holds nothing to splice in.
		else if(str.TrimEnd().EndsWith("/>")) str = string.Empty;
		
		return str;
	}

	string ExtractXmlHeader(MemoryStream stream)
	{
		stream.Position = 0;
		XmlTextReader reader = new XmlTextReader(stream);
		reader.WhitespaceHandling = WhitespaceHandling.None;
		if (reader.Read())
		{
			if (reader.NodeType == XmlNodeType.XmlDeclaration)
			{
				if (reader.Read() && reader.NodeType != XmlNodeType.Element)
				{
					Debug.LogError("Can't extract excessive header.");
					return string.Empty;
				}
			}
			else if (reader.NodeType != XmlNodeType.Element)
			{
				Debug.LogError("Can't extract excessive header.");
				return string.Empty;
			}
		}

		return reader.ReadInnerXml();
	}

	/// <summary>
	/// Fog data is refreshed only when a map has started and has fog. Otherwise _data keeps
	/// whatever fowData it already held, whether loaded or set through the property.
	/// </summary>
	private void UpdateDataForSave()
	{
		_core.gameEventManager.Save();
		_data.entitiesCore = new List<Entity>(_core.entities.GetAll());
		MapBuilder.GetMapSave(_map, out _data.entitiesMap);
		if(_map != null && _map.started && _map.fogOfWar != null)
		{
			_data.fowData = _map.fogOfWar.Serialize();
		}
		_core.missionManager.GetSavingData(out _data.missionsData);
		_data.timersData = _core.app.globalTimers.Serialize();
	}

	/// <summary>
	/// One MemoryStream is reused, and SetLength(0) truncates it before each later section. The
	/// first section needs no truncation because the stream is new. A section is reserialized when
	/// its flag is set or its cached text is empty.
	/// </summary>
	private void UpdateSerializedData()
	{
		MemoryStream memory = new MemoryStream();

		if (saveTypes.Has(SaveType.Core) || string.IsNullOrEmpty(_serializedData.core))
		{
			_coreEntityListSerializer.Serialize(memory, _data.entitiesCore);
			_serializedData.core = ExtractStringHeader(memory);
		}

		if (saveTypes.Has(SaveType.Map) || string.IsNullOrEmpty(_serializedData.map))
		{
			memory.SetLength(0);
			_mapEntityListSerializer.Serialize(memory, _data.entitiesMap);
			_serializedData.map = ExtractStringHeader(memory);
		}

		if (saveTypes.Has(SaveType.Missions) || string.IsNullOrEmpty(_serializedData.missions))
		{
			memory.SetLength(0);
			_missionsSerializer.Serialize(memory, _data.missionsData);
			_serializedData.missions = ExtractStringHeader(memory);
		}

		memory.SetLength(0);
		_timersSerializer.Serialize(memory, _data.timersData);
		_serializedData.timers = ExtractStringHeader(memory);

		if (saveTypes.Has(SaveType.FogOfWar) || string.IsNullOrEmpty(_serializedData.fow))
		{
			memory.SetLength(0);

			if (_data.fowData != null && _data.fowData.Length > 0)
			{
				// XmlSerializer writes a byte array as base64 text inside a root element, and
				// ExtractStringHeader keeps only that text.
				new XmlSerializer(typeof(byte[])).Serialize(memory, _data.fowData);
				_serializedData.fow = ExtractStringHeader(memory);
			}
			else
			{
				// An empty fog fragment stays empty, so this branch runs again on every save until
				// fog data appears.
				_serializedData.fow = string.Empty;
			}
		}
		
		saveTypes.Reset(SaveType.All);
	}

	private void SaveToMemory()
	{
		UpdateDataForSave();
		UpdateSerializedData();
	}

	/// <summary>
	/// The root element re-declares the xsi and xsd namespaces that ExtractStringHeader stripped
	/// from each fragment, so type attributes inside the fragments still resolve. The writer is
	/// flushed but not closed, so the caller's stream stays open for ToArray.
	/// </summary>
	public void WriteSerializedData(MemoryStream stream)
	{
		TextWriter writer = new StreamWriter(stream);
		writer.WriteLine("<?xml version=\"1.0\" encoding=\"us-ascii\"?>");
		writer.WriteLine("<Data xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
		writer.WriteLine("<entitiesCore>");
		writer.WriteLine(_serializedData.core);
		writer.WriteLine("</entitiesCore>");
		writer.WriteLine("<entitiesMap>");
		writer.WriteLine(_serializedData.map);
		writer.WriteLine("</entitiesMap>");
		writer.WriteLine("<missionsData>");
		writer.WriteLine(_serializedData.missions);
		writer.WriteLine("</missionsData>");
		writer.WriteLine("<timersData>");
		writer.WriteLine(_serializedData.timers);
		writer.WriteLine("</timersData>");
		writer.Write("<fowData>");
		writer.Write(_serializedData.fow);
		writer.WriteLine("</fowData>");
		writer.Write("</Data>");
		writer.Flush();
	}

	private void LogSaveData(byte[] buffer)
	{
	}

	/// <summary>
	/// Every exception, not only I/O failures, is logged and reported as IOEXEPTION.
	/// </summary>
	public SaveResult Save()
	{
		SaveResult result = SaveResult.SUCCESSFULLY;
		try
		{
			SaveToMemory();

			byte[] buffer = null;
			MemoryStream sw = new MemoryStream();
			WriteSerializedData(sw);
			buffer = sw.ToArray();

            string destFile = Path.Combine(AJavaTools.GameInfo.GetFilesPath(), App.saveFileName);

            string destFile2 = Path.Combine(AJavaTools.GameInfo.GetFilesPath(), App.saveFileName);

            lock (_lock)
            {
                StorageManager.WriteToLocation(destFile2, destFile, buffer);
            }
            
			AJavaTools.Backup.DataChanged();

            // A file that does not exist reports the earliest file time, so its age is very large
            // and it counts as the oldest.
            double ageFile1 = GetAgeFile(App.saveFileName_backup1).TotalSeconds;
            double ageFile2 = GetAgeFile(App.saveFileName_backup2).TotalSeconds;
            double deltaFiles = ageFile1 - ageFile2;

            bool backup1IsOlder = deltaFiles > 0.0; 
            // The older backup is overwritten only if the newer one is more than 40 s old, so one
            // backup always lags behind. Example: ages 100 s and 30 s write nothing, while ages
            // 100 s and 50 s overwrite backup1. When the ages are equal, as with two missing
            // files, backup2 is the candidate.
            if (backup1IsOlder && ageFile2 > MAX_DELTA_BETWEEN_FILES)
            {
                string destFile3 = Path.Combine(AJavaTools.GameInfo.GetFilesPath(), App.saveFileName_backup1);
               
                string destFile4 = Path.Combine(AJavaTools.GameInfo.GetFilesPath(), App.saveFileName_backup1);

                StorageManager.WriteToLocation(destFile4, destFile3, buffer);
            }
            else if (backup1IsOlder == false && ageFile1 > MAX_DELTA_BETWEEN_FILES)
            {
                string destFile3 = Path.Combine(AJavaTools.GameInfo.GetFilesPath(), App.saveFileName_backup2);
               
                string destFile4 = Path.Combine(AJavaTools.GameInfo.GetFilesPath(), App.saveFileName_backup2);

                StorageManager.WriteToLocation(destFile4, destFile3, buffer);
            }
		}
		catch(Exception e)
		{
			UnityEngine.Debug.Log(e.Message);
			result = SaveResult.IOEXEPTION;
		}
		return result;
	}

    /// <summary>
    /// Bare names are resolved under PersistentDataPath, and full paths are used as given. A
    /// positive result is the time since the last write.
    /// </summary>
    public static TimeSpan GetAgeFile(string pathName)
    {
        if (!pathName.Contains(StorageManager.PersistentDataPath))
        {
            pathName = Path.Combine(StorageManager.PersistentDataPath, pathName);
        }
        DateTime lastWrite = File.GetLastWriteTimeUtc(pathName);
        return DateTime.UtcNow - lastWrite;
    }

    /// <summary>
    /// Returns first minus second write time, which is negative when the first file was written
    /// earlier.
    /// </summary>
    public static TimeSpan GetDeltaTimeBetweenFiles(string firstPathName, string secondPathName)
    {
        if (!firstPathName.Contains(StorageManager.PersistentDataPath))
        {
            firstPathName = Path.Combine(StorageManager.PersistentDataPath, firstPathName);
        }
        if (!secondPathName.Contains(StorageManager.PersistentDataPath))
        {
            secondPathName = Path.Combine(StorageManager.PersistentDataPath, secondPathName);
        }

        DateTime firstDate = File.GetLastWriteTimeUtc(firstPathName);
        DateTime secondDate = File.GetLastWriteTimeUtc(secondPathName);

        return firstDate - secondDate;
    }
}
