/*
 * Runs on each physics hand. With no web, each frame it sphere-casts from the hand along its
 * forward axis and shows a hint at the hit point. When the chosen control scheme fires while the
 * hand grips nothing, it ties the hand to that point with a limited ConfigurableJoint. While a web
 * exists, it draws the line and shortens the rope as the hand gets closer. It removes the joint
 * when the grip is released or the hit collider is gone or inactive.
 */
using ModThatIsNotMod;
using UnityEngine;
using ModThatIsNotMod.Extensions;
using StressLevelZero.Interaction;
using Boneworks;
using StressLevelZero.Rig;
using StressLevelZero.VRMK;
using StressLevelZero.Data;
using Spiderman.Stats;

namespace Spiderman.MonoBehaviours {
	public class WebShooter : MonoBehaviour {
		public Hand _Hand;
		public BaseController _Controller;

		public Transform _WebPos;
		public Transform _WebHint;
		public AudioSource _WebShootSource;
		public AudioSource _WebReleaseSource;
		public DrawLine2Points _LineRenderer;

		public ConfigurableJoint _WebJoint;
		public bool _WasGripping;

		public bool _HintActive => ModOptions._WebSlinging && ModOptions._WebHint && !_Hand.attachedInteractable;

		/// <summary>
		/// Starts above _WaitTime, so the first press of a double-press scheme only starts the
		/// timer.
		/// </summary>
		public float _TimeSinceWeb = 1;
		public float _LowestLimit = float.PositiveInfinity;
		public const float _WaitTime = 0.4f;
		public const float _WebCastRadius = 0.07f;

		public Collider _WebbedCollider;

		public WebShooter(System.IntPtr intPtr) : base(intPtr) { }

		public void Start() {
			_Hand = GetComponent<Hand>();
			_Controller = _Hand.controller;

			// The hint is not parented, so it can sit at the hit point in the world. The sounds
			// and the line are children of the hand.
			_WebHint = Instantiate(Manager.webHint_FX).transform;
			_WebShootSource = Instantiate(Manager.webShooter_FX, transform).GetComponent<AudioSource>();
			_WebReleaseSource = Instantiate(Manager.webRelease_FX, transform).GetComponent<AudioSource>();
			_LineRenderer = Instantiate(Manager.webRenderer_FX, transform).GetComponent<DrawLine2Points>();
			_LineRenderer.gameObject.SetActive(false);
			_WebHint.gameObject.SetActive(false);
		}
		public void Update() {
			//look at where we are currently looking (this fixes a bug where it shoots relative to the waist, and not our neck)
			_WebHint.rotation = Quaternion.LookRotation(PlayerScripts._ControllerRig.hmdTransform.forward);

			if(_WebJoint) {
				Vector3 joinPos = GetWorldConnected(_WebJoint);
				Vector3 anchorPos = GetWorldAnchor(_WebJoint);

				_LineRenderer.Point1.transform.position = anchorPos;
				_LineRenderer.Point2.transform.position = joinPos;
				_LineRenderer.UpdateLines();

				// The limit only ever shortens. If a web is cast at 10 and the hand is pulled to 6
				// from the anchor, the limit becomes 6, and moving back out does not lengthen it
				// again.
				var mag = (joinPos - anchorPos).magnitude;
				if(mag < _LowestLimit) {
					SetLinearLimit(_WebJoint, mag, 1);
				}

				if(!GetGripped() || !_WebbedCollider || !_WebbedCollider.gameObject.activeInHierarchy) {
					DestroyJoint();
				}
			} else if(ModOptions._WebSlinging) {
				Vector3 pos = _Hand.skeleton.transform.position;
				Vector3 dir = transform.forward;

				if(Physics.SphereCast(pos, _WebCastRadius, dir, out var hitInfo, 70f, 200212023, QueryTriggerInteraction.Ignore)) {
					_WebHint.transform.position = hitInfo.point;
					_WebHint.gameObject.SetActive(_HintActive);

					// CanWeb is only reached on frames where the cast hits, so its timer and
					// grip-edge state advance only then.
					if(CanWeb()) {
						CreateJoint(hitInfo);
						_WebbedCollider = hitInfo.collider;
					}
				} else _WebHint.gameObject.SetActive(false);
			}
		}

