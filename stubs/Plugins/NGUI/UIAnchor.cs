// Stand-in for NGUI's UIAnchor: pins an object to a screen side; callers only switch it on and off,
// and nothing is laid out here.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
}
