using System.Collections.Generic;
using Harmony;
using RimWorld;
using Verse;
using Verse.AI;

namespace StorageTweaks
{
	/* Задача: изменить правила перемещения вещей между складами */
	[HarmonyPatch(typeof(StoreUtility))]
	[HarmonyPatch("TryFindBestBetterStoreCellFor")]
	public static class StoreUtility_TryFindBestBetterStoreCellFor_Patch
	{
		// список складов, у каждого из которых выбранный приоритет
		private static Dictionary<SlotGroup, StoragePriority> storagePriorities = new Dictionary<SlotGroup, StoragePriority>();

		// специально для указанного склада зафиксируем его приоритет, забив на запреты игры
		private static void stupidSetPriorityChecksWorkaround(SlotGroup storage, StoragePriority priority)
		{
			// Writes the private priority field directly, which skips the setter and its change
			// notification; restoreStoragePriorities sends that notification once at the end.
			Traverse.Create(storage.Settings)
			.Field("priorityInt")
			.SetValue(priority);
		}

		// пересчитаем приоритет хранилища, если соответствует условиям "процента заполнения"
		private static StoragePriority applyByThreshold(Thing thing, SlotGroup storage, StorageTweaksData storageTweaksData)
		{
			if (storageTweaksData.haulThreshold < 1)
			{
				// If estimateStored is 0, the ratio below turns into infinity or NaN in float math
				// instead of throwing.
				int storedThings = StorageTweaksUtility.storedOfThing(thing, storage);
				int estimateStored = StorageTweaksUtility.maxStoredOfThing(thing, storage, storageTweaksData.storageLimit);
				/* нужно ли вещь перемещать вообще? */
				if ((float)storedThings / estimateStored >= storageTweaksData.haulThreshold) // если хранилище заполнено правильно
				{
					// ... то, если в куче меньше полной партии
					// ... или в хранилище не осталось места на полную партию
					if ((thing.stackCount < ((thing.def.stackLimit <= estimateStored) ? thing.def.stackLimit : estimateStored)) ||
						(estimateStored - storedThings < ((thing.def.stackLimit <= estimateStored) ? thing.def.stackLimit : estimateStored)))
					{
						// если эта вещь не лежит в хранилище
						if (!StorageTweaksUtility.isStorageCell(storage, thing.PositionHeld))
						{
							// хранилище не принимает вещь
							return StoragePriority.Unstored;
						}
					}
				}
			}
			// вернём т.н. по-умолчанию
			return StoragePriority.Normal;
		}

		// пересчитаем приоритет хранилища, если соответствует условиям "максимальное количество вещей, хранящихся в хранилище в %"
		private static StoragePriority applyByStorageLimit(Thing thing, SlotGroup storage, StorageTweaksData storageTweaksData)
		{
			// если ограничения нет или хранилище ещё не заполнено до ограничения
			if ((storageTweaksData.storageLimit == 1f) || (StorageTweaksUtility.amountToAccept(thing, storage, storageTweaksData.storageLimit) != 0))
			{
				// вернём значение по-умолчанию
				return StoragePriority.Normal;
			}
			else
			{
				// хранилище заполнено до ограничения и вещь не примет
				return StoragePriority.Unstored;
			}
		}

		// пересчитаем приоритет хранилища, если оно выбрано локальным
		private static StoragePriority applyByLocal(Thing thing, SlotGroup storage, StorageTweaksData storageTweaksData)
		{
			// если хранилище локальное и расположено рядом
			if (storageTweaksData.localStorage > 0)
			{
				// The radius is measured from the store's average cell, not from its nearest edge.
				if (StorageTweaksUtility.withinDistance(StorageTweaksUtility.storageCenter(storage), thing.PositionHeld, storageTweaksData.localStorage))
				{
					// если вещь не в хранилище
					if(thing.GetSlotGroup() == null)
					{
						// запоминаем время укладки и ставим хранилищу важный приоритет
						StorageTweaksUtility.updateLocalStorageTick(storage.parent, 5);
						// The store is held Important for 5 ticks, which lets the next nearby item
						// follow while the timer runs.
						return StoragePriority.Important;
					}
				}
			}
			// в данном случае нам надо вернуть т.н. по-умолчанию
			return StoragePriority.Normal;
		}

