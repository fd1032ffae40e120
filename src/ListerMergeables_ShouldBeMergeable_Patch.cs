using Harmony;
using RimWorld;
using Verse;

namespace StorageTweaks
{
	/* задача: перенастроить минимальный стак для размещения в хранилища (задержка перед размещением оставшихся вещей) */
	[HarmonyPatch(typeof(ListerMergeables))]
	[HarmonyPatch("ShouldBeMergeable")]
	public static class ListerMergeables_ShouldBeMergeable_Patch
	{
		/*
		Функция определяет, нужно ли объединять вещь в хранилище с другими стаками.
		Пока действует задержка хранилища, объединение запрещается.
		*/
		[HarmonyPostfix]
		public static void Postfix(Thing t, ref bool __result)
		{
			// Only items lying in a store are affected; loose items keep the game's answer.
			if (t.GetSlotGroup() == null)
			{
				return;
			}
			StorageTweaksData data = StorageTweaks.registry.data(t.GetSlotGroup().parent);
			if (data.mergingDelay > 0)
			{
				// если таймер никогда (пока топор не выбьется), то всегда ждем
				if (data.mergingDelay == 13 || data.lastMergingTick > Find.TickManager.TicksGame)
				{
					__result = false;
				} else
				{
					// запоминаем время, до которого не будет укладки вне стака
					data.lastMergingTick = Find.TickManager.TicksGame + data.mergingDelay * 60;
				}
			}
		}
	}
}
