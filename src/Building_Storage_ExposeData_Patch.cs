using Verse;
using RimWorld;
using Harmony;

namespace StorageTweaks
{
	/* Здесь мы расширяем сохранения на собственные данные */
	[HarmonyPatch(typeof(Building_Storage))]
	[HarmonyPatch("ExposeData")]
	public static class Building_Storage_ExposeData_Patch
	{
		// исполняется после сохранения/загрузки хранилища
		[HarmonyPostfix]
		public static void ExposeData_Postfix(Building_Storage __instance)
		{
			// отправляем в регистратор, пусть разбирается с этим изменением
			StorageTweaks.registry.data(__instance).ExposeData();
		}
	}
}
