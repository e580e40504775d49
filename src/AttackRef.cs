/*
 * Attack record holding ability parameters, effect ids and an XML parameter fragment read from
 * reference data.
 */
using System.Collections.Generic;
using System.Xml;

public class AttackRef : ReferenceItem {
    public string paramsAbility;
    public List<string> effects;
    public XmlElement paramsXml;

    public AttackRef (string id) : base(id) {}
	
	public override void OnDeserialized () {
		base.OnDeserialized();
	}
}
