/*
 * During play, each frame passes the attached renderer, the chosen panel and offset to
 * Util.Generic.SetUIMaterial; in edit mode Update returns early.
 */
using UnityEngine;
using NorneFen;

namespace NorneFen.UI {
	[RequireComponent(typeof(Renderer))]
	[ExecuteInEditMode]
	public class UIMaterialRenderer : MonoBehaviour {
		public UIPanel panel;
		public int offset = 0;
		
        protected Renderer mRenderer;
		
		void Start() {
			mRenderer = GetComponent<Renderer>();
		}
		
		void Update() {
			if (!Application.isPlaying)
				return;
			
			if (panel) {
				Util.Generic.SetUIMaterial(mRenderer, panel, offset);
			}
		}
	}
}
