/*
 * Collects localized tips numbered from 1 and shows a random one at a time, fading each tip in and
 * out. A cycle lasts displayTime plus the tween duration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen;

namespace PopStarArcade
{
	public class UITips : MonoBehaviour
	{
		public UILabel labelTips;
		public TweenAlpha tweenAlpha;
		
		public string tipsKey = "Tips/{0}";
		public float displayTime = 10f;

		protected List<string> mTipList = new List<string>();
		
		private void Awake()
		{
			if (!labelTips)
			{
				labelTips = GetComponent<UILabel>();
			}
			
			if (!tweenAlpha)
			{
				tweenAlpha = GetComponent<TweenAlpha>();
			}
		}
		
		private void Start()
		{
			int i = 1;
			while (true)
			{
				// Reads "Tips/1", "Tips/2" and so on, and stops at the first key that returns
				// empty.
				string tips = LocalizationManager.instance.Get(string.Format(tipsKey, i.ToString()), false);
				
				if (string.IsNullOrEmpty(tips))
				{
					break;
				}
				
				mTipList.Add(tips);
				
				i++;
			}
			
			StartCoroutine(ProcessDisplay());
		}
		
		private IEnumerator ProcessDisplay()
		{
			tweenAlpha.enabled = false;

			// The label starts hidden and the tween stays off for the first second.
			labelTips.alpha = 0;

			yield return new WaitForSeconds(1f);

			tweenAlpha.enabled = true;

			while (true)
			{
				// Each cycle picks uniformly from all tips, so the same tip can appear twice in a
				// row.
				labelTips.text = mTipList[Random.Range(0,mTipList.Count)];

				tweenAlpha.PlayForward();

				yield return new WaitForSeconds(displayTime);
				
				tweenAlpha.PlayReverse();

				yield return new WaitForSeconds(tweenAlpha.duration);
			}
		}
	}
}
