/*
 * A value container over TestOption that exposes damage and defense as observable floats.
 */
namespace NorneFen.GDK
{
	public class TestOptionContainer : ValueContainerEnum<TestOption>
	{
		[DataObservable]
		public float damage
		{
			// The getter indexes by the enum's numeric value while SetValue goes through
			// enumValueIndexes; the two agree only when TestOption's values run 0, 1, 2 in order.
			get { return values[(int)TestOption.Damage]; }
			set { SetValue(TestOption.Damage, value, "damage"); }
		}

		[DataObservable]
		public float defense
		{
			get { return values[(int)TestOption.Defense]; }
			set { SetValue(TestOption.Defense, value, "defense"); }
		}
	}
}
