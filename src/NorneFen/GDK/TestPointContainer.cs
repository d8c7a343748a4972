/*
 * A point container over TestPoint with current and maximum HP, MP, AP and AC, where each setter
 * notifies observers under its own property name. InitType also admits stat and option containers
 * as affectors. ApplyValues turns the values of those affectors into maxima instead of summing
 * like types.
 */
namespace NorneFen.GDK
{
	public class TestPointContainer : PointContainerBase<TestPoint>
	{
		[DataObservable]
		public float maxHp
		{
			get { return maxValues[(int)TestPoint.HP]; }
			set { SetMaxValue(TestPoint.HP, value, "maxHp"); }
		}

		[DataObservable]
		public float maxMp
		{
			get { return maxValues[(int)TestPoint.MP]; }
			set { SetMaxValue(TestPoint.MP, value, "maxMp"); }
		}

		[DataObservable]
		public float maxAp
		{
			get { return maxValues[(int)TestPoint.AP]; }
			set { SetMaxValue(TestPoint.AP, value, "maxAp"); }
		}

		[DataObservable]
		public float maxAc
		{
			get { return maxValues[(int)TestPoint.AC]; }
			set { SetMaxValue(TestPoint.AC, value, "maxAc"); }
		}

		[DataObservable]
		public float hp
		{
			get { return values[(int)TestPoint.HP]; }
			set { SetValue(TestPoint.HP, value, "hp"); }
		}

		[DataObservable]
		public float mp
		{
			get { return values[(int)TestPoint.MP]; }
			set { SetValue(TestPoint.MP, value, "mp"); }
		}

		[DataObservable]
		public float ap
		{
			get { return values[(int)TestPoint.AP]; }
			set { SetValue(TestPoint.AP, value, "ap"); }
		}

		[DataObservable]
		public float ac
		{
			get { return values[(int)TestPoint.AC]; }
			set { SetValue(TestPoint.AC, value, "ac"); }
		}

		public override void InitType()
		{
			base.InitType();
			// mAffectorTypes is static to ValueContainerEnum<TestPoint>, so these entries serve
			// every container of that closed type; HashSet.Add ignores repeats.
			mAffectorTypes.Add(typeof(TestStatContainer));
			mAffectorTypes.Add(typeof(TestOptionContainer));
		}

		protected override void ApplyValues(ValueContainerBase affector)
		{
			// Each recompute starts from zeroed maxima, and these branches leave the current
			// points at zero. With stats str 10, intel 5 and dex 3, the result is maxHp 10, maxMp
			// 5, maxAp 10 and maxAc 3; an option affector with damage 2 and defense 4 then lifts
			// maxAp to 12 and maxAc to 7.
			if(affector is TestStatContainer)
			{
				TestStatContainer testStatContainer = (TestStatContainer)affector;

				maxHp += testStatContainer.str;
				maxMp += testStatContainer.intel;
				maxAp += testStatContainer.str;
				maxAc += testStatContainer.dex;
			}
			else if(affector is TestOptionContainer)
			{
				TestOptionContainer testOptionContainer = (TestOptionContainer)affector;

				maxAp += testOptionContainer.damage;
				maxAc += testOptionContainer.defense;
			}
			else
				base.ApplyValues(affector);
		}
	}
}
