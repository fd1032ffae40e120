using Verse;
using Harmony;
using RimWorld;

namespace StorageTweaks
{
	/* Биндим расширенные настройки склада к копированию настроек складам */
	[HarmonyPatch(typeof(StorageSettingsClipboard))]
	[HarmonyPatch("Copy")]
	public static class SSC_Copy_Patch
	{
		/// <summary>
		/// Static, so one copied set is shared across all stores until the next copy overwrites it.
		/// </summary>
		private static StorageTweaksData storedSettings;

		// выполняется после исполнения функции оригинала
		[HarmonyPostfix]
		public static void Postfix(StorageSettings s)
		{
			// если выделенный склад, который копирует настройки, действительно существует, то запишем настройки таковых в склад временного позабывания настроек
			if (s.owner is ISlotGroupParent)
			{
				storedSettings = Settings(s).Copy();
			}
		}

		// скопированные настройки склада
		public static StorageTweaksData StoredSettings(StorageSettings s)
		{
			// вернём настройки выделенного склада
			if (storedSettings == null)
			{
				// If nothing was copied yet, the target store's own settings come back, so a paste
				// leaves it unchanged.
				return Settings(s);
			}

			// или хранящиеся как "скопировано"
			return storedSettings.Copy();
		}

		/* Static extra methods */
		private static StorageTweaksData Settings(StorageSettings s)
		{
			return StorageTweaks.registry.data(s.owner as ISlotGroupParent);
		}
	}
}
