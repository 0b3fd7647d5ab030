// Stand-in for the Unity engine's physics: Rigidbody, colliders, Physics.Raycast and OnTriggerEnter.
// A plain stand-in written from the game's calls, not Unity's physics engine: simple shapes (a
// SphereCollider is a sphere, any other collider the unit box of its transform, so a MeshCollider
// stands for a mesh whose bounds the transform's scale gives), one integration step per fixed step
// and no collision response. After each FixedUpdate non-kinematic bodies move their Transform by
// their velocities, then overlapping pairs with a trigger in them get OnTriggerEnter once per entry.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum ForceMode { Force, Impulse }

	public sealed class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public Vector3 velocity;
		/// Radians per second around a world axis.
		public Vector3 angularVelocity;
		public bool isKinematic;

		Vector3 m_force;
		Vector3 m_torque;

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void AddRelativeForce(Vector3 force) { m_force += transform.TransformDirection(force); }
		public void AddRelativeTorque(Vector3 torque) { m_torque += transform.TransformDirection(torque); }

		/// The body's inertia is taken as its mass on every axis.
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			Vector3 torque = Vector3.Cross(position - transform.position, force);
			if (mode == ForceMode.Impulse) {
				velocity += force / mass;
				angularVelocity += torque / mass;
			} else {
				m_force += force;
				m_torque += torque;
			}
		}

		internal void Integrate(float dt)
		{
			if (!isKinematic) {
				velocity = (velocity + m_force / mass * dt) * Mathf.Clamp01(1f - drag * dt);
				angularVelocity = (angularVelocity + m_torque / mass * dt) * Mathf.Clamp01(1f - angularDrag * dt);
				transform.position += velocity * dt;
				transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
			}
			m_force = m_torque = Vector3.zero;
		}
	}

	/// A plain class, so that a prefab file gives it as { "name": "metal" }.
	public class PhysicMaterial
	{
		public string name = "";
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial sharedMaterial = new PhysicMaterial();

		/// The collider's own instance of its shared material.
		public PhysicMaterial material { get { return new PhysicMaterial { name = sharedMaterial.name + " (Instance)" }; } }

		/// The nearest point of the shape to p (p itself when inside).
		internal virtual Vector3 Closest(Vector3 p)
		{
			Vector3 l = transform.InverseTransformPoint(p);
			for (int i = 0; i < 3; i++) {
				l[i] = Mathf.Clamp(l[i], -0.5f, 0.5f);
			}
			return transform.TransformPoint(l);
		}

		/// Where a ray of unit direction enters the shape; a ray starting inside hits nothing.
		internal virtual bool Cast(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
		{
			Vector3 o = transform.InverseTransformPoint(origin);
			Vector3 d = transform.InverseTransformPoint(origin + dir) - o;
			float near = float.MinValue, far = float.MaxValue;
			int axis = 0;
			for (int i = 0; i < 3; i++) {
				if (Mathf.Abs(d[i]) < 1e-9f) {
					if (Mathf.Abs(o[i]) > 0.5f) {
						far = -1f;
					}
					continue;
				}
				float t1 = (-0.5f * Mathf.Sign(d[i]) - o[i]) / d[i], t2 = (0.5f * Mathf.Sign(d[i]) - o[i]) / d[i];
				if (t1 > near) {
					near = t1;
					axis = i;
				}
				far = Mathf.Min(far, t2);
			}
			Vector3 n = Vector3.zero;
			n[axis] = -Mathf.Sign(d[axis]);
			normal = transform.TransformDirection(n);
			distance = near;
			return near >= 0f && near <= far;
		}
	}

	public sealed class SphereCollider : Collider
	{
		public float radius = 0.5f;

		float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		}

		internal override Vector3 Closest(Vector3 p)
		{
			Vector3 c = transform.position, offset = p - c;
			return offset.magnitude <= WorldRadius ? p : c + offset.normalized * WorldRadius;
		}

		internal override bool Cast(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
		{
			Vector3 m = origin - transform.position;
			float r = WorldRadius, b = Vector3.Dot(m, dir), disc = b * b - m.sqrMagnitude + r * r;
			distance = disc < 0f ? -1f : -b - Mathf.Sqrt(disc);
			normal = (m + dir * distance) / r;
			return m.sqrMagnitude > r * r && distance >= 0f;
		}
	}

	public sealed class MeshCollider : Collider
	{
		public bool convex;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
		/// The Transform of the Rigidbody the collider belongs to, else the collider's own.
		public Transform transform { get; internal set; }
	}

	public static class Physics
	{
		static HashSet<(int, int)> s_touching = new HashSet<(int, int)>();

		/// Runs as the engine stand-in loads: the physics step follows each FixedUpdate.
#pragma warning disable CA2255
		[ModuleInitializer]
		internal static void Hook() { Engine.fixedStep += Step; }

		/// The nearest collider in the mask that the ray enters within maxDistance.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			foreach (Collider c in Colliders()) {
				float distance;
				Vector3 normal;
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && dir != Vector3.zero && c.Cast(origin, dir, out distance, out normal)
					&& distance <= maxDistance && (hitInfo.collider == null || distance < hitInfo.distance)) {
					hitInfo = new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, collider = c, transform = Body(c) };
				}
			}
			return hitInfo.collider != null;
		}

		static Transform Body(Collider c)
		{
			Rigidbody body = c.GetComponentInParent<Rigidbody>();
			return body != null ? body.transform : c.transform;
		}

		/// Enabled colliders on active objects.
		static List<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in Engine.Live()) {
				if (go.activeInHierarchy) {
					list.AddRange(Array.FindAll(go.GetComponents<Collider>(), c => c.enabled));
				}
			}
			return list;
		}

		static bool Inside(Collider c, Vector3 p) { return (c.Closest(p) - p).sqrMagnitude < 1e-4f; }

		static void Step()
		{
			foreach (GameObject go in Engine.Live()) {
				if (go.activeInHierarchy) {
					foreach (Rigidbody body in go.GetComponents<Rigidbody>()) {
						body.Integrate(Time.fixedDeltaTime);
					}
				}
			}
			List<Collider> colliders = Colliders();
			HashSet<(int, int)> touching = new HashSet<(int, int)>();
			for (int i = 0; i < colliders.Count; i++) {
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider a = colliders[i], b = colliders[j];
					if ((a.isTrigger || b.isTrigger) && Body(a) != Body(b)
						&& (Inside(a, b.Closest(a.transform.position)) || Inside(b, a.Closest(b.transform.position)))) {
						touching.Add((a.GetInstanceID(), b.GetInstanceID()));
						if (!s_touching.Contains((a.GetInstanceID(), b.GetInstanceID()))) {
							a.SendMessage("OnTriggerEnter", b);
							b.SendMessage("OnTriggerEnter", a);
						}
					}
				}
			}
			s_touching = touching;
		}
	}
}
