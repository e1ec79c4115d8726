/*
 * Picks the first promoted app that has neither its free nor its full version installed and has
 * not been shown before, and shows that app's image in a popup; if none qualifies, it navigates
 * back. All three popup buttons quit the application. Yes marks the promo as shown and opens the
 * other app through the native plugin, Cancel marks it as shown, and Later leaves it unmarked so
 * it can appear again.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.MoreGames;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Popup;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Promotions
{
	public class PromotionsHelper
	{
		private const string PromosImagesPath = "Promotion/";

		public void PreparePromotion(PageBase pageBase)
		{
			var allPromosInternalIds = ApplicationBase.Current.Promos;
			var allVersions = BuildsRelation.AllBuilds[ApplicationBase.Current.BuildName];
			var fullVersion = allVersions.Full;
			var freeVersion = allVersions.Free;

			var fullVersionIds = GetIds(allPromosInternalIds, fullVersion);
			var freeVersionIds = GetIds(allPromosInternalIds, freeVersion);

			var allBundleIds = new List<string>();
			allBundleIds.AddRange(fullVersionIds.Values);
			allBundleIds.AddRange(freeVersionIds.Values);

			var nativePlugin = new NativePluginFactory().GetNativePlugin();
			// Queries the native plugin once per promo; a promo qualifies only when neither of its
			// two ids is installed.
			var promotionsToShow = allPromosInternalIds
				.Where(promo => nativePlugin.CountInstalledApps(new List<string>
							{
								AppData.GetFreeVersionId(promo),
								AppData.GetFullVersionId(promo)
							}) == 0)
				.ToList();

			foreach (var promo in promotionsToShow)
			{
				if (ApplicationBase.Options.IsPromoShown(promo))
					continue;

				ShowPromotion(pageBase, promo, fullVersion, freeVersion);
				return;
			}

			ApplicationBase.NavigationController.GoBack();
		}

		private void ShowPromotion(PageBase pageBase, string promo, string fullBuildName, string liteBuildName)
		{
			// Prefers the entry for the free build and falls back to the full build; a non-empty
			// RedirectId takes priority over Id as the id passed to ShowOtherApp.
			var appData = AppData.GetAppBuildData(promo, liteBuildName) ?? AppData.GetAppBuildData(promo, fullBuildName);
			var promoId = !string.IsNullOrEmpty(appData.RedirectId) ? appData.RedirectId : appData.Id;

			var imagePopUp = pageBase.CreateImagePopUp();
			imagePopUp.MarginPercent = 5;

			// The image is loaded from Resources under the Promotion/ folder followed by the promo
			// string.
			var path = PromosImagesPath + promo;

			var image = (Texture2D)Resources.Load(path);

			imagePopUp.Init(image, 3);

			var goToButton = imagePopUp.YesButton.AddComponent<UIButtonLockable>();
			{
				goToButton.UseChildLock = true;
				goToButton.ShowBanner = true;
				goToButton.Click += (sender, args) =>
				{
					ApplicationBase.Options.MarkPromoAsShown(promo);
					var nativePlugin = new NativePluginFactory().GetNativePlugin();

					nativePlugin.ShowOtherApp(promoId);
					Debug.Log("quit");
					UnityEngine.Application.Quit();
				};
			}

			var laterButton = imagePopUp.LaterButton.AddComponent<UIButtonSimple>();
			{
				laterButton.Click += (sender, args) =>
				{
					Debug.Log("quit");
					UnityEngine.Application.Quit();
				};
			}

			var cancelButton = imagePopUp.CancelButton.AddComponent<UIButtonSimple>();
			{
				cancelButton.Click += (sender, args) =>
				{
					ApplicationBase.Options.MarkPromoAsShown(promo);

					Debug.Log("quit");
					UnityEngine.Application.Quit();
				};
			}
		}

		/// <summary>
		/// Maps each short name to its store id for buildName, skipping names with no matching app
		/// or no data for that build; a repeated short name makes Dictionary.Add throw.
		/// </summary>
		private static Dictionary<string, string> GetIds(IEnumerable<string> shortNames, string buildName)
		{
			var allApps = AppData.GetAllApps();

			var result = new Dictionary<string, string>();

			foreach (var shortName in shortNames)
			{
				var app = allApps.FirstOrDefault(a => a.ShortName == shortName);
				if (app == null || !app.StoreDatas.ContainsKey(buildName)) 
					continue;

				result.Add(shortName, app.StoreDatas[buildName].Id);
			}

			return result;
		}
	}
}
