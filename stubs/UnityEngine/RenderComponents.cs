// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer, Light, Camera and Cloth (the real
// engine cannot be had here): they hold their settings; a camera projects points for real from its
// transform and a perspective projection over the screen; nothing is drawn or simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Behaviour
	{
		[SerializeField] Material[] m_Materials = new Material[0];
		// The copies this renderer made for `material`/`materials`; they are not copied again.
		readonly List<Material> _instances = new List<Material>();

		// As Unity, the array is copied in and out.
		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = (Material[])value.Clone(); }
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
					m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		// Reading `material` or `materials` gives this renderer its own copies of the shared
		// materials, made once per slot, as Unity does.
		public Material material
		{
			get
			{
				if (m_Materials.Length > 0)
					m_Materials[0] = Own(m_Materials[0]);
				return sharedMaterial;
			}
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++)
					m_Materials[i] = Own(m_Materials[i]);
				return sharedMaterials;
			}
		}

		Material Own(Material m)
		{
			if (m == null || _instances.Contains(m))
				return m;
			Material copy = Instantiate(m);
			copy.name = m.name + " (Instance)";
			_instances.Add(copy);
			return copy;
		}

		// Global illumination is not computed in the stand-in.
		public void UpdateGIMaterials()
		{
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		[SerializeField] float[] m_BlendShapeWeights = new float[0];
		[SerializeField] Bounds m_LocalBounds;

		public Bounds localBounds
		{
			get { return m_LocalBounds; }
			set { m_LocalBounds = value; }
		}

		public void SetBlendShapeWeight(int index, float value)
		{
			if (index >= m_BlendShapeWeights.Length)
				Array.Resize(ref m_BlendShapeWeights, index + 1);
			m_BlendShapeWeights[index] = value;
		}

		public float GetBlendShapeWeight(int index)
		{
			return index < m_BlendShapeWeights.Length ? m_BlendShapeWeights[index] : 0f;
		}
	}

	public sealed class Light : Behaviour
	{
		public float intensity = 1f;
		public float range = 10f;
		public float spotAngle = 30f;
		public Color color = Color.white;
		public float shadowStrength = 1f;
	}

	public sealed class Cloth : Behaviour
	{
		public Vector3 externalAcceleration;

		// No cloth is simulated, so there is no motion to forget.
		public void ClearTransformMotion()
		{
		}
	}

	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;

		// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get { return AllLive<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera")); }
		}

		public float aspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		// x and y from 0 to 1 across the view (left-bottom to right-top), z the depth in world units
		// in front of the camera; the camera's scale plays no part, as in Unity.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * p.z;
			return new Vector3(0.5f + 0.5f * p.x / (h * aspect), 0.5f + 0.5f * p.y / h, p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}
}
