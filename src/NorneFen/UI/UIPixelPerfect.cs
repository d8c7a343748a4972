/*
 * Calls MakePixelPerfect on this object's UIWidgets in both Awake and Start. The widget list is
 * taken once, so widgets added later are not included.
 */
using UnityEngine;

namespace NorneFen.UI
{
    public class UIPixelPerfect : MonoBehaviour
    {
        UIWidget[] widgets;

        void Awake()
        {
            widgets = GetComponents<UIWidget>();
            MakePixelPerfect();
        }

        void Start() { MakePixelPerfect(); }

        void MakePixelPerfect()
        {
            foreach (var w in widgets)
                w.MakePixelPerfect();
        }
    }
}
