// Stand-in for NGUI's UIRoot: marks the top of a UI hierarchy (its transform carries the UI scale).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}
