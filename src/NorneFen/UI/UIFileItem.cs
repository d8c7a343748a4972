/*
 * Shows one cell of a file browser grid, either a directory or a file, with name labels, objects
 * for each kind toggled on or off, and a thumbnail for image files. When the grid sets up the
 * item, InitItem copies the directory or file from its item data through the property setters, and
 * each setter calls RefreshItem to update the labels and visibility. Clicks go back to the owning
 * file list, which handles selection or navigation. Thumbnails load from disk in a coroutine and
 * are scaled to fit the texture frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using NorneFen.Util;

namespace NorneFen.UI
{
	[AddComponentMenu("NorneFen/UI/UIFileItem")]
	public class UIFileItem : UIGridItem
	{
		public UIFileList fileList;

		public UIFileItemData fileData;

		public UILabel[] labelFile = new UILabel[0];

		public GameObject[] fileObjects = new GameObject[0];

		public GameObject[] directoryObjects = new GameObject[0];

		public UITexture textureFile;

		public GameObject objectSelection;

		public bool showFileName = true;

		private bool mSelected = false;

		public bool isSelected {
			get {
				return mSelected;
			}
			set {
				mSelected = value;

				if (objectSelection)
				{
					objectSelection.SetActive(value);
				}
			}
		}

		private string mForceName = string.Empty;
		public string forceName {
			get {
				return mForceName;
			}
			set {
				mForceName = value;

				RefreshItem();
			}
		}

		private DirectoryInfo mDirectoryInfo = null;
		public DirectoryInfo directoryInfo {
			get {
				return mDirectoryInfo;
			}
			set {
				mDirectoryInfo = value;

				RefreshItem();
			}
		}

		private FileInfo mFileInfo = null;
		public FileInfo fileInfo {
			get {
				return mFileInfo;
			}
			set {
				mFileInfo = value;

				RefreshItem();
			}
		}

		protected override void InitItem()
		{
			base.InitItem();

			fileList = mGrid as UIFileList;

			fileData = mItemData as UIFileItemData;

			// A reused item forgets what it showed before.
			mDirectoryInfo = null;
			mFileInfo = null;
			mSelected = false;

			// A directory wins if both are set, and an entry with neither, such as an index past
			// both lists, hides the whole item.
			if (fileData.directoryInfo != null)
			{
				directoryInfo = fileData.directoryInfo;
			}
			else if (fileData.fileInfo != null)
			{
				fileInfo = fileData.fileInfo;
			}
			else
			{
				gameObject.SetActive(false);
			}
		}

		protected Texture2D mTexture = null;

		public void RefreshItem()
		{
			string name = string.Empty;
			foreach (var label in labelFile)
			{
				label.gameObject.SetActive(true);
			}

			if (fileInfo != null)
			{
				name = fileInfo.Name;

				foreach(var obj in directoryObjects)
				{
					obj.SetActive(false);
				}

				// The extension check ignores case, so photo.JPG also gets a thumbnail, while
				// other files show only their label.
				if (fileInfo.Name.EndsWith(".png", System.StringComparison.OrdinalIgnoreCase)
				    || fileInfo.Name.EndsWith(".tiff", System.StringComparison.OrdinalIgnoreCase)
				    || fileInfo.Name.EndsWith(".jpg", System.StringComparison.OrdinalIgnoreCase))
				{
					StartCoroutine(ProcessLoadImage());
				}
			}
			else if (directoryInfo != null)
			{
				// A trailing slash sets directory names apart from file names, unless forceName
				// overrides it.
				name = directoryInfo.Name+"/";

				foreach(var obj in fileObjects)
				{
					obj.SetActive(false);
				}

				if (textureFile)
					textureFile.gameObject.SetActive(false);
			}

			if (forceName != string.Empty)
			{
				name = forceName;
			}

			foreach (var label in labelFile)
			{
				label.text = name;
			}

			// Assigning the property to itself reruns the setter, so the selection highlight
			// matches mSelected after every refresh.
			isSelected = isSelected;
		}

		protected override void OnClickItem()
		{
			if (fileInfo != null)
			{
				fileList.OnClickFile(this);
			}
			else if (directoryInfo != null)
			{
				fileList.OnClickDirectory(this);
			}
		}

		private IEnumerator ProcessLoadImage()
		{
			string url = "file://"+fileInfo.FullName.Replace("\\", "/");

			using (WWW www = new WWW(url))
			{
				yield return www;

				Texture2D loaded = www.texture;
				if (!loaded)
				{
					yield break;
				}

				// Any thumbnail from an earlier load is destroyed before a new one is made, and
				// the decoded download texture is destroyed once its pixels are copied.
				if (mTexture)
				{
					Destroy(mTexture);
				}
				mTexture = new Texture2D(loaded.width, loaded.height, loaded.format, false);
				www.LoadImageIntoTexture(mTexture);
				Destroy(loaded);

				int frameWidth = textureFile.width;
				int frameHeight = textureFile.height;

				// Fits the image inside the frame by keeping the side with the larger ratio and
				// shrinking the other. For example, a 400x200 image in a 100x100 frame gives
				// ratios 4 and 2, so the height becomes 100*200/400 = 50 and the result is 100x50.
				if (((float)mTexture.width / (float)frameWidth) > ((float)mTexture.height / (float)frameHeight))
				{
					frameHeight = (int)(frameWidth * ((float)mTexture.height / (float)(mTexture.width)));
				}
				else
				{
					frameWidth = (int)(frameHeight * ((float)mTexture.width / (float)mTexture.height));
				}

				TextureScale.Bilinear(mTexture, frameWidth, frameHeight);
				textureFile.mainTexture = mTexture;

				// Labels are hidden only after a thumbnail has loaded, so files without one keep
				// their name visible.
				if (!showFileName)
				{
					foreach (var label in labelFile)
					{
						label.gameObject.SetActive(false);
					}
				}
			}
		}
	}
}
