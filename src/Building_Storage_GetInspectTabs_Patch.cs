using System.Collections.Generic;
using Verse;
using RimWorld;
using Harmony;

namespace StorageTweaks
{
	/* Здесь добавляем вкладку в панель информации о выделенном хранилище */
	[HarmonyPatch(typeof(Building_Storage))]
	[HarmonyPatch("GetInspectTabs")]
	public static class Building_Storage_GetInspectTabs_Patch
	{
		// итератор, смотри ниже
		public static IEnumerable<InspectTabBase> getTabs(IEnumerable<InspectTabBase> oldTabs)
		{
			// Keeps the existing tabs in order, then appends ours last.
			foreach (var tab in oldTabs)
			{
				yield return tab;
			}

			// по окончании добавляем в инспектор вкладку отображения/редактирования доп-настроек для складов
			yield return StorageTweaks.inspectorTab;
		}

		// исполняется после вызова метода коллекции вкладок
		[HarmonyPostfix]
		public static void GetInspectTabs_Postfix(Thing __instance, ref IEnumerable<InspectTabBase> __result)
		{
			// вкладку добавляем только хранилищам
			if (__instance is Building_Storage)
			{
				// добавить к старой коллекции новую вкладку - проще замувнуть генератор с использованием старого
				__result = getTabs(__result);
			}
		}
	}
}
