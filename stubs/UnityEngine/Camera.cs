// Stand-in for the Unity engine's Camera and Ray. A plain stand-in written from the game's calls,
// not Unity itself: nothing is rendered, but a camera projects with a real perspective over
// Screen.width x Screen.height, looking along its transform's forward (+z) axis.
using System;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public sealed class Camera : Behaviour
	{
		/// The vertical field of view in degrees.
		public float fieldOfView = 60f;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

		/// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.Live()) {
					Camera c = go.tag == "MainCamera" && go.activeInHierarchy ? go.GetComponent<Camera>() : null;
					if (c != null && c.enabled) {
						return c;
					}
				}
				return null;
			}
		}

		/// Screen pixels per unit of view-space x/z or y/z.
		float scale { get { return Screen.height * 0.5f / (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }

		/// Pixels from the bottom left; z is the distance in front of the camera (negative behind it).
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(Screen.width * 0.5f + p.x / p.z * scale, Screen.height * 0.5f + p.y / p.z * scale, p.z);
		}

		/// The ray from the camera through a screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 p = new Vector3((position.x - Screen.width * 0.5f) / scale, (position.y - Screen.height * 0.5f) / scale, 1f);
			return new Ray(transform.position, transform.rotation * p);
		}
	}
}
