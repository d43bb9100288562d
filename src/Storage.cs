/*
 * GOG feature component that GalaxyManager adds after a successful sign-in when the user is also
 * logged on; its presence marks cloud storage as ready (the saves themselves go through
 * GalaxyInstance.Storage()).
 */
using UnityEngine;

public class Storage
    : MonoBehaviour
{
}