		public bool GetSpiderGesture() {
			float index = _Controller.GetIndexCurlAxis();
			float middle = _Controller.GetMiddleCurlAxis();
			float ring = _Controller.GetRingCurlAxis();
			float pinky = _Controller.GetPinkyCurlAxis();

			return index <= 0.2f && pinky <= 0.2f && middle >= 0.6f && ring >= 0.6f;
		}
		public bool GetBButton() {
			return _Controller.GetBButtonDown();
		}
		public bool GetTrackpad() {
			return _Controller.GetTrackpadForce() > 0.3f;
		}
		public bool GetTouchpad() {
			return _Controller.GetTouchpad();
		}
		public bool GetSpiderInput() {
			switch(ModOptions._Controls.value) {
				default:
				case ModOptions.WebControls.DoubleB:
					return GetBButton();
				case ModOptions.WebControls.DoubleGrip:
					// Fires on the frame the grip goes from released to held.
					bool gripping = GetGripped();
					bool shoot = gripping && !_WasGripping;
					_WasGripping = gripping;

					return shoot;
				case ModOptions.WebControls.Gesture:
					return GetSpiderGesture();
				case ModOptions.WebControls.Trackpad:
					return GetTrackpad();
				case ModOptions.WebControls.Touchpad:
					return GetTouchpad();
			}
		}
		public bool GetGripped() {
			return _Controller.GetGrabbedState() && !_Hand.attachedInteractable;
		}
		public bool CanWeb() {
			bool inputted = GetSpiderInput();

			switch(ModOptions._Controls.value) {
				case ModOptions.WebControls.Trackpad:
				case ModOptions.WebControls.Touchpad:
				case ModOptions.WebControls.Gesture:
					// Hold-style schemes fire on every frame the input is held while gripping,
					// with no timer.
					return inputted && GetGripped();
			}

			_TimeSinceWeb += Time.deltaTime;

			// For double-press schemes, a press more than 0.4 s after the last one resets the
			// timer to 0. A second press within 0.4 s fires if the hand is gripping, and the timer
			// jumps to 1.4 so a third quick press starts a new pair instead of firing again.
			if(inputted) {
				if(_TimeSinceWeb <= _WaitTime) {
					_TimeSinceWeb = _WaitTime * 3.5f;
					return GetGripped();
				} else _TimeSinceWeb = 0;
			} return false;
		}
		public void CreateJoint(RaycastHit hitInfo) {
			_WebJoint = gameObject.AddComponent<ConfigurableJoint>();

			// Only a non-kinematic body supplies mass for the damping, but the joint connects to
			// any hit rigidbody, kinematic ones included.
			Rigidbody hitBody = hitInfo.rigidbody && !hitInfo.rigidbody.isKinematic ? hitInfo.rigidbody : null;

			if(hitInfo.rigidbody) {
				_WebJoint.connectedBody = hitInfo.rigidbody;
			}

			// connectedBody is assigned before this call because SetWorldConnected converts the
			// point into that body's local space when one exists.
			SetWorldAnchor(_WebJoint, transform.position);
			SetWorldConnected(_WebJoint, hitInfo.point);
			SetLinearMotion(_WebJoint, ConfigurableJointMotion.Limited);
			SetLinearLimit(_WebJoint, hitInfo.distance, 1);

			// A body's mass counts as at least 1 and is multiplied by 10, so a 3 kg body gives 30
			// and static geometry gives 10. The limit-spring damper is 500000 times that, times
			// the pull strength.
			var hitMass = hitBody ? Mathf.Max(1, hitBody.mass) * 10 : 10;
			// With pully ropes on and pull strength 1, the drive spring is 50 × 500 = 25000. With
			// pully ropes off, it is 50.
			var forceMult = ModOptions._PullyRopes ? 500 * ModOptions._WebPullStrength : 1;
			SetSpringLimit(_WebJoint, 500000000, 500000 * hitMass * ModOptions._WebPullStrength);
			SetSpringDrive(_WebJoint, 50 * forceMult, 500, 1000);

			_WebJoint.enableCollision = true;

			_WebShootSource.pitch = Random.Range(0.87f, 1.1f);
			_WebShootSource.Play();

			_LineRenderer.gameObject.SetActive(true);

			_WebHint.gameObject.SetActive(false);

			// Reset to this web's length, since SetLinearLimit only ever lowers the value and may
			// keep a smaller one from the previous web.
			_LowestLimit = hitInfo.distance;
		}
		public void DestroyJoint() {
			if(_WebJoint) {
				// The release sound plays at the web's far end, which is read while the joint
				// still exists.
				_WebReleaseSource.transform.position = GetWorldConnected(_WebJoint);
				_WebReleaseSource.pitch = Random.Range(0.87f, 1.1f);
				_WebReleaseSource.Play();

				_LineRenderer.gameObject.SetActive(false);

				Destroy(_WebJoint);
			}
		}
		public void SetSpringDrive(ConfigurableJoint joint, float spring, float damper, float max) {
			JointDrive spring_Drive = new JointDrive();
			spring_Drive.positionSpring = spring;
			spring_Drive.positionDamper = damper;
			spring_Drive.maximumForce = max;
			joint.xDrive = spring_Drive;
			joint.yDrive = spring_Drive;
			joint.zDrive = spring_Drive;
		}
		public void SetSpringLimit(ConfigurableJoint joint, float spring, float damper) {
			// Joint limits and drives are structs, so each one is read, changed and assigned back.
			var limit = joint.linearLimitSpring;
			limit.spring = spring;
			limit.damper = damper;
			joint.linearLimitSpring = limit;
		}
		public void SetLinearLimit(ConfigurableJoint joint, float limit, float bounce) {
			var linear = joint.linearLimit;
			linear.limit = limit;
			linear.bounciness = bounce;
			joint.linearLimit = linear;

			if(limit < _LowestLimit) {
				_LowestLimit = limit;
			}
		}
		public void SetLinearMotion(ConfigurableJoint joint, ConfigurableJointMotion motion) {
			joint.xMotion = motion;
			joint.yMotion = motion;
			joint.zMotion = motion;
		}
		public void SetWorldAnchor(ConfigurableJoint joint, Vector3 anchor) {
			joint.anchor = joint.transform.InverseTransformPoint(anchor);
		}
		public void SetWorldConnected(ConfigurableJoint joint, Vector3 anchor) {
			// Turned off so Unity does not recompute the anchor. The anchor is stored in the
			// connected body's local space, or in world space when there is no body.
			joint.autoConfigureConnectedAnchor = false;
			joint.connectedAnchor = joint.connectedBody ? joint.connectedBody.transform.InverseTransformPoint(anchor) : anchor;
		}
		public Vector3 GetWorldAnchor(ConfigurableJoint joint) {
			return joint.transform.TransformPoint(joint.anchor);
		}
		public Vector3 GetWorldConnected(ConfigurableJoint joint) {
			return joint.connectedBody ? joint.connectedBody.transform.TransformPoint(joint.connectedAnchor) : joint.connectedAnchor;
		}
	}
}
