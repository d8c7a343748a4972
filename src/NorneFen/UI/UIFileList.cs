/*
 * Lists one directory as a browsable grid. RefreshFiles gathers the parent, the subdirectories and
 * the matching files, sets the grid size and rebuilds its items. Setting path triggers a refresh,
 * and clicking a directory item sets path, so each step of navigation reruns the whole listing.
 * Clicking a file moves the single selection highlight to it and raises onSelectFile with its
 * FileInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

namespace NorneFen.UI
{
	public class UIFileList : UIGrid
	{
		public List<string> searchPatterns = new List<string>();

		public int listColumns = 1;
		
		public UILabel labelPath;

		public List<DirectoryInfo> directoryList = new List<DirectoryInfo>();
		
		public List<FileInfo> fileList = new List<FileInfo>();

		public EventDelegates1<FileInfo> onSelectFile = new EventDelegates1<FileInfo>();

		private DirectoryInfo mCurrentDirectory = null;
		public DirectoryInfo currentDirectory {
			get {
				return mCurrentDirectory;
			}
		}

		protected UIFileItem mSelectedFile = null;
		public UIFileItem selectedFile {
			get {
				return mSelectedFile;
			}
		}

		private string mPath = "/";
		public string path {
			get {
				return mPath;
			}
			set {
				mPath = value;

				RefreshFiles();
			}
		}

		protected override UIGridItemData NewGridItemData ()
		{
			return new UIFileItemData();
		}

		protected override void Start()
		{
			base.Start();

			RefreshFiles();

			UpdateBounds(false);
		}

		public void RefreshFiles()
		{
			mCurrentDirectory = new DirectoryInfo(path);
			// An invalid path falls back to the process working directory, and if that is missing
			// too the existing list is left as it is.
			if (!mCurrentDirectory.Exists)
			{
				Logger.LogError("UIDlgFile.RefreshFiles() error : not valid path '"+path+"' !!!");
				mPath = Directory.GetCurrentDirectory();

				mCurrentDirectory = new DirectoryInfo(path);
				if (!mCurrentDirectory.Exists)
				{
					Logger.LogError("UIDlgFile.RefreshFiles() error : can't set current directory '"+path+"' !!!");
					return;
				}
			}

			if (labelPath)
				labelPath.text = mCurrentDirectory.FullName.Replace("\\", "/");

			directoryList.Clear();
			fileList.Clear();

			// The parent is added first so it shows as the top directory entry; a root directory
			// has no parent.
			if (mCurrentDirectory.Parent != null)
			{
				directoryList.Add(mCurrentDirectory.Parent);
			}

			DirectoryInfo[] dirs = mCurrentDirectory.GetDirectories();
			foreach(var dir in dirs)
			{
				directoryList.Add(dir);
			}

			// With no patterns, files are listed in GetFiles order; with patterns, the results of
			// each pattern are appended and then sorted by name.
			if (searchPatterns.Count == 0)
				fileList = new List<FileInfo>(mCurrentDirectory.GetFiles());
			else
			{
				foreach(var pattern in searchPatterns)
				{
					fileList.AddRange(mCurrentDirectory.GetFiles(pattern));
				}
				fileList.Sort(new Comparison<FileInfo>(CompareFileInfo));
			}

			mSelectedFile = null;

			ClearList();

			columns = listColumns;
			// The row count rounds up, so 5 entries in 2 columns give ceil(2.5) = 3 rows.
			rows = Mathf.CeilToInt((float)(directoryList.Count + fileList.Count) / (float)listColumns);

			InitList();
		}

		private int CompareFileInfo(FileInfo a, FileInfo b)
		{
			return string.Compare(a.Name, b.Name);
		}

		public virtual void OnClickFile(NorneFen.UI.UIFileItem item)
		{
			if (mSelectedFile)
				mSelectedFile.isSelected = false;

			mSelectedFile = item;
			if (onSelectFile != null)
				onSelectFile.Invoke(item.fileInfo);

			if (mSelectedFile)
				mSelectedFile.isSelected = true;
		}

		public virtual void OnClickDirectory(UIFileItem item)
		{
			path = item.directoryInfo.FullName;
		}
	}
}
