/*
 * Empty base marking objects that configuration editors collect by distance.
 */
using UnityEngine;

public class ConfigurationPropertyEditor : MonoBehaviour
{
}
