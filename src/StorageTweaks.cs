using System.Reflection;
using RimWorld;
using Verse;
using UnityEngine;
using System.Collections.Generic;
using Harmony;

namespace StorageTweaks
{
	// выполнится при запуске Rimworld, ДО запуска главного меню
	[StaticConstructorOnStartup]
	public static class StorageTweaks
	{
		// координатор, который связывает переопределения с настройками
		public static StorageTweaksRegistry registry;
		// единственная инфо-панель хранилища, которая будет прописана в каждое хранилище
		public static ITab_StorageTweaks inspectorTab;

		/// <summary>
		/// Runs once at game startup; the registry and tab must exist before PatchAll, since the
		/// patched methods read them.
		/// </summary>
		static StorageTweaks()
		{
			registry = new StorageTweaksRegistry();
			inspectorTab = new ITab_StorageTweaks();
			
			/* Инициализация переопределений */
			var harmony = HarmonyInstance.Create("syreren.rimworld.mod.storagetweaks");
			// переопределения сразу все собираются присоединятся к своим методам, которые они в шапках указали
			harmony.PatchAll(Assembly.GetExecutingAssembly());
		}
	}

	// специальное хранилище настроек склада
	public class StorageTweaksData : IExposable
	{
		/// <summary>
		/// All four settings use "1 means no limit / no effect" or "0 means off" as their neutral
		/// values, matching the defaults below.
		/// </summary>
		public float haulThreshold;
		public float storageLimit;
		public float localStorage;
		public int mergingDelay;
		/// <summary>
		/// Both tick fields hold runtime timers; ExposeData leaves them out, so they start at 0
		/// after a load.
		/// </summary>
		public int lastStoredTick;
		public int lastMergingTick;

		/// <summary>
		/// Defaults: any amount hauled, no fill limit, not local, no merging delay.
		/// </summary>
		public StorageTweaksData() : this(1, 1, 0, 0, 0, 0) { }
		public StorageTweaksData(float haulThreshold, float storageLimit, float localStorage, int mergingDelay, int lastStoredTick, int lastMergingTick)
		{
			this.haulThreshold = haulThreshold;
			this.storageLimit = storageLimit;
			this.localStorage = localStorage;
			this.mergingDelay = mergingDelay;
			this.lastStoredTick = lastStoredTick;
			this.lastMergingTick = lastMergingTick;
		}

		// исполняется при сохранении и загрузке игры
		public void ExposeData()
		{
			// The defaults given here must match the constructor, or stores saved without these
			// keys would load different values.
			Scribe_Values.Look<float>(ref this.haulThreshold, "ST_haulThreshold", 1);
			Scribe_Values.Look<float>(ref this.storageLimit, "ST_storageLimit", 1);
			Scribe_Values.Look<float>(ref this.localStorage, "ST_localStorage", 0);
			Scribe_Values.Look<int>(ref this.mergingDelay, "ST_mergingDelay", 0);
		}

		/// <summary>
		/// Makes an independent instance, so pasting into several stores never leaves them sharing
		/// one mutable object.
		/// </summary>
		public StorageTweaksData Copy()
		{
			return new StorageTweaksData(this.haulThreshold, this.storageLimit, this.localStorage, this.mergingDelay, this.lastStoredTick, this.lastMergingTick);
		}
	}

	// координатор отдельных настроек для складов
	public class StorageTweaksRegistry
	{
		/// <summary>
		/// Keyed by the store object, so entries live only for the session and are recreated with
		/// defaults on the first lookup.
		/// </summary>
		private Dictionary<ISlotGroupParent, StorageTweaksData> storageRegistry;

		public StorageTweaksRegistry()
		{
			storageRegistry = new Dictionary<ISlotGroupParent, StorageTweaksData>();
		}

		/// <summary>
		/// Never returns null: an unknown store, including a null key, gets default settings added
		/// on first access.
		/// </summary>
		public StorageTweaksData data(ISlotGroupParent storage)
		{
			// если такого склада и нет, то добавим его с настройками по-умочанию
			if (!storageRegistry.ContainsKey(storage))
			{
				storageRegistry.Add(storage, new StorageTweaksData());
			}

			return storageRegistry[storage];
		}

		public void replace(ISlotGroupParent storage, StorageTweaksData settings)
		{
			storageRegistry[storage] = settings;
		}
	}
}
