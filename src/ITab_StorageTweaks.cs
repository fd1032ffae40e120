using System;
using RimWorld;
using Verse;
using UnityEngine;

namespace StorageTweaks
{
	/// <summary>
	/// Inspector tab with the extra storage settings; a single instance is shared by every store,
	/// so all state is read again from the registry on each draw.
	/// </summary>
	public class ITab_StorageTweaks : ITab
	{
		// размер инфо-панели
		private Vector2 tabSize = new Vector2(300f, 250f);
		// отрисовывать широту хранения вещей только один тик
		private float drawLocalStorageRadius = 0;

		public ITab_StorageTweaks()
		{
			// The base tab reads size and labelKey when laying out, so both are set here, once, at
			// construction.
			size = tabSize;
			labelKey = "StorageTweaks_Label";
		}

		// отрисовывается постоянно, пока вкладка активна
		protected override void FillTab()
		{
			// получим текущие настройки выделенного склада
			StorageTweaksData data = StorageTweaks.registry.data(selectedStorage());
			// немного отступим по краям и распределим пространство для UI на всё оставшееся
			Rect contentPos = new Rect(0f, 0f, tabSize.x, tabSize.y + 70f).ContractedBy(5f);
			// The group's origin becomes the top-left of contentPos, so the listing below works in
			// local coordinates.
			GUI.BeginGroup(contentPos);
			{
				Listing_Standard list = new Listing_Standard();
				list.ColumnWidth = contentPos.width - 10f;
				list.Begin(contentPos);
				// типо секция основных настроек. ну, а чо, довольно компактно вышло
				{
					// локализованная подпись
					string title = data.storageLimit == 1f ? "ST_SettingTitle_StorageLimit_Unlimited".Translate() : Math.Floor(data.storageLimit * 100f).ToString() + "%";
					title = "ST_SettingTitle_StorageLimit".Translate() + ": " + title;
					// отрисуем слайдер, чтобы сохранить получившиеся настройки
					data.storageLimit = SliderWithLabel(list, title, "ST_SettingDesc_StorageLimit".Translate(), data.storageLimit, 0f, 1f, 20);
					// ... да и так сойдет для локального хранилища
					title = data.localStorage == 0f ? "ST_SettingTitle_LocalStorage_NotLocal".Translate() : Math.Ceiling(data.localStorage).ToString() + " " + "ST_SettingTitle_LocalStorage_Cells".Translate();
					title = "ST_SettingTitle_LocalStorage".Translate() + ": " + title;
					// Step 1 snaps the radius to whole cells, 0 to 16; 0 means the store is not
					// local.
					data.localStorage = SliderWithLabel(list, title, "ST_SettingDesc_LocalStorage".Translate(), data.localStorage, 0f, 16f, 1);
					// и для "тактики заполнения"
					title = data.haulThreshold == 0f ? "ST_SettingTitle_HaulThreshold_OnlyFullBatch".Translate() : data.haulThreshold == 1f ? "ST_SettingTitle_HaulThreshold_Any".Translate() : Math.Floor(data.haulThreshold * 100f).ToString() + "%";
					title = "ST_SettingTitle_HaulThreshold".Translate() + ": " + title;
					// Step 20 snaps to 5% steps; 0 means only full batches are hauled, 1 means any
					// amount.
					data.haulThreshold = SliderWithLabel(list, title, "ST_SettingDesc_HaulThreshold".Translate(), data.haulThreshold, 0f, 1f, 20);
					// пусть будет тут как живая обратная связь о том, что выбранное хранилище выбрано как локальное
					drawLocalStorageRadius = data.localStorage - 1;
					// и в конце добавим задержку перед размещением в хранилище вещей, чтоб не разрывать стопки
					title = data.mergingDelay == 0 ? "ST_SettingTitle_MergingDelay_NoDelay".Translate() : data.mergingDelay == 13 ? "ST_SettingTitle_MergingDelay_Never".Translate() : data.mergingDelay.ToString() + " " + "ST_SettingTitle_MergingDelay_Sec".Translate();
					title = "ST_SettingTitle_MergingDelay".Translate() + ": " + title;
					// машинно округляем диапазон задержки
					data.mergingDelay = Mathf.RoundToInt(SliderWithLabel(list, title, "ST_SettingDesc_MergingDelay".Translate(), data.mergingDelay, 0f, 13f, 1));
				}
				list.End();
			}
			// Every BeginGroup needs a matching EndGroup, or the GUI clip stack is left
			// unbalanced.
			GUI.EndGroup();
		}

		// вызывается каждый рендер-цикл, пока вкладка активна
		public override void TabUpdate()
		{
			// рисуем радиус локального хранилища, если он был задан в последней отрисовке вкладки
			if (drawLocalStorageRadius > 0)
			{
				// drawLocalStorageRadius is set one below the slider value, so a radius of 1 draws
				// no ring; a store with no cells would divide by zero inside storageCenter.
				GenDraw.DrawRadiusRing(StorageTweaksUtility.storageCenter(selectedStorage().GetSlotGroup()),  // внутри вычисляем центр склада
									   drawLocalStorageRadius);
				// сбрасываем после использования
				drawLocalStorageRadius = 0;
			}
		}

		/* Geters */
		public ISlotGroupParent selectedStorage()
		{
			// Null when the selection is not a store; callers pass the result on without checking.
			return SelObject as ISlotGroupParent;
		}

		/* Helpers */
		private float SliderWithLabel(Listing_Standard list, string title, string hint, float v, float min, float max, int round = -1)
		{
			// вычисляем позицию из растягиваемой области, отступая от текущей позиции
			float curY = list.CurHeight;
			// надпись с значением, человекочитаемей
			list.Label(title);
			// слайдер потребует отдельный прямоугольник, в который он впишется
			float result = list.Slider(v, min, max);
			// округление ползунка
			if (round > 0)
			{
				// Snaps to multiples of 1/round: with round 20, 0.437 becomes 9 * 0.05 = 0.45.
				result = Mathf.RoundToInt(result * round) * (1f / round);
			}
			// The tooltip covers the label and the slider together, from curY down to the current
			// bottom of the listing.
			if (hint != null)
			{
				// объявляем позицию всплывающей подсказки, смещая ее к началу списка
				Rect tipPos = list.GetRect(0f);
				// A zero-height rect only marks the current Y; the tooltip height is the space the
				// label and slider used.
				tipPos.height = tipPos.y - curY;
				tipPos.y = curY;
				// и регистрируем сигнал для отрисовки всплывающей подсказки
				TooltipHandler.TipRegion(tipPos, hint);
			}
			return result;
		}
	}
}
