// Stand-in for the game's own types that src/ uses (the player rig, its hands and controllers, grips),
// plus SceneLoader.Load, which loads a level with the player in it as the game does.
using System.Runtime.CompilerServices;
using MelonLoader;
using UnityEngine;
using StressLevelZero.Data;
using StressLevelZero.Interaction;
using StressLevelZero.Rig;
using StressLevelZero.VRMK;

namespace StressLevelZero.Data {
	public class HandPose : Object { }
}

namespace StressLevelZero.VRMK {
	public class PhysHand : MonoBehaviour {
		public PhysicMaterial lowFriction = new PhysicMaterial { name = "HandLowFriction" };
		public PhysicMaterial _highFriction = new PhysicMaterial { name = "HandHighFriction" };
		public float xPosForce, yPosForce, zPosForce, xNegForce, yNegForce, zNegForce;
		public float newtonDamp, angDampening, dampening, maxTorque;
	}

	public class PhysGrounder {
		public bool isGrounded = true;
	}

	public class PhysBody {
		public PhysGrounder physG = new PhysGrounder();
		public Rigidbody rbPelvis = new GameObject("Pelvis").AddComponent<Rigidbody>();
	}

	public class Player_Health {
		public float wait_Regen_t, totalRegenDuration;
	}
}

namespace StressLevelZero.Rig {
	public class RigManager : MonoBehaviour {
		public PhysicsRig physicsRig;
		public ControllerRig ControllerRig;
		public Player_Health playerHealth = new Player_Health();
	}

	public class PhysicsRig {
		public Hand leftHand, rightHand;
		public PhysBody physBody = new PhysBody();
	}

	public class ControllerRig {
		public RigManager manager;
		public Transform hmdTransform = new GameObject("Head").transform;
		public float maxAcceleration, maxVelocity;

		//The game's own jump is not simulated: the mod's Harmony postfix runs after it
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Jump() { }
	}

	//The player's input on one hand, set by the start program or a test
	public class BaseController {
		public bool grip, touchpad;
		public float indexCurl, middleCurl, ringCurl, pinkyCurl, trackpadForce;
		int bDownFrame = -1;

		//B counts as down in the next frame that runs
		public void PressB() {
			bDownFrame = Time.frameCount + 1;
		}
		public bool GetBButtonDown() => bDownFrame == Time.frameCount;
		public bool GetGrabbedState() => grip;
		public float GetIndexCurlAxis() => indexCurl;
		public float GetMiddleCurlAxis() => middleCurl;
		public float GetRingCurlAxis() => ringCurl;
		public float GetPinkyCurlAxis() => pinkyCurl;
		public float GetTrackpadForce() => trackpadForce;
		public bool GetTouchpad() => touchpad;
	}
}

namespace StressLevelZero.Interaction {
	public enum InteractionOptions { Bounce }

	public class Hand : MonoBehaviour {
		public PhysHand physHand;
		public BaseController controller = new BaseController();
		public Transform skeleton;
		public Interactable attachedInteractable;
	}

	public class Grip : MonoBehaviour {
		public enum Type { Manual }

		public Type type;
		public bool isThrowable;
		public InteractionOptions gripOptions;
		public float priority, bodyDominance, minBreakForce, maxBreakForce, defaultGripDistance, gripDistanceSqr, radius;
		public HandPose handPose;
		public bool interactionEnabled = true;

		public static class Cache {
			public static Grip Get(GameObject go) => go.GetComponent<Grip>();
		}
	}

	public class GenericGrip : Grip { }

	public class Interactable : MonoBehaviour {
		public float defaulGripScore;

		public static class Cache {
			public static Interactable Get(GameObject go) => go.GetComponent<Interactable>();
		}
	}

	public class InteractableHost : MonoBehaviour {
		public bool isStatic;
	}
}

namespace Boneworks {
	public static class SceneLoader {
		public static bool loading;

		//Makes the player rig and the given level objects the loaded scene, then tells each loaded mod
		public static void Load(string sceneName, params GameObject[] level) {
			loading = true;
			foreach(var go in GameObject.scene.ToArray()) {
				if(System.Array.IndexOf(level, go) < 0) {
					Object.Destroy(go);
				}
			}

			var rig = new GameObject("[RigManager]").AddComponent<RigManager>();
			rig.physicsRig = new PhysicsRig { leftHand = MakeHand("Hand (left)", -0.3f), rightHand = MakeHand("Hand (right)", 0.3f) };
			rig.ControllerRig = new ControllerRig { manager = rig };
			rig.ControllerRig.hmdTransform.position = new Vector3(0, 1.6f, 0);

			foreach(var mod in Loader.mods) {
				mod.OnSceneWasInitialized(0, sceneName);
			}
			loading = false;
		}
		static Hand MakeHand(string name, float x) {
			var go = new GameObject(name);
			go.transform.position = new Vector3(x, 1.2f, 0.3f);
			var hand = go.AddComponent<Hand>();
			hand.physHand = go.AddComponent<PhysHand>();
			hand.skeleton = go.transform;
			return hand;
		}
	}
}

//The web's line between two points
public class DrawLine2Points : MonoBehaviour {
	Transform point1, point2;
	public Transform Point1 => point1 ??= new GameObject("Point1").transform;
	public Transform Point2 => point2 ??= new GameObject("Point2").transform;
	public Vector3[] positions = new Vector3[2];

	public void UpdateLines() {
		positions = new[] { Point1.position, Point2.position };
	}
}
