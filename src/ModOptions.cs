/*
 * Holds the mod's persisted settings as static ModPref fields and builds the in-game menu, whose
 * elements write each change straight back to preferences. ApplySettings scales hand forces, rig
 * speed, regeneration timing and hand friction from fixed base values in PlayerScripts. It then
 * notifies subscribers through _OnSettingsApplied. The PlayerScripts references for the current
 * scene must be set before it runs.
 */
using MelonLoader;
using ModThatIsNotMod.BoneMenu;
using UnityEngine;
using StressLevelZero.Data;
using StressLevelZero.Rig;
using StressLevelZero.VRMK;
using Spiderman.Stats;
using Spiderman.Data;
using System;

namespace Spiderman {
	public static class ModOptions {
		public enum WebControls : int { DoubleB, DoubleGrip, Gesture, Trackpad, Touchpad }
		public const string categoryName = "Spiderman";
		public static ModPref<WebControls> _Controls = new ModPref<WebControls>(categoryName, "Binding", WebControls.DoubleB);
		public static ModPref<bool> _WebSlinging = new ModPref<bool>(categoryName, "Webs", defaultValue: true);
		public static ModPref<bool> _PullyRopes = new ModPref<bool>(categoryName, "Pully", defaultValue: true);
		public static ModPref<float> _WebPullStrength = new ModPref<float>(categoryName, "PullStrength", 1f);
		public static ModPref<float> _ArmPullStrength = new ModPref<float>(categoryName, "ArmStrength", 1f);
		public static ModPref<bool> _WebHint = new ModPref<bool>(categoryName, "Crosshair", defaultValue: true);
		public static ModPref<bool> _StickyHands = new ModPref<bool>(categoryName, "Sticky", defaultValue: true);
		public static ModPref<int> _StickyBatch = new ModPref<int>(categoryName, "StickyBatch", 1);
		public static ModPref<bool> _SuperSpeed = new ModPref<bool>(categoryName, "Speed", defaultValue: true);
		public static ModPref<bool> _SuperJump = new ModPref<bool>(categoryName, "Jump",defaultValue: true);
		public static ModPref<bool> _SpideyStrength = new ModPref<bool>(categoryName, "Strength", defaultValue: true);
		public static ModPref<bool> _SpideyRegen = new ModPref<bool>(categoryName, "Regen", defaultValue: true);
		/// <summary>
		/// Grip managers subscribe to this multicast callback. Cleanup clears it on every scene
		/// initialization, so objects from the previous scene are no longer called.
		/// </summary>
		public static Action _OnSettingsApplied;

		#region Settings
		/// <summary>
		/// Upward velocity change that the jump patch adds.
		/// </summary>
		public const float _JumpMultipler = 15f;

		public static void Cleanup() {
			_OnSettingsApplied = null;
		}

