/*
 * Maps this grid slot's index onto the file list: indices below the directory count pick a
 * directory, the next ones pick a file, and an index past both lists leaves both fields null.
 */
using UnityEngine;
using System.IO;

namespace NorneFen.UI
{
	public class UIFileItemData : UIGridItemData
	{
		public DirectoryInfo directoryInfo;

		public FileInfo fileInfo;

		public UIFileList fileList;

		protected override void InitItem()
		{
			fileList = mGrid as UIFileList;

			int index = GetIndex();

			directoryInfo = null;
			fileInfo = null;
			if (index < fileList.directoryList.Count)
			{
				directoryInfo = fileList.directoryList[index];
			}
			else
			{
				index -= fileList.directoryList.Count;

				if (index < fileList.fileList.Count)
				{
					fileInfo = fileList.fileList[index];
				}
			}
		}
	}
}
