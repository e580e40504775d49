/*
 * Hero ability record filled from reference data. Once every record has been read, OnDeserialized
 * packs cooldown and v1 to v5 into _strParams, which are the format arguments {0} to {5} for the
 * localized description and upgrade texts. It then looks up the owning ClassHeroRef by ownerId.
 */
using System.Linq;

using Zenmetor.Localization;

using UnityEngine;

public class AbilityHeroRef : AbilityRef {
	public override void OnDeserialized () {
		_strParams = new string[] { cooldown.ToString(), v1, v2, v3, v4, v5 };

		base.OnDeserialized ();

		ClassHeroRef hr = Reference.Find<ClassHeroRef>(ownerId);
		if (hr != null) {
			// Counts the owner's abilities at the same x,y cell, so three entries at (1,2) give 3;
			// when no owner is found, maxPoints keeps its current value.
			maxPoints = hr.abilitiesRef.Count(a => a.x == x && a.y == y);
		}

		base.OnDeserialized ();
	}

    public string nameId;
    public string descriptionId;
    public string upgradeDescriptionId;
    public string prevId;
    public string v5 = string.Empty;

    public int x;
    public int y;
    public int slot;
    public int pointRequired;
    public string iconPrefabName;

    public bool draggable;

    public string name {
        get { return Strings.GetString(this.nameId); }
        private set {}
    }

    public string description {
        get { return string.Format(Strings.GetString(this.descriptionId), this._strParams); }
        private set {}
    }

    public string upgradeDescription {
        get { return string.Format(Strings.GetString(this.upgradeDescriptionId), this._strParams); }
        private set {}
    }

    public string v1;
    public string v2;
    public string v3;
    public string v4;

    public int rank;
    public string[] _strParams;

    public int maxPoints;

    public AbilityHeroRef(string id)
        : base(id) {
    }
}
