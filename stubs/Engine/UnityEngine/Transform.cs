// Stand-in for Unity's Transform: hierarchy, local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				Vector3 s = lossyScale;
				SetParentLocal(value);
				rotation = r;
				localScale = parentTransform == null ? s : Vector3.Divide(s, parentTransform.lossyScale);
				position = p;
			}
		}

		internal void SetParentLocal(Transform value)
		{
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = value;
			if (value != null) value.children.Add(this);
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		/// <summary>
		/// Internal in this stub, though public in Unity.
		/// </summary>
		internal Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : Quaternion.Mul(parentTransform.rotation, localRotation); }
			set { localRotation = parentTransform == null ? value : Quaternion.Mul(Quaternion.Inverse(parentTransform.rotation), value); }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value.x, value.y, value.z); } }
		public Vector3 forward { get { return Quaternion.Rotate(rotation, Vector3.forward); } }
		public Vector3 right { get { return Quaternion.Rotate(rotation, Vector3.right); } }
		public Vector3 up
		{
			get { return Quaternion.Rotate(rotation, Vector3.up); }
			set
			{
				// the shortest turn that brings up onto the new direction
				Vector3 axis = Vector3.Cross(Vector3.up, value);
				float angle = Vector3.Angle(Vector3.up, value);
				rotation = Quaternion.AngleAxis(angle, axis.magnitude > 1e-6f ? axis : Vector3.right);
			}
		}

		/// <summary>
		/// TransformPoint and InverseTransformPoint are internal here, though Unity makes both
		/// public.
		/// </summary>
		internal Vector3 TransformPoint(Vector3 p) { return position + Quaternion.Rotate(rotation, Vector3.Scale(lossyScale, p)); }
		internal Vector3 InverseTransformPoint(Vector3 p) { return Vector3.Divide(Quaternion.Rotate(Quaternion.Inverse(rotation), p - position), lossyScale); }
		public Vector3 TransformDirection(Vector3 direction) { return Quaternion.Rotate(rotation, direction); }

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir.magnitude > 0) rotation = Quaternion.LookRotation(dir);
		}

		public void Rotate(Vector3 eulerAngles) { localRotation = Quaternion.Mul(localRotation, Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z)); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 axis, float angle) { localRotation = Quaternion.Mul(localRotation, Quaternion.AngleAxis(angle, axis)); }

		public void Translate(Vector3 translation) { position = position + TransformDirection(translation); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		/// <summary>
		/// Destroying a Transform here destroys its whole owner, whereas Unity refuses to destroy a
		/// Transform component and logs an error.
		/// </summary>
		internal override void DestroyNow() { owner.DestroyNow(); }
	}
}
