/*
 * Holds a custom wave config that a nearby combat stage gathers on export.
 */
using UnityEngine;

public class CombatStage_CustomWaveEditor : ConfigurationPropertyEditor
{
    public CombatStage.Spawn cfg;
}
