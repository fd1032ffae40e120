using Verse;
using RimWorld;
using Harmony;

namespace StorageTweaks
{
	/* Здесь мы расширяем сохранения на собственные данные */
	[HarmonyPatch(typeof(Zone_Stockpile))]
	[HarmonyPatch("ExposeData")]
	public static class Zone_Stockpile_ExposeData_Patch
	{
		// исполняется после сохранения/загрузки зоны склада
		[HarmonyPostfix]
		public static void ExposeData_Postfix(Zone_Stockpile __instance)
		{
			// отправляем в регистратор, пусть разбирается с этим изменением
			StorageTweaks.registry.data(__instance).ExposeData();
		} 
	}
}
