/*
 * Holds a tutorial config that a nearby combat stage gathers on export.
 */
using UnityEngine;

class CombatStage_TutorialEditor : ConfigurationPropertyEditor
{
    public CombatStage.DungeonTutorial cfg;
}