		public static void CreateUI() {
			// Entries must exist before LoadPrefs reads them by name. Loaded values must be in
			// place before the menu elements take their starting values.
			InitializePrefs();
			LoadPrefs();

			var spiderCategory = MenuManager.CreateCategory(categoryName, Color.red);

			// ModPref converts implicitly to its value, so each element starts at the current
			// setting, and each callback saves a change as soon as it is made.
			spiderCategory.CreateEnumElement("Web Binding", Color.yellow, _Controls, value => {
				_Controls.SetEntryValue((WebControls)value);
			});
			spiderCategory.CreateFunctionElement("Web Hold: Gripping", Color.yellow, () => {
				//this exists as an explanator for the control scheme
			});

			spiderCategory.CreateBoolElement("Web Slinging", Color.white, _WebSlinging, value => {
				_WebSlinging.SetEntryValue(value);
			});

			spiderCategory.CreateBoolElement("Pully Webs", Color.white, _PullyRopes, value => {
				_PullyRopes.SetEntryValue(value);
			});

			spiderCategory.CreateFloatElement("Web Pull Strength", Color.white, _WebPullStrength, value => {
				_WebPullStrength.SetEntryValue(value);
			}, increment: 0.5f, minValue: 0, maxValue: 10f, true);

			// The minimum of 1 keeps the arm multiplier from dropping below its base.
			spiderCategory.CreateFloatElement("Arm Pull Strength", Color.white, _ArmPullStrength, value => {
				_ArmPullStrength.SetEntryValue(value);
			}, increment: 0.5f, minValue: 1f, maxValue: 10f, true);

			spiderCategory.CreateBoolElement("Web Crosshair", Color.white, _WebHint, value => {
				_WebHint.SetEntryValue(value);
			});

			spiderCategory.CreateBoolElement("Sticky Hands", Color.white, _StickyHands, value => {
				_StickyHands.SetEntryValue(value);
			});

			// Steps of 1 from 0 to 50. A value of 0 disables grip creation in later scenes,
			// because the grip coroutine exits early.
			spiderCategory.CreateIntElement("Hand Grip Batches", Color.white, _StickyBatch, value => {
				_StickyBatch.SetEntryValue(value);
			}, 1, 0, 50, true);

			spiderCategory.CreateBoolElement("Super Speed", Color.white, _SuperSpeed, value => {
				_SuperSpeed.SetEntryValue(value);
			});

			spiderCategory.CreateBoolElement("Super Jump", Color.white, _SuperJump, value => {
				_SuperJump.SetEntryValue(value);
			});

			spiderCategory.CreateBoolElement("Spider Strength", Color.white, _SpideyStrength, value => {
				_SpideyStrength.SetEntryValue(value);
			});

			spiderCategory.CreateBoolElement("Spider Regen", Color.white, _SpideyRegen, value => {
				_SpideyRegen.SetEntryValue(value);
			});

			// Menu changes reach the player when this is pressed or when the next scene loads.
			spiderCategory.CreateFunctionElement("Apply Bite!", Color.red, ApplySettings);
		}
		public static void InitializePrefs() {
			var category = MelonPreferences.CreateCategory(categoryName);

			_Controls.CreateEntry(category);
			_WebSlinging.CreateEntry(category);
			_PullyRopes.CreateEntry(category);
			_WebPullStrength.CreateEntry(category);
			_ArmPullStrength.CreateEntry(category);
			_WebHint.CreateEntry(category);
			_StickyHands.CreateEntry(category);
			_StickyBatch.CreateEntry(category);
			_SuperSpeed.CreateEntry(category);
			_SuperJump.CreateEntry(category);
			_SpideyStrength.CreateEntry(category);
			_SpideyRegen.CreateEntry(category);
		}
		public static void LoadPrefs() {
			_Controls.LoadEntry();
			_WebSlinging.LoadEntry();
			_PullyRopes.LoadEntry();
			_WebPullStrength.LoadEntry();
			_ArmPullStrength.LoadEntry();
			_WebHint.LoadEntry();
			_StickyHands.LoadEntry();
			_StickyBatch.LoadEntry();
			_SuperSpeed.LoadEntry();
			_SuperJump.LoadEntry();
			_SpideyStrength.LoadEntry();
			_SpideyRegen.LoadEntry();
		}
		public static void ApplySettings() {
			MultiplyForces(PlayerScripts._HandL, 200, 10);
			MultiplyForces(PlayerScripts._HandR, 200, 10);

			MultiplySpeed(PlayerScripts._ControllerRig);

			ApplyRegen();
			ApplyStickyHands();

			// An exception thrown by a handler is swallowed so ApplySettings itself completes.
			try { _OnSettingsApplied?.Invoke(); }
			catch { }
		}
		/// <summary>
		/// The default of 1/7 shortens both timers: a wait of 3 becomes about 0.43 and a duration
		/// of 10 becomes about 1.43. With regen off, the base values are restored.
		/// </summary>
		public static void ApplyRegen(float mult = 1f/7f) {
			if(!_SpideyRegen) {
				mult = 1;
			}

			PlayerScripts._RigManager.playerHealth.wait_Regen_t = PlayerScripts._BaseRegenWait * mult;
			PlayerScripts._RigManager.playerHealth.totalRegenDuration = PlayerScripts._BaseRegenDur * mult;
		}
		public static void ApplyStickyHands() {
			// Sticky hands swap each hand's low friction material for its high friction one.
			// Turning it off restores the material captured at scene load.
			PlayerScripts._HandL.lowFriction = _StickyHands ? PlayerScripts._HandL._highFriction : PlayerScripts._BaseLowFriction;
			PlayerScripts._HandR.lowFriction = _StickyHands ? PlayerScripts._HandR._highFriction : PlayerScripts._BaseLowFriction;
		}
		/// <summary>
		/// Values are always computed from the base constants, so repeated calls do not compound.
		/// With strength on and Arm Pull Strength at 1.5, mult is 300, so zPosForce goes from 340
		/// to 102000 and maxTorque goes from 30 to 300. With strength off, every factor is 1.
		/// </summary>
		public static void MultiplyForces(PhysHand hand, float mult = 200, float torque = 10) {
			if(!_SpideyStrength) {
				torque = 1;
				mult = 1;
			} else mult *= _ArmPullStrength;

			hand.xPosForce = PlayerScripts._BasePosX * mult;
			hand.yPosForce = PlayerScripts._BasePosY * mult;
			hand.zPosForce = PlayerScripts._BasePosZ * mult;

			hand.xNegForce = PlayerScripts._BaseNegX * mult;
			hand.yNegForce = PlayerScripts._BaseNegY * mult;
			hand.zNegForce = PlayerScripts._BaseNegZ * mult;

			hand.newtonDamp = PlayerScripts._BaseNewtonDamp * mult;
			hand.angDampening = torque;

			hand.dampening = 0.2f * mult;

			hand.maxTorque = PlayerScripts._BaseMaxTorque * torque;
		}
		/// <summary>
		/// With super speed on, acceleration 7 becomes 10.5 and max velocity 2 becomes 3.
		/// </summary>
		public static void MultiplySpeed(ControllerRig rig, float mult = 1.5f) {
			if(!_SuperSpeed) {
				mult = 1;
			}

			rig.maxAcceleration = PlayerScripts._BaseAcceleration * mult;
			rig.maxVelocity = PlayerScripts._BaseMaxVel * mult;
		}
		#endregion
	}
}
