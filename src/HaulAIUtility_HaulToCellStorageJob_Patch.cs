using RimWorld;
using Verse;
using Harmony;
using Verse.AI;

namespace StorageTweaks
{
	/* Задача: изменить количество вещей для переноски в хранилища */
	[HarmonyPatch(typeof(HaulAIUtility))]
	[HarmonyPatch("HaulToCellStorageJob")]
	public static class HaulAIUtility_HaulToCellStorageJob_Patch
	{
		/*
		Если для хранилища задано ограничение заполнения, то количество переносимых вещей
		в созданном задании уменьшается до того, что ещё вмещается в хранилище.
		*/
		[HarmonyPostfix]
		public static void HaulToCellStorageJob_Postfix(ref Job __result, Pawn p, Thing t, IntVec3 storeCell, bool fitInStoreCell)
		{
			// When fitInStoreCell is true the job is left unchanged, so the limit is only enforced
			// on partial hauls.
			if (fitInStoreCell)
			{
				// если вещь целиком помещается в ячейку, то оставим как есть
				return;
			}
			else
			{
				// вытаскиваем хранилище из выделенной под него зоны
				SlotGroup storage = p.Map.haulDestinationManager.SlotGroupAt(storeCell);
				// Destinations that are not slot groups have no settings of ours.
				if (storage == null)
				{
					return;
				}
				StorageTweaksData data = StorageTweaks.registry.data(storage.parent);

				if (data.storageLimit != 1f)
				{
					// если есть переопределения, то пересчитаем количество вещей
					int amount = StorageTweaksUtility.amountToAccept(t, storage, data.storageLimit);
					// если получилось корректное количество, то записываем его
					if (amount >= 0)
					{
						// A count of 0 is raised to 1 so the job never carries nothing; one item
						// may pass the limit.
						__result.count = (amount > 0) ? amount : 1;
					}
				}
			}
		}
	}
}
