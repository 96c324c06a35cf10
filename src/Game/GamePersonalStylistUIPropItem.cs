/*
 * Builds the lock data for prop items. By GP type, these data point at the all-items product
 * (normal and Test_A) or at the full-version product (Test_B). Test_B also forces the lock type to
 * Non, ignoring the holder's own lock type, while the other types keep it.
 */
namespace Game
{
	using ZenmeNia;
	using UnityEngine;

	public class GamePersonalStylistUIPropItem : GamePersonalStylistUIDressItem
	{
		public string propId = string.Empty;

		protected override TallenorLockableItemData CreateStateData(TallenorRoleDressItemHolder itemHolder)
		{
			var data = new TallenorLockableItemData();
			switch (globalRecordModel.CurGPType)
			{
				case GPType.Test_A:
					data.itemId = itemHolder.id;
					data.storeProductId = TallenorStoreID.AllItems_A;
					data.price = itemHolder.price;
					data.lockType = itemHolder.lockType;
					break;
				case GPType.Test_B:
					data.itemId = itemHolder.id;
					data.storeProductId = TallenorStoreID.FullVersion_B;
					data.price = itemHolder.price;
					data.lockType = TallenorLockType.Non;
					break;
				default:
					data.itemId = itemHolder.id;
					data.storeProductId = TallenorStoreID.AllItems;
					data.price = itemHolder.price;
					data.lockType = itemHolder.lockType;
					break;
			}
			return data;
		}
	}
}
