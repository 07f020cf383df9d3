/*
 * Caches the current scene's rig manager, physics rig, controller rig and both physics hands in
 * static fields, and gives each hand a WebShooter. It also holds the fixed base stats that
 * ModOptions multiplies when it applies settings.
 */
using UnityEngine;
using ModThatIsNotMod;
using ModThatIsNotMod.Extensions;
using StressLevelZero.Rig;
using StressLevelZero.VRMK;
using Spiderman.MonoBehaviours;

namespace Spiderman.Stats {
	public static class PlayerScripts {
		public static RigManager _RigManager;
		public static PhysicsRig _PhysicsRig;
		public static ControllerRig _ControllerRig;
		public static PhysHand _HandL;
		public static PhysHand _HandR;

		#region Base Stats
		public const float _BasePosX = 90;
		public const float _BasePosY = 90;
		public const float _BasePosZ = 340;

		public const float _BaseNegX = 90;
		public const float _BaseNegY = 200;
		public const float _BaseNegZ = 360;

		public const float _BaseMaxTorque = 30;
		public const float _BaseNewtonDamp = 80;

		public const float _BaseAcceleration = 7;
		public const float _BaseMaxVel = 2;

		public const float _BaseRegenWait = 3;
		public const float _BaseRegenDur = 10;

		public static PhysicMaterial _BaseLowFriction;
		#endregion

		public static void OnSceneWasLoaded() {
			_RigManager = Player.GetRigManager().GetComponent<RigManager>();
			_PhysicsRig = _RigManager.physicsRig;

			_HandL = _PhysicsRig.leftHand.physHand;
			_HandR = _PhysicsRig.rightHand.physHand;
			_ControllerRig = _RigManager.ControllerRig;

			_HandL.gameObject.AddComponent<WebShooter>();
			_HandR.gameObject.AddComponent<WebShooter>();

			// Captured before ApplySettings, which may replace lowFriction with the high friction
			// material. This keeps the hand's original material for when sticky hands is turned
			// off.
			_BaseLowFriction = _HandL.lowFriction;

			ModOptions.ApplySettings();
		}
	}
}
