/*
 * GOG feature component that GalaxyManager adds after a successful sign-in; its presence marks
 * the friends feature as started.
 */
using UnityEngine;

public class Friends
    : MonoBehaviour
{
}
