/*
 * Edit-mode component holding a data container reference, with a static ReadExcelODBC entry point
 * that takes a file path, a sheet name and a target object.
 */
using UnityEngine;
using System;

namespace NorneFen
{
	//--------------------------------------------------
	[ExecuteInEditMode]
	public class ExcelImporter : MonoBehaviour
	{
		public MonoBehaviour dataContainer;
		
		//--------------------------------------------------
		public static void ReadExcelODBC (string filetoread, string sheetName, System.Object dataContainer)
		{
		}
	}
}
