// Stand-in for the Unity engine: the members that src/ calls, plus RunFrame, which does the engine's frame.
// No rendering, no audio and no physics simulation: objects hold what the code sets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using MelonLoader;

namespace UnityEngine {
	public enum HideFlags { None = 0, DontUnloadUnusedAsset = 32 }
	public enum ForceMode { VelocityChange }
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
	public enum ConfigurableJointMotion { Locked, Limited, Free }

	public class Object {
		public string name;
		public HideFlags hideFlags;
		internal bool destroyed;

		//A destroyed object is false, like a missing one
		public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

		/// <summary>
		/// Unlike Unity, no children are copied, the clone's transform starts at the origin with no
		/// rotation, component references are not remapped and no Awake runs.
		/// </summary>
		public static GameObject Instantiate(GameObject original, Transform parent = null) {
			var copy = new GameObject(original.name + "(Clone)") { layer = original.layer };
			copy.transform.parent = parent;
			foreach(var component in original.components) {
				var clone = (Component)component.MemberwiseClone();
				clone.gameObject = copy;
				copy.components.Add(clone);
			}
			return copy;
		}
		public static void Destroy(Object obj) {
			// Unity destroys at the end of the frame; here the object is gone at once.
			obj.destroyed = true;
			if(obj is Component component) {
				component.gameObject.components.Remove(component);
			} else if(obj is GameObject go) {
				GameObject.scene.Remove(go);
				go.components.ForEach(c => c.destroyed = true);
			}
		}
		/// <summary>
		/// Components on inactive GameObjects are included, which Unity's FindObjectsOfType leaves
		/// out.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object {
			return GameObject.scene.SelectMany(go => go.components).OfType<T>().ToArray();
		}
	}

	public class GameObject : Object {
		//The loaded scene: every GameObject made, but the assets of a bundle
		internal static List<GameObject> scene = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public int layer;
		public bool activeSelf = true;
		public Transform transform;

		public GameObject(string name = "GameObject") {
			this.name = name;
			transform = new Transform { gameObject = this };
			scene.Add(this);
		}
		public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) {
			activeSelf = value;
		}
		public T AddComponent<T>() where T : Component {
			//The mod's behaviours are made as IL2CPP makes them, through their (IntPtr) constructor
			var ctor = typeof(T).GetConstructor(new[] { typeof(IntPtr) });
			// Awake runs at once even on an inactive GameObject, where Unity waits until it is
			// activated.
			T component = ctor != null ? (T)ctor.Invoke(new object[] { IntPtr.Zero }) : Activator.CreateInstance<T>();
			component.gameObject = this;
			components.Add(component);
			(component as MonoBehaviour)?.Call("Awake");
			return component;
		}
		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component {
		bool started;

		public MonoBehaviour() { }
		public MonoBehaviour(IntPtr intPtr) { }

		internal void Call(string method) {
			// GetMethod finds only public methods, so a private Start or Update, which Unity would
			// call, never runs here.
			GetType().GetMethod(method, Type.EmptyTypes)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
		internal void RunFrame() {
			if(!started) {
				started = true;
				Call("Start");
			}
			Call("Update");
		}
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		/// <summary>
		/// Positions are world positions only: moving a parent does not move its children, unlike
		/// Unity.
		/// </summary>
		public Transform parent;

		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 point) {
			return position + rotation * point;
		}
		public Vector3 InverseTransformPoint(Vector3 point) {
			return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w) * (point - position);
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);

		public float this[int axis] => axis == 0 ? x : axis == 1 ? y : z;
		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		public Vector3 normalized => this / magnitude;

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		//Yaw about y, then pitch about x, with y up
		public static Quaternion LookRotation(Vector3 forward) {
			Vector3 dir = forward.normalized;
			float yaw = MathF.Atan2(dir.x, dir.z) / 2, pitch = -MathF.Asin(dir.y) / 2;
			float cy = MathF.Cos(yaw), sy = MathF.Sin(yaw), cp = MathF.Cos(pitch), sp = MathF.Sin(pitch);
			return new Quaternion(cy * sp, sy * cp, -sy * sp, cy * cp);
		}
		public static Vector3 operator *(Quaternion q, Vector3 v) {
			var u = new Vector3(q.x, q.y, q.z);
			var t = 2 * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
		public static Color red => new Color(1, 0, 0);
		public static Color yellow => new Color(1, 0.92f, 0.016f);
		public static Color white => new Color(1, 1, 1);
	}

	public static class Mathf {
		public static float Max(float a, float b) => Math.Max(a, b);
	}

	public static class Random {
		static System.Random random = new System.Random();

		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
	}

	public static class Time {
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }

		//One frame of the engine: each active behaviour's Start (once) and Update, then a step of each coroutine
		public static void RunFrame(float seconds = 1f / 60f) {
			deltaTime = seconds;
			frameCount++;
			foreach(var go in GameObject.scene.ToArray()) {
				foreach(var behaviour in go.components.OfType<MonoBehaviour>().ToArray()) {
					if(behaviour && go.activeInHierarchy) {
						behaviour.RunFrame();
					}
				}
			}
			MelonCoroutines.Step();
		}
	}

	public class Collider : Component {
		public bool isTrigger;
		//The collider's shape: a box of this size around its transform's position
		public Vector3 size = Vector3.one;

		public Rigidbody attachedRigidbody {
			get {
				for(var t = transform; t; t = t.parent) {
					var body = t.GetComponent<Rigidbody>();
					if(body) {
						return body;
					}
				}
				return null;
			}
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public float mass = 1;
		public bool isKinematic;

		public void AddForce(Vector3 force, ForceMode mode) {
			// Mode, mass and isKinematic are ignored: velocity always grows by force, while Unity
			// leaves a kinematic body alone.
			velocity += force;
		}
	}

	public struct RaycastHit {
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody => collider.attachedRigidbody;
	}

	public static class Physics {
		//The nearest box that a sphere moving from origin along direction touches
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) {
			hitInfo = new RaycastHit { distance = maxDistance };
			Vector3 dir = direction.normalized;

			foreach(var col in Object.FindObjectsOfType<Collider>()) {
				if(!col.gameObject.activeInHierarchy || (layerMask >> col.gameObject.layer & 1) == 0 || col.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) {
					continue;
				}

				Vector3 min = col.transform.position - col.size / 2, max = col.transform.position + col.size / 2;
				float near = 0, far = hitInfo.distance;
				for(int i = 0; i < 3; i++) {
					// Each box is grown by the radius on every axis and hit as by a ray: for the
					// wall (z 9.75 to 10.25) and a 0.1 m sphere from (0, 1.2, 0) along +z, near is
					// 9.65 and the point clamps to z = 9.75. A sphere starting inside a box hits
					// it at distance 0, where Unity skips colliders overlapped at the start.
					float t1 = (min[i] - radius - origin[i]) / dir[i], t2 = (max[i] + radius - origin[i]) / dir[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}

				if(near <= far) {
					Vector3 centre = origin + dir * near;
					hitInfo.point = new Vector3(Math.Clamp(centre.x, min.x, max.x), Math.Clamp(centre.y, min.y, max.y), Math.Clamp(centre.z, min.z, max.z));
					hitInfo.distance = near;
					hitInfo.collider = col;
				}
			}
			return hitInfo.collider;
		}
	}

	public struct JointDrive {
		public float positionSpring, positionDamper, maximumForce;
	}

	public struct SoftJointLimit {
		public float limit, bounciness;
	}

	public struct SoftJointLimitSpring {
		public float spring, damper;
	}

	public class ConfigurableJoint : Component {
		public Rigidbody connectedBody;
		public Vector3 anchor, connectedAnchor;
		public bool autoConfigureConnectedAnchor = true, enableCollision;
		public ConfigurableJointMotion xMotion, yMotion, zMotion;
		public SoftJointLimit linearLimit;
		public SoftJointLimitSpring linearLimitSpring;
		public JointDrive xDrive, yDrive, zDrive;
	}

	public class AudioSource : Component {
		public float pitch = 1;
		public int timesPlayed;

		public void Play() {
			timesPlayed++;
		}
	}

	public class PhysicMaterial : Object { }

	public class AssetBundle : Object {
		Dictionary<string, Object> assets = new Dictionary<string, Object>();

		//The stand-in's bundle is text, an asset a line: its name, its type, and for a GameObject the types of its components
		public static AssetBundle LoadFromMemory(byte[] binary) {
			var bundle = new AssetBundle();
			foreach(var line in Encoding.UTF8.GetString(binary).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)) {
				var words = line.Split(' ');
				var types = words.Skip(1).Select(typeof(AssetBundle).Assembly.GetType).ToArray();
				Object asset;
				if(types[0] == typeof(GameObject)) {
					var go = new GameObject(words[0]);
					GameObject.scene.Remove(go);
					foreach(var type in types.Skip(1)) {
						var component = (Component)Activator.CreateInstance(type);
						component.gameObject = go;
						go.components.Add(component);
					}
					asset = go;
				} else asset = (Object)Activator.CreateInstance(types[0]);
				asset.name = words[0];
				bundle.assets[words[0]] = asset;
			}
			return bundle;
		}
		public T LoadAsset<T>(string name) where T : Object {
			return assets.GetValueOrDefault(name) as T;
		}
		public void Unload(bool unloadAllLoadedObjects) {
			destroyed = true;
			if(unloadAllLoadedObjects) {
				foreach(var asset in assets.Values) {
					asset.destroyed = true;
				}
			}
		}
	}
}
