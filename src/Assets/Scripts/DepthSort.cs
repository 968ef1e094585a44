/*
 * Declares an empty component marked to run in edit mode as well as in play mode.
 */
using UnityEngine;

#pragma warning disable 0108
[ExecuteInEditMode]
public class DepthSort : MonoBehaviour {
}
