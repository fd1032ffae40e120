using System.Collections.Generic;
using Verse;
using RimWorld;
using Harmony;

namespace StorageTweaks
{
	/* Здесь добавляем вкладку в панель информации о выделенном хранилище */
	[HarmonyPatch(typeof(Zone_Stockpile))]
	[HarmonyPatch("GetInspectTabs")]
	public static class Zone_Stockpile_GetInspectTabs_Patch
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
		public static void GetInspectTabs_Postfix(ref Zone_Stockpile __instance, ref IEnumerable<InspectTabBase> __result)
		{
			// добавить к старой коллекции новую вкладку - проще замувнуть генератор с использованием старого
			__result = getTabs(__result);
		}
	}
}
