using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NorneFen
{
	/// <summary>
	/// Scene flow as a stack: LoadSceneAsync goes to a scene on top of the current one, GoBack
	/// returns to the scene below, GoRoot to the first. GoForward goes to the scene set as the
	/// current scene's forward scene. Being a manager, it lives across scene loads.
	/// </summary>
	public class Navigation : ManagerBase<Navigation>
	{
		[Serializable]
		public class ForwardScene
		{
			public string scene;
			public string forwardScene;
		}

		public List<ForwardScene> forwardScenes = new List<ForwardScene>();

		private List<string> mScenes = new List<string>();

		public void LoadSceneAsync(string sceneName)
		{
			// The scene shown now is the one to come back to, even if it was loaded without
			// Navigation.
			string current = Application.loadedLevelName;
			if(mScenes.Count == 0 || mScenes[mScenes.Count - 1] != current) mScenes.Add(current);

			mScenes.Add(sceneName);
			Application.LoadLevelAsync(sceneName);
		}

		public void GoForward()
		{
			string current = Application.loadedLevelName;
			foreach(ForwardScene link in forwardScenes)
			{
				if(link.scene == current)
				{
					LoadSceneAsync(link.forwardScene);
					return;
				}
			}
			Logger.LogWarning("Navigation.GoForward() warning : no forward scene from '" + current + "' !!!");
		}

		public void GoBack()
		{
			if(mScenes.Count < 2)
			{
				Logger.LogWarning("Navigation.GoBack() warning : no scene to go back to !!!");
				return;
			}
			mScenes.RemoveAt(mScenes.Count - 1);
			Application.LoadLevelAsync(mScenes[mScenes.Count - 1]);
		}

		public void GoBack(float delay)
		{
			StartCoroutine(ProcessGoBack(delay));
		}

		IEnumerator ProcessGoBack(float delay)
		{
			yield return new WaitForSeconds(delay);
			GoBack();
		}

		public void GoRoot()
		{
			if(mScenes.Count == 0)
			{
				Logger.LogWarning("Navigation.GoRoot() warning : no root scene !!!");
				return;
			}
			mScenes.RemoveRange(1, mScenes.Count - 1);
			Application.LoadLevelAsync(mScenes[0]);
		}
	}
}
