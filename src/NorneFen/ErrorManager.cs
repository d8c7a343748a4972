/*
 * Singleton that reports errors to a server. On Awake it hooks the log callback so each logged
 * exception is posted. It then sends up to three stored crash reports and clears the store. Each
 * report goes out in its own coroutine as a form with type, bundle version, time and text.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorneFen
{
	//----------------------------------------------------------------------------------------------------
	public class ErrorManager : ManagerBase<ErrorManager>
	{
		public string serverURL = "http://reports.example:8080/report";
		
		//Override Method
		//--------------------------------------------------
		protected override void Awake()
		{
			base.Awake();
			
			SetupExceptionHandling();
			ReportCrash();
		}
		
		/// <summary>
		/// This should be called as early as possible.
		/// </summary>
		internal void SetupExceptionHandling()
		{
			Application.RegisterLogCallback(HandleException);
		}
		
		/// <summary>
		/// Handles the exception event - send to the server.
		/// </summary>
		private void HandleException(string condition, string stackTrace, LogType type)
		{
			// Only LogType.Exception is reported; errors, asserts and warnings pass through.
			if (type == LogType.Exception)
			{
				var text = "Condition : " + condition + "\nStack : " + stackTrace;
				StartCoroutine(ProcessSendReport("Exception", Clock.Now, text));
			}
		}
		
		/// <summary>
		/// Reports the crash if any.
		/// </summary>
		internal void ReportCrash()
		{
			var sendCount = 0;
			foreach(var report in UnityEngine.CrashReport.reports as IEnumerable<CrashReport>)
			{
				// Counting continues past three, so later reports are skipped, yet RemoveAll below
				// deletes them as well.
				if ((++sendCount) <= 3)
				{
					StartCoroutine(ProcessSendReport("Crash", report.time, report.text));
				}
			}
			
			UnityEngine.CrashReport.RemoveAll();
		}
		
		//--------------------------------------------------
		private IEnumerator ProcessSendReport(string reportType, DateTime time, string reportText)
		{
			WWWForm form = new WWWForm();
			form.AddField("Type", reportType);
			form.AddField("Version", CurrentBundleVersion.version);
			form.AddField("Time", time.ToString());
			form.AddField("Text", reportText);
			WWW www = new WWW(serverURL, form);
			yield return www;
			// Success or failure is only logged along with the report text; nothing is retried.
			if (www.isDone == false || string.IsNullOrEmpty(www.error) == false)
				Logger.LogError("ErrorManager.ProcessSendReport() error : " + reportText);
			else
				Logger.Log("ErrorManager.ProcessSendReport() success : " + reportText);
			www.Dispose();
		}
	}
	
}
