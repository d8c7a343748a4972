using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorneFen.Util;

namespace NorneFen.UI
{
	/// <summary>
	/// Opens the dialogs, shows the waiting dialog while any waiting key is held, loads pictures
	/// into textures, and on the escape key closes the top dialog (not the waiting one) or, with
	/// none open, opens the "Quit" common dialog.
	/// </summary>
	public class UIManager : ManagerBase<UIManager>
	{
		public const string commonDialogName = "Common";
		public const string quitDialogName = "Quit";

		public List<UIDialogData> dialogPrefabs = new List<UIDialogData>();
		public UIDlgWaiting waitingDialog;
		public string spriteNamePrefix = string.Empty;

		/// <summary>
		/// Components added to a common dialog to make the dialog of that name.
		/// </summary>
		protected Dictionary<string, Type> mCommonDialogs = new Dictionary<string, Type>();

		private HashSet<string> mWaitingKeys = new HashSet<string>();
		private UIDlgWaiting mWaitingDialog;
		private Dictionary<UITexture, string> mLoadingTextures = new Dictionary<UITexture, string>();

		//--------------------------------------
		#region Dialogs

		public virtual void RebuildDialogPrefabs()
		{
		}

		/// <summary>
		/// Opens the dialog kept under the name "Common".
		/// </summary>
		public virtual UIDlgCommon OpenCommonDialog()
		{
			foreach(UIDialogData data in dialogPrefabs)
			{
				if(data.dialogType == commonDialogName && data.dialog is UIDlgCommon)
				{
					return Generic.OpenDialog(data.dialog as UIDlgCommon);
				}
			}
			Logger.LogWarning("UIManager.OpenCommonDialog() warning : no common dialog !!!");
			return null;
		}

		public virtual UIDlgCommon OpenErrorDialog()
		{
			return OpenCommonDialog();
		}

		/// <summary>
		/// Opens a common dialog with the component registered under commonType added to it.
		/// </summary>
		public UIDlgCommon OpenCommonDialog(string commonType)
		{
			UIDlgCommon dialog = OpenCommonDialog();
			if(dialog) dialog.gameObject.AddComponent(mCommonDialogs[commonType]);
			return dialog;
		}

		public void CloseAllDialogs()
		{
			Generic.CloseAllDialogs();
		}

		protected virtual void Update()
		{
			if(!Input.GetKeyDown(KeyCode.Escape)) return;

			UIDialogBase top = Generic.topDialog;
			if(top)
			{
				if(top.closeOnEscape && top != mWaitingDialog) top.CloseDialog();
			}
			else if(mCommonDialogs.ContainsKey(quitDialogName))
			{
				OpenCommonDialog(quitDialogName);
			}
		}

		#endregion

		//--------------------------------------
		#region Waiting

		public void StartWaiting(string key)
		{
			mWaitingKeys.Add(key);
			if(!mWaitingDialog && waitingDialog)
			{
				mWaitingDialog = Generic.OpenDialog(waitingDialog);
			}
		}

		public void EndWaiting(string key)
		{
			mWaitingKeys.Remove(key);
			if(mWaitingKeys.Count == 0 && mWaitingDialog)
			{
				mWaitingDialog.CloseDialog();
				mWaitingDialog = null;
			}
		}

		#endregion

		//--------------------------------------
		#region Textures

		/// <summary>
		/// Downloads the picture at url into the texture; a later load or a cancel for the same
		/// texture drops this one.
		/// </summary>
		public void LoadTexture(string url, UITexture texture)
		{
			if(!texture || string.IsNullOrEmpty(url)) return;
			mLoadingTextures[texture] = url;
			StartCoroutine(ProcessLoadTexture(url, texture));
		}

		public void CancelLoadTexture(UITexture texture)
		{
			if(texture) mLoadingTextures.Remove(texture);
		}

		IEnumerator ProcessLoadTexture(string url, UITexture texture)
		{
			WWW www = new WWW(url);
			yield return www;

			string loadingUrl;
			if(texture && mLoadingTextures.TryGetValue(texture, out loadingUrl) && loadingUrl == url)
			{
				mLoadingTextures.Remove(texture);
				if(string.IsNullOrEmpty(www.error)) texture.mainTexture = www.texture;
			}
			www.Dispose();
		}

		#endregion

		public string GetSpriteName(string spriteName)
		{
			return spriteNamePrefix + spriteName;
		}
	}
}
