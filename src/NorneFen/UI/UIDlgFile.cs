/*
 * File picker dialog that passes path and searchPatterns through to its UIFileList. When the list
 * reports a selected file, it asks onSelectFile whether to accept it, and a true result closes the
 * dialog.
 */
using System.Collections.Generic;
using NorneFen;
using UnityEngine;
using System.IO;

namespace NorneFen.UI {
	public class UIDlgFile : UIDlgCommon {
		public UIFileList fileList;
		public delegate bool fileHandler(FileInfo fileInfo);
		public fileHandler onSelectFile;

		public string path {
			get {
				return fileList ? fileList.path : string.Empty;
			}
			set {
				if (fileList) { fileList.path = value; }
			}
		}

		public List<string> searchPatterns {
			get {
				return fileList ? fileList.searchPatterns : null;
			}
			set {
				if (fileList) { fileList.searchPatterns = value; }
			}
		}
		
		protected override void Start() {
			base.Start();
			fileList.onSelectFile.Add(OnSelectFile);
		}
		
		void OnSelectFile(FileInfo fileInfo) {
			if (onSelectFile != null) {
				// With no handler set, selecting a file leaves the dialog open.
				if (onSelectFile(fileInfo)) {
					CloseDialog();
				}
			}
		}
	}
}
