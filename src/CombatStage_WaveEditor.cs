/*
 * Holds a wave config that a nearby combat stage gathers on export.
 */
using UnityEngine;

public class CombatStage_WaveEditor : ConfigurationPropertyEditor
{
    public CombatStage.Spawn cfg;
}
