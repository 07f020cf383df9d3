/*
 * Checks application start: behaviour types registered with the class injector, effect and pose
 * assets taken from the embedded bundle and kept loaded, a clear error when the bundle is missing,
 * and bone menu choices persisted through MelonPreferences and read back at the next start.
 */
using System;
using System.IO;
using System.Linq;
using HarmonyLib;
using MelonLoader;
using Spiderman.Data;
using Spiderman.MonoBehaviours;
using UnhollowerRuntimeLib;
using UnityEngine;
using Xunit;

namespace Spiderman.Tests {
	public class StartTests : GameTest {
		[Fact]
		public void StartRegistersBehavioursAndKeepsTheBundlesAssets() {
			Assert.Contains(typeof(WebShooter), ClassInjector.registered);
			Assert.Contains(typeof(SpiderGripManager), ClassInjector.registered);

			var assets = new UnityEngine.Object[] { Manager.webShooter_FX, Manager.webRelease_FX, Manager.webRenderer_FX, Manager.webHint_FX, Manager.spiderClimb_Pose };
			Assert.Equal(new[] { "SpiderSFX_Shoot", "SpiderSFX_WebRelease", "SpiderWeb_Renderer", "SpiderHint", "SpiderGrab" }, assets.Select(asset => asset.name));
			Assert.All(assets, asset => Assert.Equal(HideFlags.DontUnloadUnusedAsset, asset.hideFlags));
			// A Unity object converts to false when null or destroyed, so the bundle itself is not
			// expected to remain after its assets are taken.
			Assert.False(Manager.spiderBundle);
		}

		[Fact]
		public void StartWithoutTheBundleThrows() {
			// The test assembly does not carry this resource, so loading it from there returns
			// null.
			Assert.Null(EmebeddedAssetBundle.LoadFromAssembly(typeof(StartTests).Assembly, "Spiderman.resources.spiderfx.sres"));

			var harmony = new Harmony("tests");
			// The prefix makes every LoadFromAssembly call return null for the duration of the try
			// block.
			harmony.Patch(AccessTools.Method(typeof(EmebeddedAssetBundle), "LoadFromAssembly"), new HarmonyMethod(typeof(StartTests), nameof(NoBundle)));
			try {
				var error = Assert.Throws<NullReferenceException>(() => new Manager().OnApplicationStart());
				Assert.StartsWith("spiderBundle is null!", error.Message);
			} finally {
				// Unpatching in finally restores the real loader for later tests even when the
				// assertion fails.
				harmony.UnpatchAll("tests");
			}
		}
		/// <summary>
		/// As a Harmony prefix, setting __result and returning false skips the original method and
		/// hands back null.
		/// </summary>
		static bool NoBundle(ref AssetBundle __result) {
			__result = null;
			return false;
		}

		[Fact]
		public void MenuChangesAreSavedAndLoadedAtTheNextStart() {
			// The menu elements must appear in exactly this order under the mod's category.
			Assert.Equal(new[] { "Web Binding", "Web Hold: Gripping", "Web Slinging", "Pully Webs", "Web Pull Strength", "Arm Pull Strength", "Web Crosshair", "Sticky Hands", "Hand Grip Batches", "Super Speed", "Super Jump", "Spider Strength", "Spider Regen", "Apply Bite!" },
				ModThatIsNotMod.BoneMenu.MenuManager.categories[ModOptions.categoryName].elements.Select(e => e.name));

			Menu("Web Binding").Use();
			Menu("Super Jump").Use();
			// One step down leaves the web pull strength at 0.5.
			Menu("Web Pull Strength").Use(-1);
			Assert.Equal(ModOptions.WebControls.DoubleGrip, ModOptions._Controls.value);
			Assert.False(ModOptions._SuperJump);
			Assert.Equal(0.5f, ModOptions._WebPullStrength.value);

			string file = MelonPreferences.GetCategory(ModOptions.categoryName).FilePath;
			// Each menu change must already be written to the preferences file, under the keys
			// Binding, Jump and PullStrength.
			Assert.Superset(new[] { "Binding = DoubleGrip", "Jump = False", "PullStrength = 0.5" }.ToHashSet(), File.ReadAllLines(file).ToHashSet());

			// Editing the file directly and starting again shows that start reads values from the
			// file and that the binding choice survives the restart.
			File.WriteAllText(file, File.ReadAllText(file).Replace("PullStrength = 0.5", "PullStrength = 2.5"));
			new Manager().OnApplicationStart();
			Assert.Equal(2.5f, ModOptions._WebPullStrength.value);
			Assert.Equal(ModOptions.WebControls.DoubleGrip, ModOptions._Controls.value);

			// Resetting restores the DoubleB default and writes it back to the file as well.
			ModOptions._Controls.ResetEntryValue();
			Assert.Equal(ModOptions.WebControls.DoubleB, ModOptions._Controls.value);
			Assert.Contains("Binding = DoubleB", File.ReadAllLines(file));
		}
	}
}
