/*
 * Holds a pre-spawn config that a nearby combat stage gathers on export.
 */
using UnityEngine;

public class CombatStage_PreSpawnEditor : ConfigurationPropertyEditor
{
    public CombatStage.Spawn cfg;
}
