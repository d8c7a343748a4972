// Stand-in for Unity's UnityEngine.CrashReport: the reports of earlier crashes; nothing crashes here, so none.
using System;

namespace UnityEngine
{
	public sealed class CrashReport
	{
		static CrashReport[] sReports = new CrashReport[0];

		public readonly DateTime time;
		public readonly string text;

		public static CrashReport[] reports { get { return sReports; } }

		public static void RemoveAll() { sReports = new CrashReport[0]; }
	}
}
