/*
 * Holds a boss config that a nearby combat stage gathers on export.
 */
using UnityEngine;

public class CombatStage_BossEditor : ConfigurationPropertyEditor
{
    public CombatStage.Boss cfg;
}
