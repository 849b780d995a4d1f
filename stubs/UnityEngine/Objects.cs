// Stand-in for Unity's scene objects: game objects, their components and transforms, and the mesh
// parts, which hold what is set on them. Only the members that src/ and example/ call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Q = System.Numerics.Quaternion;
using V = System.Numerics.Vector3;

namespace UnityEngine {
	public class GameObject {
		List<Component> components = new List<Component>();
		public Transform transform;

		public GameObject () { transform = AddComponent<Transform>(); }

		public T AddComponent<T> () where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T> () where T : Component { return components.OfType<T>().FirstOrDefault(); }

		public T GetComponentInChildren<T> () where T : Component {
			return GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
		}
	}

	public class Component {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T> () where T : Component { return gameObject.GetComponent<T>(); }

		// Calls this component's method of that name, as Unity calls Awake, Update and OnGUI.
		public void SendMessage (string methodName) { Call(methodName); }
		internal object Call (string methodName) {
			return GetType().GetMethod(methodName, BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic).Invoke(this, null);
		}
	}

	public class MonoBehaviour : Component {
		List<IEnumerator> coroutines = new List<IEnumerator>();

		/// <summary>
		/// Unlike Unity, which runs the coroutine to its first yield at once, this only queues it,
		/// so nothing runs until StepCoroutines.
		/// </summary>
		public void StartCoroutine (string methodName) { coroutines.Add((IEnumerator)Call(methodName)); }

		// Moves each coroutine on one step; the example calls it once a frame.
		public void StepCoroutines () {
			foreach (IEnumerator coroutine in coroutines.ToArray()) if (!coroutine.MoveNext()) coroutines.Remove(coroutine);
		}
	}

	public class Transform : Component {
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		Q localRotation = Q.Identity;
		public Vector3 localPosition;

		public Transform parent {
			get { return parentTransform; }
			// Unlike Unity, this keeps localPosition rather than the world position, never removes
			// the transform from an old parent's children, and throws on null.
			set { parentTransform = value; value.children.Add(this); }
		}

		Q rotation { get { return parent == null ? localRotation : parent.rotation * localRotation; } }

		public Vector3 position {
			get { return parent == null ? localPosition : U(N(parent.position) + V.Transform(N(localPosition), parent.rotation)); }
			set { localPosition = parent == null ? value : U(V.Transform(N(value) - N(parent.position), Q.Inverse(parent.rotation))); }
		}

		// Euler angles in degrees, turned about z, then x, then y, as in Unity.
		public void Rotate (Vector3 eulers, Space relativeTo = Space.Self) {
			Q turn = Q.CreateFromYawPitchRoll(eulers.y*MathF.PI/180, eulers.x*MathF.PI/180, eulers.z*MathF.PI/180);
			Q above = parent == null ? Q.Identity : parent.rotation;
			localRotation = relativeTo == Space.Self ? localRotation * turn : Q.Inverse(above) * turn * above * localRotation;
		}

		public void Translate (Vector3 translation, Space relativeTo) {
			V move = relativeTo == Space.Self ? V.Transform(N(translation), rotation) : N(translation);
			position = U(N(position) + move);
		}

		static V N (Vector3 v) { return new V(v.x, v.y, v.z); }
		static Vector3 U (V v) { return new Vector3(v.X, v.Y, v.Z); }
	}

	public class Camera : Component { }

	public class Mesh {
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv;
		public int[] triangles;
		/// <summary>
		/// This does nothing, while Unity's computes vertex normals from the triangles.
		/// </summary>
		public void RecalculateNormals () { }
	}

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public class MeshRenderer : Component {
		public bool enabled = true;
		public Material material;
	}

	public class Material {
		public Texture2D mainTexture;
	}
}
