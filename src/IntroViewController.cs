/*
 * Adds nothing to AnimatedDummies; the intro camera action plays instances of it.
 */
using UnityEngine;

public class IntroViewController : AnimatedDummies
{
}
