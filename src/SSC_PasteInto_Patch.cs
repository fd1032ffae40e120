using RimWorld;
using Verse;
using Harmony;

namespace StorageTweaks
{
	/* Биндим вызов расширенных настроек на вставку настроек складам */
	[HarmonyPatch(typeof(StorageSettingsClipboard))]
	[HarmonyPatch("PasteInto")]
	public static class SSC_PasteInto_Patch
	{
		// найдём нужный склад и перепишем его настройки (PS: StoredSettings возвращает все недостающие параметры)
		[HarmonyPostfix]
		public static void Postfix(StorageSettings s)
		{
			// если выделенный склад, который вставит настройки, действительно существует
			if (s.owner is ISlotGroupParent)
			{
				// Runs after the game's own paste, so the vanilla settings and these extras are
				// applied together.
				StorageTweaks.registry.replace(s.owner as ISlotGroupParent, SSC_Copy_Patch.StoredSettings(s));
			}
		}
	}
}