		/// <summary>
		/// Temporarily raises or drops the priority of each store for this thing; each override
		/// must be undone by restoreStoragePriorities after the search.
		/// </summary>
		private static StoragePriority updateStoragePriorities(Thing thing, Map map)
		{
			StoragePriority result = StoragePriority.Normal;
			// Takes a copy so the loop is not affected if the game's list changes during priority
			// edits.
			List<SlotGroup> list = new List<SlotGroup>(map.haulDestinationManager.AllGroupsListForReading);
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Settings.AllowedToAccept(thing))
				{
					StoragePriority priority = StoragePriority.Normal;
					StorageTweaksData data = StorageTweaks.registry.data(list[i].parent);
					if (StorageTweaksUtility.thingAlreadyInStorage(thing, list[i]))
					{
						// задержка в ожидании следующей подходящей вещи
						if (data.lastStoredTick > 0)
						{
							// While the timer runs, a store that already holds the thing keeps it
							// at Important, so it is not hauled away.
							if (data.lastStoredTick > Find.TickManager.TicksGame)
							{
								priority = StoragePriority.Important;
								result = StoragePriority.Important;
							} else
							{
								data.lastStoredTick = 0;
							}
						}
					} else
					{
						// Checks run in order (limit, then threshold, then local); the first one
						// that leaves Normal wins.
						priority = applyByStorageLimit(thing, list[i], data);
						priority = (priority == StoragePriority.Normal) ? applyByThreshold(thing, list[i], data) : priority;
						priority = (priority == StoragePriority.Normal) ? applyByLocal(thing, list[i], data) : priority;
					}
					// если приоритет изменён, то запомним прежний и временно установим новый
					if (priority != StoragePriority.Normal)
					{
						// Add throws on a duplicate key, so the dictionary must be empty before
						// each pass.
						storagePriorities.Add(list[i], list[i].Settings.Priority);
						stupidSetPriorityChecksWorkaround(list[i], priority);
					}
				}
			}

			return result;
		}

		// вернём складам прежние приоритеты
		private static void restoreStoragePriorities(Map map)
		{
			// перепишем все приоритеты складов на сохраненные и зафиксированные
			foreach (var pair in storagePriorities)
			{
				// Puts back the priorities saved before the override.
				stupidSetPriorityChecksWorkaround(pair.Key, pair.Value);
			}
			// если были изменены приоритеты, то сообщим игре об изменении приоритетов мест назначения
			if (storagePriorities.Count > 0)
			{
				// Without this the game keeps caches built while the temporary priorities were in
				// place.
				map.haulDestinationManager.Notify_HaulDestinationChangedPriority();
			}
			// очистим после использования
			storagePriorities.Clear();
		}

		// исполняется перед поиском склада: временно переставляем приоритеты складов
		[HarmonyPrefix]
		public static void TryFindBestBetterStoreCellFor_Prefix(Thing t, Map map, ref StoragePriority currentPriority)
		{
			StoragePriority held = updateStoragePriorities(t, map);
			// пока идёт таймер локального склада, вещь из него не уносим
			if (held != StoragePriority.Normal && held > currentPriority)
			{
				currentPriority = held;
			}
		}

		// исполняется после выполнения оригинального метода
		[HarmonyPostfix]
		public static void TryFindBestBetterStoreCellFor_Postfix(ref bool __result, Thing t, Map map, ref IntVec3 foundCell)
		{
			// вернём обратно все прежние приоритеты складов
			restoreStoragePriorities(map);
		}
	}
}
