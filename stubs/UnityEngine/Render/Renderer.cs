// Stand-in for the engine's renderers (sprite, mesh, skinned mesh, line, trail): keep the values set on them; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		static readonly List<string> sortingLayers = new List<string> { "Default" };

		Material[] m_Materials = new Material[0];
		[System.NonSerialized]
		bool m_Instanced;

		public bool enabled = true;
		public int sortingOrder;
		public int sortingLayerID;

		public string sortingLayerName
		{
			get { return sortingLayerID >= 0 && sortingLayerID < sortingLayers.Count ? sortingLayers[sortingLayerID] : ""; }
			// An unknown name is added here as a new layer, and its id is its index in the list;
			// in the engine, layers come only from the project settings.
			set
			{
				int id = sortingLayers.IndexOf(value);
				if (id < 0)
				{
					id = sortingLayers.Count;
					sortingLayers.Add(value);
				}
				sortingLayerID = id;
			}
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { m_Materials = new Material[] { value }; m_Instanced = false; }
		}

		// As the engine does, reading material(s) gives this renderer its own copies of the shared materials.
		public Material[] materials
		{
			get
			{
				if (!m_Instanced)
				{
					m_Materials = System.Array.ConvertAll(m_Materials, m => m != null ? new Material(m) : null);
					m_Instanced = true;
				}
				return m_Materials;
			}
			set { m_Materials = value ?? new Material[0]; m_Instanced = true; }
		}

		public Material material
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set { m_Materials = new Material[] { value }; m_Instanced = true; }
		}

		// A point at the object's position; sprite renderers answer from their sprite.
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		public override Bounds bounds
		{
			get
			{
				if (sprite == null)
					return base.bounds;
				Bounds local = sprite.bounds;
				// The size is scaled but not rotated, so a rotated sprite does not get the
				// enclosing world box that the engine reports.
				return new Bounds(transform.TransformPoint(local.center), Vector3.Scale(local.size, transform.lossyScale));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;

		/// <summary>
		/// Copies the shared mesh's vertices unchanged; the engine bakes the current skinned pose.
		/// </summary>
		public void BakeMesh(Mesh mesh)
		{
			mesh.vertices = sharedMesh != null ? (Vector3[])sharedMesh.vertices.Clone() : new Vector3[0];
		}
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[2];

		public bool useWorldSpace = true;
		public Color startColor = Color.white;
		public Color endColor = Color.white;
		public float startWidth = 1f;
		public float endWidth = 1f;
		public float widthMultiplier = 1f;
		public AnimationCurve widthCurve = new AnimationCurve(new Keyframe(0f, 1f));

		public int positionCount
		{
			get { return m_Positions.Length; }
			set { System.Array.Resize(ref m_Positions, value); }
		}

		public void SetVertexCount(int count) { positionCount = count; }
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}

		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float minVertexDistance = 0.1f;
		public Color startColor = Color.white;
		public Color endColor = Color.white;
		public float startWidth = 1f;
		public float endWidth = 1f;
		public float widthMultiplier = 1f;

		public void Clear() { }
	}
}
