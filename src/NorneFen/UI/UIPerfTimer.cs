/*
 * In debug builds only, draws one immediate-mode label per PerfTimer item, showing its tag, name,
 * count and elapsed milliseconds.
 */
using UnityEngine;
using System.Collections.Generic;
using NorneFen;
using NorneFen.Util;

namespace NorneFen.UI
{
	public class UIPerfTimer : MonoBehaviour
	{
        public Color fontColor = Color.white;
        public int fontSize = 20;

		void OnGUI()
        {
            if (!Debug.isDebugBuild)
                return;

            // These change the shared skin and the global GUI colors on every call, so later OnGUI
            // drawing inherits them too.
            GUI.skin.label.fontSize = fontSize;
            GUI.skin.label.fontStyle = FontStyle.Bold;
            GUI.skin.label.stretchWidth = true;

            List<PerfTimer.Item> timerItems = PerfTimer.GetItems();
            int count = timerItems.Count;

            GUI.color = fontColor;
            GUI.backgroundColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);

            GUILayout.Label("Performance Timer\n");
            for (int i = 0; i < count; ++i)
            {
                var timerItem = timerItems[i];
                GUILayout.Label(timerItem.tag + " - " + timerItem.name + "(" + timerItem.count + ") : " + timerItem.elapsedTime + "(ms)", GUILayout.ExpandWidth(true));
            }
		}
		
	}
}
