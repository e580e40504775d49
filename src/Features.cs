/*
 * Keeps a version number for each named feature and compares it with a configured list to tell
 * whether the stored version is behind. SetFeatureVersionByName and SetFeatureVersion update an
 * entry by name, or append a new one if the name is not stored yet, and then copy the version in.
 * All lookups go through the static GetVersionByName overloads, which return 0 for a name that is
 * not in the list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class Features : Entity
{
	[Serializable]
	public class FeatureVersion
	{
		public string name;
		public int version;
	}

	[Serializable]
	public class FeatureVersionConf : FeatureVersion
	{
		public bool setByDefault;
	}

	[Serializable]
	[XmlType("Features.Configuration")]
	public new class Configuration : EntityConfiguration
	{
	}

	public List<FeatureVersion> featureVersions = new List<FeatureVersion>();
	public void SetFeatureVersionByName(string name, List<FeatureVersionConf> featureVersionsConf)
	{
		// If the name is not in the configuration list, nothing changes and any stored entry keeps
		// its old version.
		var newVersionConf = featureVersionsConf.Find((fv) => fv.name == name);
		if (newVersionConf != null)
		{
			var featureVersion =  featureVersions.Find((fv) => fv.name == name);
			if (featureVersion == null)
			{
				featureVersions.Add( featureVersion = new FeatureVersion() );
			}

			featureVersion.name = name;
			featureVersion.version = newVersionConf.version;
		}
	}

	public void SetFeatureVersion(FeatureVersion versionConf)
	{
		var version =  featureVersions.Find((fv) => fv.name == versionConf.name);
		if (version == null)
		{
			featureVersions.Add( version = new FeatureVersion() );
		}

		version.name = versionConf.name;
		version.version = versionConf.version;
	}

	public int GetVersionByName(string name)
	{
		return GetVersionByName(name, featureVersions);
	}

	/// <summary>
	/// A name that was never stored reads as 0, so any configured version above 0 counts as
	/// deprecated.
	/// </summary>
	public bool IsVersionDeprecated(string name, List<FeatureVersionConf> featureVersionsConf)
	{
		int currentVersion = GetVersionByName(name);
		int newVersion = GetVersionByName(name, featureVersionsConf);
		// Example: stored 2 and configured 3 gives true, while a name missing from both lists
		// gives 0 < 0, which is false.
		return currentVersion < newVersion;
	}


	public static int GetVersionByName(string name, List<FeatureVersion> featureVersions)
	{
		var featureVersion = featureVersions.Find((fv) => fv.name == name);
		return featureVersion == null ? 0 : featureVersion.version;
	}

	public static int GetVersionByName(string name, List<FeatureVersionConf> featureVersions)
	{
		var featureVersion = featureVersions.Find((fv) => fv.name == name);
		return featureVersion == null ? 0 : featureVersion.version;
	}
}
