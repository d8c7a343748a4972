/*
 * Equipment slots over TestEquipSlot that accept any template in any slot.
 */
namespace NorneFen.GDK
{
	public class TestItemEquipments : ItemEquipmentsEnum<TestEquipSlot>
	{
		public override bool IsEquippable(TestEquipSlot equipSlot, ItemTemplate itemTemplate)
		{
			return true;
		}
	}
}
