/*
 * Base ability record whose public fields are set by name from reference data attributes. Only
 * listed attributes are written, so limit stays -1 when the data omits it.
 */
using System.Collections.Generic;
using System.Xml;

using Zenmetor.Localization;

public class AbilityRef : ReferenceItem {
    public string classAbility;
    public string paramsAbility;
    public float cooldown;
    public float castTime;
    public ActorTargets targets;
    public string ownerId;
    public int limit = -1;
    public bool passive;
    public int slow;
    public string castAnimation;
    public List<string> sounds;
    public List<string> effects;
    /// <summary>
    /// Built from inner XML text; an empty attribute gives a shared empty element.
    /// </summary>
    public XmlElement paramsXml;

    public AbilityRef (string id) : base(id) {}
	
	public override void OnDeserialized () {
		base.OnDeserialized();
	}
}
