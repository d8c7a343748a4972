// Stand-in for NGUI's UIFont: a bitmap font asset; labels only keep a reference to it.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
