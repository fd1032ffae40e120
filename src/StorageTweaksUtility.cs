using Verse;
using RimWorld;
using System.Linq;
using UnityEngine;

namespace StorageTweaks
{
	/// <summary>
	/// Helpers shared by the patches; storage.CellsList must not be empty for storageCenter.
	/// </summary>
	public static class StorageTweaksUtility
	{
		// запоминает тик, до которого локальное хранилище остаётся приоритетным
		public static void updateLocalStorageTick(ISlotGroupParent storageParent, int ticks)
		{
			StorageTweaksData data = StorageTweaks.registry.data(storageParent);
			if (data.localStorage > 0f)
			{
				// Only local stores get the hold timer; for others the call does nothing.
				data.lastStoredTick = Find.TickManager.TicksGame + ticks;
			}
		}

		// вернёт количество определенной вещи на указанном складе
		public static int storedOfThing(Thing thing, SlotGroup storage)
		{
			int result = 0;
			foreach (var held in storage.HeldThings)
			{
				// Matches by def only, so stacks of different quality or material still count
				// together.
				if(thing.def == held.def)
				{
					result += held.stackCount;
				}
			}

			return result;
		}

		// вернет максимальное количество определенной вещи на указанном складе с учётом границ
		public static int maxStoredOfThing(Thing thing, SlotGroup storage, float limit)
		{
			// Математически вычисленный потолок от ограничения заполнения (округляем к большему)
			return Mathf.CeilToInt(
				thing.def.stackLimit * limit * storage.CellsList.Count()
			);
		}

		// вернёт количество вещей, которое вместимо в указанный склад согласно границам
		public static int amountToAccept(Thing thing, SlotGroup storage, float limit)
		{
			// если вещей на складь равняется или меньше ограниечий, то вернем обратно количество вещей, необходимых для заполнения оставшихся слотов
			int onstorage = StorageTweaksUtility.storedOfThing(thing, storage);
			// Example: stackLimit 75, limit 0.5, 4 cells gives ceil(75 * 0.5 * 4) = 150.
			int max = StorageTweaksUtility.maxStoredOfThing(thing, storage, limit);
			if (onstorage <= max)
			{
				return max - onstorage;
			}
			else
			{
				// Never negative: an overfilled store accepts 0.
				return 0;
			}
		}

		// вернёт булеан - входит ли заданное расстояние в созданное окружение
		public static bool withinDistance(IntVec3 a, IntVec3 b, float distance)
		{
			float squaredLength = (a - b).LengthHorizontalSquared;
			float squaredDistance = distance * distance;
			// позволяет не размахивать корнями
			if (squaredDistance > squaredLength)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		// вернёт булеан - лежит ли вещь в указанном хранилище
		public static bool thingAlreadyInStorage(Thing thing, SlotGroup storage)
		{
			return (thing.GetSlotGroup() == storage);
		}

		// вернёт точка-центр для заданного хранилища
		public static IntVec3 storageCenter(SlotGroup storage)
		{
			int x = 0, z = 0;
			int amount = storage.CellsList.Count;

			for (int i=0; i<amount; i++)
			 {
				x += storage.CellsList[i].x;
				z += storage.CellsList[i].z;
			}
			// Integer division rounds toward zero, so the center is always a whole cell, not
			// necessarily one of the store's cells.
			x /= amount;
			z /= amount;

			// The y value is not used by the horizontal distance in withinDistance.
			const int y = 1;

			return new IntVec3(x, y, z);
		}

		public static bool isStorageCell(SlotGroup storage, IntVec3 cell)
		{
			return storage.CellsList.Contains(cell);
		}
	}
}
