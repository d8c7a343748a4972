/*
 * A value container over TestStat that exposes str, dex and intel. The getters index by the enum's
 * number, so they rely on TestStat's values running 0, 1, 2 in order.
 */
namespace NorneFen.GDK
{
	public class TestStatContainer : ValueContainerEnum<TestStat>
	{
		[DataObservable]
		public float str
		{
			get { return values[(int)TestStat.STR]; }
			set { SetValue(TestStat.STR, value, "str"); }
		}

		[DataObservable]
		public float dex
		{
			get { return values[(int)TestStat.DEX]; }
			set { SetValue(TestStat.DEX, value, "dex"); }
		}

		[DataObservable]
		public float intel
		{
			get { return values[(int)TestStat.INT]; }
			set { SetValue(TestStat.INT, value, "intel"); }
		}
	}
}
