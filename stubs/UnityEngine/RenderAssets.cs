// Stand-in for Unity's rendering assets Shader, Texture, Texture2D, Sprite, Material,
// MaterialPropertyBlock, Mesh and Graphics (the real engine cannot be had here): they hold the values
// set on them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

		// One id per property name, the same for the whole run.
		public static int PropertyToID(string name)
		{
			lock (_ids)
			{
				if (!_ids.TryGetValue(name, out int id))
					_ids[name] = id = _ids.Count + 1;
				return id;
			}
		}
	}

	public class Texture : Object
	{
		protected Texture()
		{
		}
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
		}
	}

	public sealed class Sprite : Object
	{
		[SerializeField] Rect _rect;

		public Rect rect { get { return _rect; } }

		Sprite()
		{
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { _rect = rect };
		}
	}

	// Shader property values by id, as a material or a property block holds them. Serializable, so
	// that Object.Instantiate gives a copied material a list of its own.
	[Serializable]
	internal sealed class ShaderValues
	{
		List<KeyValuePair<int, object>> _list = new List<KeyValuePair<int, object>>();

		public T Get<T>(int id)
		{
			foreach (var kv in _list)
				if (kv.Key == id && kv.Value is T v)
					return v;
			return default(T);
		}

		public void Set(int id, object value)
		{
			_list.RemoveAll(kv => kv.Key == id);
			_list.Add(new KeyValuePair<int, object>(id, value));
		}
	}

	public class Material : Object
	{
		static readonly int _colorId = Shader.PropertyToID("_Color");

		[SerializeField] ShaderValues _values = new ShaderValues();
		[SerializeField] List<string> _keywords = new List<string>();

		Material()
		{
		}

		public Material(Shader shader)
		{
		}

		public Color color
		{
			get { return GetColor(_colorId); }
			set { SetColor(_colorId, value); }
		}

		public void SetColor(int nameID, Color value) { _values.Set(nameID, value); }
		public Color GetColor(int nameID) { return _values.Get<Color>(nameID); }

		public void EnableKeyword(string keyword)
		{
			if (!_keywords.Contains(keyword))
				_keywords.Add(keyword);
		}
	}

	public sealed class MaterialPropertyBlock
	{
		readonly ShaderValues _values = new ShaderValues();

		public void SetColor(int nameID, Color value) { _values.Set(nameID, value); }
		public Color GetColor(int nameID) { return _values.Get<Color>(nameID); }
		public void SetTexture(int nameID, Texture value) { _values.Set(nameID, value); }
	}

	public sealed class Mesh : Object
	{
		[SerializeField] Vector3[] _vertices = new Vector3[0];
		[SerializeField] Vector2[] _uv = new Vector2[0];
		[SerializeField] int[] _triangles = new int[0];

		// As Unity, the arrays are copied in and out.
		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }

		public void RecalculateBounds()
		{
		}
	}

	public static class Graphics
	{
		// Nothing is drawn in the stand-in.
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties, bool castShadows)
		{
		}
	}
}
