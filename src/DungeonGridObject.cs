/*
 * Empty component; it only marks a scene object and adds no behaviour.
 */
using UnityEngine;

public class DungeonGridObject : MonoBehaviour
{
}
