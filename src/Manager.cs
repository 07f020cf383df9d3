/*
 * At startup it registers the two MonoBehaviours with Il2Cpp, loads effect prefabs and a hand pose
 * from the embedded bundle into static fields, and builds the menu. On each scene initialization
 * it drops old settings callbacks and rebinds the player. A coroutine then turns static scene
 * colliders into grabbable grips, a batch per frame, each with the spider pose and a
 * SpiderGripManager. It finishes by reapplying settings so those managers react.
 */
using System;
using System.Collections;
using HarmonyLib;
using MelonLoader;
using ModThatIsNotMod;
using UnityEngine;
using StressLevelZero.Rig;
using StressLevelZero.Interaction;
using StressLevelZero.Data;
using StressLevelZero.VRMK;
using System.Reflection;
using UnhollowerRuntimeLib;
using Spiderman.MonoBehaviours;
using Boneworks;
using Spiderman.Data;
using Spiderman.Stats;

namespace Spiderman {
	public class Manager : MelonMod {
		public static Assembly spidermanAssembly;
		public static AssetBundle spiderBundle;
		public static GameObject webShooter_FX;
		public static GameObject webRelease_FX;
		public static GameObject webRenderer_FX;
		public static GameObject webHint_FX;
		public static HandPose spiderClimb_Pose;

		public override void OnApplicationStart() {
			spidermanAssembly = Assembly.GetExecutingAssembly();

			RegisterBehaviours();
			LoadAssetBundles();
			ModOptions.CreateUI();
		}
        
		static void RegisterBehaviours() {
			ClassInjector.RegisterTypeInIl2Cpp<WebShooter>();
			ClassInjector.RegisterTypeInIl2Cpp<SpiderGripManager>();
		}
		static void LoadAssetBundles() {
			spiderBundle = Data.EmebeddedAssetBundle.LoadFromAssembly(spidermanAssembly, "Spiderman.resources.spiderfx.sres");

			// Without the bundle none of the assets below exist, so loading stops here with an
			// exception.
			if(spiderBundle == null) {
				throw new NullReferenceException("spiderBundle is null! Did you forget to compile the fx bundle into the dll?");
			}

			webShooter_FX = spiderBundle.LoadAsset<GameObject>("SpiderSFX_Shoot");
			webRelease_FX = spiderBundle.LoadAsset<GameObject>("SpiderSFX_WebRelease");
			webRenderer_FX = spiderBundle.LoadAsset<GameObject>("SpiderWeb_Renderer");
			webHint_FX = spiderBundle.LoadAsset<GameObject>("SpiderHint");

			spiderClimb_Pose = spiderBundle.LoadAsset<HandPose>("SpiderGrab");

			//Keep the resources alive after the bundle is unloaded
			webShooter_FX.hideFlags = HideFlags.DontUnloadUnusedAsset;
			webRelease_FX.hideFlags = HideFlags.DontUnloadUnusedAsset;
			webRenderer_FX.hideFlags = HideFlags.DontUnloadUnusedAsset;
			webHint_FX.hideFlags = HideFlags.DontUnloadUnusedAsset;
			spiderClimb_Pose.hideFlags = HideFlags.DontUnloadUnusedAsset;
			spiderBundle.Unload(false);
		}
		static void SetupGrip(Grip grip) {
			grip.type = Grip.Type.Manual;
			grip.isThrowable = true;
			grip.gripOptions = InteractionOptions.Bounce;
			grip.priority = 1;
			grip.bodyDominance = 1;
			// Break forces are infinite, so pulling hard never breaks the hold.
			grip.minBreakForce = float.PositiveInfinity;
			grip.maxBreakForce = float.PositiveInfinity;
			grip.defaultGripDistance = float.PositiveInfinity;
			grip.gripDistanceSqr = float.PositiveInfinity;
			grip.radius = 0.5f;
			grip.handPose = spiderClimb_Pose;
		}

		#region Scene
		public override void OnSceneWasInitialized(int buildIndex, string sceneName) {
			// Order matters here: handlers from the previous scene's grip managers are cleared
			// first, then PlayerScripts finds the new rig and applies settings, and the grip
			// coroutine runs last.
			ModOptions.Cleanup();
			PlayerScripts.OnSceneWasLoaded();
			MelonCoroutines.Start(CreateSpiderGrips());
		}
		static IEnumerator CreateSpiderGrips() {
			// A batch size of zero or less turns off grip creation for the scene.
			if(ModOptions._StickyBatch <= 0) {
				yield break;
			}

			while(SceneLoader.loading) {
				yield return null;
			} yield return null;

			Collider[] sceneColliders = UnityEngine.Object.FindObjectsOfType<Collider>();
			int count = 0;

			for(int i = 0; i < sceneColliders.Length; i++) {
				Collider col = sceneColliders[i];

				if(col && col.gameObject.activeInHierarchy) {
					// A failure on one collider is swallowed so the rest of the scene is still
					// processed.
					try { HandleGrip(col); }
					catch { }

					// With batch size N the counter runs from 0 to N, so N+1 colliders are handled
					// per frame. With the default of 1, it yields after every second active
					// collider.
					if(count >= ModOptions._StickyBatch) {
						count = 0;
						yield return null;
					} else count++;
				}
			}

			// Settings are reapplied after all grips exist so each new SpiderGripManager gets the
			// callback.
			yield return null;
			ModOptions.ApplySettings();
		}
		static void HandleGrip(Collider col) {
			GameObject go = col.gameObject;

			// && binds tighter than ||, so this skips colliders on non-kinematic rigidbodies and
			// all triggers. Only static or kinematic solid geometry goes on.
			if(col.attachedRigidbody && !col.attachedRigidbody.isKinematic || col.isTrigger) {
				return;
			} if(!ValidLayer(go.layer)) {
				return;
			} if(Interactable.Cache.Get(go) || Grip.Cache.Get(go)) {
				return;
			}

			col.gameObject.AddComponent<InteractableHost>().isStatic = true;
			col.gameObject.AddComponent<Interactable>().defaulGripScore = float.PositiveInfinity;
			SetupGrip(col.gameObject.AddComponent<GenericGrip>());
			col.gameObject.AddComponent<SpiderGripManager>();
		}
		/// <summary>
		/// Returns false for the listed layers, which never get spider grips, and true for every
		/// other layer.
		/// </summary>
		static bool ValidLayer(int layer) {
			switch(layer) {
				case 1:
				case 2:
				case 4:
				case 5: // UI
				case 8:
				case 9:
				case 16:
				case 17:
				case 18:
				case 19:
				case 20:
				case 22:
				case 23:
				case 24:
				case 25:
				case 27:
					return false;
				default:
					return true;
			}
		}
		#endregion
	}
}
