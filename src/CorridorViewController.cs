/*
 * Corridor view component that adds nothing to AnimatedDummies and also runs in edit mode.
 */
using DungeonData;
using Spine.Unity;
using UnityEngine;

[ExecuteInEditMode]
public class CorridorViewController : AnimatedDummies
{
}
