// Stands in for Unity's engine (UnityEngine): renderers, sound, animation and particles keep their settings; nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material ownMaterial;

		public Material material
		{
			get
			{
				if(ownMaterial == null)
				{
					ownMaterial = new Material();
				}
				return ownMaterial;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Color color;
		public Texture mainTexture;
		public Shader shader;
		public int renderQueue;

		public void SetColor(string propertyName, Color value)
		{
			colors[propertyName] = value;
		}

		public Color GetColor(string propertyName)
		{
			Color value;
			colors.TryGetValue(propertyName, out value);
			return value;
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}

	public class Texture : Object
	{
	}

	public class GUITexture : Component
	{
		public Texture texture;
		public Rect pixelInset;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices;
		public Vector2[] uv;
		public Vector3[] normals;
		public int[] triangles;
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool loop;
		public bool isPlaying;

		public void Play()
		{
			// Play only sets isPlaying, which never turns false again in this stub; in Unity it
			// turns false when a non-looping clip ends or the source stops.
			isPlaying = true;
		}
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class AnimationState
	{
		public float speed = 1;
	}

	public class Animation : Component
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playing;

		public AnimationState this[string name]
		{
			get
			{
				if(!states.ContainsKey(name))
				{
					states[name] = new AnimationState();
				}
				return states[name];
			}
		}

		public bool Play(string animation)
		{
			playing = animation;
			return true;
		}

		public bool IsPlaying(string name)
		{
			// True for the last name passed to Play, with no end; Unity's IsPlaying turns false
			// once that animation stops.
			return playing == name;
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit;
		public bool enabled;

		public void ClearParticles()
		{
		}
	}
}
