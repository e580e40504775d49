/*
 * Holds a loot config that a nearby combat stage gathers on export.
 */
using UnityEngine;

class CombatStage_LootEditor : ConfigurationPropertyEditor
{
    public CombatStage.Loot cfg;
}
