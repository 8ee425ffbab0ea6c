/*
 * Declares a component with no members, so attaching it does nothing.
 */
using System.Collections; using System.Collections.Generic;
using UnityEngine;

public class VRGrab : MonoBehaviour
{
}
