/*
 * A Unity component type that imports DBG but declares no members.
 */
using UnityEngine;
using DBG;

public class DebugPanel : MonoBehaviour {
}
