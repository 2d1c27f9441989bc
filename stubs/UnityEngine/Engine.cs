// Stand-in for the engine's player loop: keeps the live objects, sends the per-component messages by name,
// steps coroutines and invokes, destroys at the end of the frame, loads the scenes the host registered,
// and clones objects for Instantiate. Used by the host and by tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		public const float Step = 1f / 60f;

		internal sealed class Invocation
		{
			public string method;
			public float due;
			public int frame;
		}

		sealed class SceneOp
		{
			public string name;
			public int index;
			public bool unload;
			public Scene scene;
			public LoadSceneMode mode;
			public AsyncOperation op;
			public int frame;
		}

		sealed class SceneEntry
		{
			public int index;
			public string name;
			public Action setup;
		}

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<SceneEntry> sceneEntries = new List<SceneEntry>();
		static readonly List<SceneOp> sceneOps = new List<SceneOp>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		static int assetDepth;
		static bool inFrame;

		// ---- host / test API ----

		/// <summary>Registers what scene <paramref name="index"/> (named <paramref name="name"/>) holds: <paramref name="setup"/> creates its objects.</summary>
		public static void RegisterScene(int index, string name, Action setup)
		{
			sceneEntries.RemoveAll(e => e.index == index || e.name == name);
			sceneEntries.Add(new SceneEntry { index = index, name = name, setup = setup });
		}

		/// <summary>Runs <paramref name="build"/> with every game object, component and scriptable object made inside it being an asset: outside all scenes, sent no messages, usable as a prefab.</summary>
		public static void MakeAssets(Action build)
		{
			assetDepth++;
			try
			{
				build();
			}
			finally
			{
				assetDepth--;
			}
		}

		/// <summary>Makes one asset game object (see <see cref="MakeAssets"/>).</summary>
		public static GameObject NewAsset(string name)
		{
			GameObject go = null;
			MakeAssets(() => go = new GameObject(name));
			return go;
		}

		public static bool QuitRequested { get; internal set; }

		/// <summary>Runs one frame.</summary>
		public static void Frame()
		{
			Time.BeginFrame();
			inFrame = true;
			Input.Step();
			RunSceneOps();
			RunStarts();
			Physics.Simulate();
			RunStarts();
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && Runs(mb))
					Call(mb, "Update");
			RunInvokes();
			RunRoutines(false);
			Animator.Tick();
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && Runs(mb))
					Call(mb, "LateUpdate");
			RunRoutines(true);
			RunDestroyQueue();
			inFrame = false;
			Time.EndFrame();
		}

		/// <summary>Runs <paramref name="count"/> frames.</summary>
		public static void Frames(int count)
		{
			for (int i = 0; i < count && !QuitRequested; i++)
				Frame();
		}

		/// <summary>Sends OnApplicationQuit to every live script, as the engine does when the program ends.</summary>
		public static void Shutdown()
		{
			// Only OnApplicationQuit is sent, while Unity at exit also sends OnDisable and
			// OnDestroy to the scripts still alive.
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed)
					Call(mb, "OnApplicationQuit");
		}

		/// <summary>Forgets every object, scene, registration and state, for a fresh start (tests).</summary>
		public static void Reset()
		{
			objects.Clear();
			behaviours.Clear();
			pendingStart.Clear();
			routines.Clear();
			destroyQueue.Clear();
			sceneEntries.Clear();
			sceneOps.Clear();
			assetDepth = 0;
			inFrame = false;
			QuitRequested = false;
			SceneManager.Reset();
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			PlayerPrefs.Reset();
			// A fixed seed makes every run after Reset draw the same numbers, unlike Unity, which
			// picks a random seed at startup.
			Random.InitState(0);
		}

		// ---- objects ----

		internal static List<GameObject> LiveObjects()
		{
			List<GameObject> list = new List<GameObject>(objects.Count);
			foreach (GameObject go in objects)
				if (!go.destroyed)
					list.Add(go);
			return list;
		}

		internal static bool IsLive(GameObject go) => go != null && !go.isAsset && !go.destroyed;

		internal static void Created(GameObject go)
		{
			if (assetDepth > 0)
			{
				go.isAsset = true;
				return;
			}
			go.sceneOf = SceneManager.SceneForNewObjects();
			objects.Add(go);
		}

		internal static Component MakeComponent(Type type, GameObject go)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			return c;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && go.GetComponent(t) == null)
						go.AddComponent(t);
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type.IsInstanceOfType(go.transform))
					return go.transform;
				return ReplaceTransform(go, type);
			}
			Component c = MakeComponent(type, go);
			go.components.Add(c);
			if (c is MonoBehaviour mb && !go.isAsset)
			{
				behaviours.Add(mb);
				if (go.activeInHierarchy)
					Activate(mb);
			}
			return c;
		}

		static Transform ReplaceTransform(GameObject go, Type type)
		{
			Transform old = go.transform;
			Transform t = (Transform)MakeComponent(type, go);
			t.localPosition = old.localPosition;
			t.localRotation = old.localRotation;
			t.localScale = old.localScale;
			t.parentT = old.parentT;
			if (t.parentT != null)
				t.parentT.children[t.parentT.children.IndexOf(old)] = t;
			foreach (Transform c in old.children)
			{
				c.parentT = t;
				t.children.Add(c);
			}
			old.children.Clear();
			old.destroyed = true;
			go.components[go.components.IndexOf(old)] = t;
			go.transform = t;
			return t;
		}

		internal static void Reparented(GameObject child, GameObject parent)
		{
			Scene s = parent.transform.root.gameObject.sceneOf;
			foreach (Transform t in child.transform.Hierarchy())
				t.gameObject.sceneOf = s;
		}

		internal static void KeepOnLoad(Object target)
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			if (go == null || go.isAsset)
				return;
			Transform root = go.transform.root;
			foreach (Transform t in root.Hierarchy())
				t.gameObject.sceneOf = SceneManager.KeepScene;
		}

		/// <summary>
		/// The object gets no message here, whereas Unity's ScriptableObject.CreateInstance sends
		/// it Awake and OnEnable.
		/// </summary>
		internal static ScriptableObject MakeScriptable(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);

		// ---- messages ----

		static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.go.activeInHierarchy && IsLive(mb.go);

		static void Activate(MonoBehaviour mb)
		{
			if (mb.destroyed || !mb.go.activeInHierarchy)
				return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.destroyed || !mb.go.activeInHierarchy || !mb.enabled || mb.enableSent)
				return;
			mb.enableSent = true;
			Call(mb, "OnEnable");
			if (!mb.started && !pendingStart.Contains(mb))
				pendingStart.Add(mb);
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (!mb.enableSent)
				return;
			mb.enableSent = false;
			Call(mb, "OnDisable");
		}

		internal static void ActivationChanged(GameObject go)
		{
			if (!IsLive(go))
				return;
			foreach (Transform t in go.transform.Hierarchy())
			{
				GameObject g = t.gameObject;
				bool active = g.activeInHierarchy;
				foreach (Component c in g.components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb.destroyed)
						continue;
					if (active)
						Activate(mb);
					else
					{
						Deactivate(mb);
						mb.StopAllCoroutines();
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || mb.go == null || !IsLive(mb.go) || !mb.awoken || !mb.go.activeInHierarchy)
				return;
			if (mb.enabled)
				Activate(mb);
			else
				Deactivate(mb);
		}

		static void RunStarts()
		{
			while (pendingStart.Count > 0)
			{
				bool any = false;
				foreach (MonoBehaviour mb in pendingStart.ToArray())
				{
					if (mb.destroyed || mb.started)
					{
						pendingStart.Remove(mb);
						continue;
					}
					if (!Runs(mb))
						continue;
					pendingStart.Remove(mb);
					mb.started = true;
					any = true;
					Call(mb, "Start");
				}
				if (!any)
					break;
			}
		}

		static MethodInfo[] Methods(Type type, string name)
		{
			(Type, string) key = (type, name);
			if (methodCache.TryGetValue(key, out MethodInfo[] found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			found = list.ToArray();
			methodCache[key] = found;
			return found;
		}

		static MethodInfo Find(object target, string name, object arg, bool withArg)
		{
			MethodInfo zero = null;
			foreach (MethodInfo m in Methods(target.GetType(), name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
					zero = zero ?? m;
				else if (withArg && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
					return m;
			}
			return zero;
		}

		static object Invoke(MethodInfo m, object target, object arg)
		{
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return null;
		}

		/// <summary>Calls an engine message (no argument) on a script; an IEnumerator Start runs as a coroutine.</summary>
		static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = Find(mb, name, null, false);
			if (m == null)
				return;
			object r = Invoke(m, mb, null);
			if (r is IEnumerator e && !mb.destroyed)
				StartRoutine(mb, e, null);
		}

		internal static object CallByName(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = Find(mb, name, arg, true);
			if (m == null)
				return null;
			return Invoke(m, mb, arg);
		}

		/// <summary>Calls method <paramref name="name"/> on every script of an active live game object; true if one had it.</summary>
		internal static bool SendToObject(GameObject go, string name, object arg)
		{
			if (!IsLive(go) || !go.activeInHierarchy)
				return false;
			bool any = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed)
					continue;
				MethodInfo m = Find(c, name, arg, true);
				if (m == null)
					continue;
				any = true;
				Invoke(m, c, arg);
			}
			return any;
		}

		// ---- coroutines and invokes ----

		internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (mb.destroyed || !IsLive(mb.go) || !mb.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = mb, root = routine, methodName = methodName };
			c.stack.Push(routine);
			mb.coroutines.Add(c);
			routines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					c.Stop();
					break;
				}
				if (c.done)
					break;
				if (!moved)
				{
					c.stack.Pop();
					if (c.stack.Count == 0)
					{
						c.Stop();
						routines.Remove(c);
						foreach (Coroutine w in routines.ToArray())
							if (w.waitFor == c && !w.done)
								Advance(w);
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				c.waitFor = y;
				c.waitFrame = Time.frameCount;
				if (y is WaitForSeconds ws)
					c.waitUntil = Time.time + ws.seconds;
				else if (y is WaitForSecondsRealtime wr)
					c.waitUntil = Time.unscaledTime + wr.seconds;
				return;
			}
			routines.Remove(c);
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object y = c.waitFor;
			if (y is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame || Time.frameCount <= c.waitFrame)
				return false;
			if (y is WaitForSeconds)
				return Time.time >= c.waitUntil - 1e-5f;
			if (y is WaitForSecondsRealtime)
				return Time.unscaledTime >= c.waitUntil - 1e-5f;
			if (y is Coroutine other)
				return other.done;
			if (y is AsyncOperation op)
				return op.isDone;
			return true;
		}

		static void RunRoutines(bool endOfFrame)
		{
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.done)
				{
					routines.Remove(c);
					continue;
				}
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy)
				{
					c.Stop();
					routines.Remove(c);
					continue;
				}
				if (Ready(c, endOfFrame))
					Advance(c);
			}
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float time)
		{
			mb.invokes.Add(new Invocation { method = method, due = Time.time + time, frame = Time.frameCount });
		}

		static void RunInvokes()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.invokes.Count == 0 || mb.destroyed)
					continue;
				foreach (Invocation i in mb.invokes.ToArray())
				{
					if (i.frame >= Time.frameCount || Time.time < i.due - 1e-5f || !mb.invokes.Contains(i))
						continue;
					mb.invokes.Remove(i);
					if (CallByName(mb, i.method, null) == null && Find(mb, i.method, null, false) == null)
						Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + i.method + " couldn't be called.");
				}
			}
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			if ((object)obj == null || obj.destroyed)
				return;
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroyQueue()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (KeyValuePair<Object, float> e in destroyQueue.ToArray())
				{
					if (e.Value > Time.time + 1e-5f && !e.Key.destroyed)
						continue;
					destroyQueue.Remove(e);
					DestroyNow(e.Key);
					any = true;
				}
			}
		}

		/// <summary>
		/// Any other object, such as a ScriptableObject, only gets its destroyed flag, whereas
		/// Unity sends a ScriptableObject OnDisable and OnDestroy when it is destroyed.
		/// </summary>
		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed)
				return;
			if (obj is GameObject go)
			{
				List<Transform> all = new List<Transform>(go.transform.Hierarchy());
				foreach (Transform t in all)
					foreach (Component c in t.gameObject.components.ToArray())
						if (c is MonoBehaviour mb)
							Deactivate(mb);
				foreach (Transform t in all)
				{
					foreach (Component c in t.gameObject.components.ToArray())
						Finish(c);
					objects.Remove(t.gameObject);
					t.gameObject.destroyed = true;
				}
				if (go.transform.parentT != null)
					go.transform.parentT.children.Remove(go.transform);
				go.transform.parentT = null;
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the game object instead.");
			else if (obj is Component comp)
			{
				if (comp is MonoBehaviour mb)
					Deactivate(mb);
				Finish(comp);
				comp.go?.components.Remove(comp);
			}
			else
				obj.destroyed = true;
		}

		static void Finish(Component c)
		{
			if (c.destroyed)
				return;
			if (c is MonoBehaviour mb)
			{
				if (mb.awoken)
					Call(mb, "OnDestroy");
				mb.StopAllCoroutines();
				mb.invokes.Clear();
				behaviours.Remove(mb);
				pendingStart.Remove(mb);
			}
			c.destroyed = true;
		}

		// ---- scenes ----

		static SceneEntry Entry(string name, int index)
		{
			SceneEntry e = name != null ? sceneEntries.Find(x => x.name == name) : sceneEntries.Find(x => x.index == index);
			if (e == null)
				Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings.");
			return e;
		}

		internal static AsyncOperation QueueLoad(string name, int index, LoadSceneMode mode)
		{
			SceneEntry e = Entry(name, index);
			if (e == null)
				return null;
			AsyncOperation op = new AsyncOperation();
			sceneOps.Add(new SceneOp { name = e.name, index = e.index, mode = mode, op = op, frame = RequestFrame });
			return op;
		}

		internal static AsyncOperation QueueUnload(Scene scene)
		{
			if (!scene.IsValid() || !scene.isLoaded)
			{
				Debug.LogError("Scene to unload is invalid");
				return null;
			}
			if (SceneManager.sceneCount <= 1)
			{
				Debug.LogWarning("Unloading the last loaded scene " + scene.name + " is not supported.");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			sceneOps.Add(new SceneOp { unload = true, scene = scene, op = op, frame = RequestFrame });
			return op;
		}

		// A request made between frames is served by the next frame; one made during a frame, by the frame after.
		static int RequestFrame => inFrame ? Time.frameCount : Time.frameCount - 1;

		static void RunSceneOps()
		{
			while (sceneOps.Count > 0)
			{
				SceneOp s = sceneOps[0];
				if (s.frame >= Time.frameCount)
					break;
				sceneOps.RemoveAt(0);
				if (s.unload)
				{
					DestroyScene(s.scene);
					SceneManager.Unloaded(s.scene);
				}
				else
					LoadNow(s);
				s.op.Finish();
			}
		}

		static void DestroyScene(Scene scene)
		{
			foreach (GameObject go in LiveObjects())
				if (go.transform.parentT == null && go.sceneOf == scene)
					DestroyNow(go);
		}

		static void LoadNow(SceneOp s)
		{
			if (s.mode == LoadSceneMode.Single)
			{
				foreach (Scene old in SceneManager.LoadedScenes())
					DestroyScene(old);
				foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
					if (d.Key.destroyed)
						destroyQueue.Remove(d);
				Time.LevelLoaded();
			}
			Scene scene = SceneManager.Loading(s.name, s.index, s.mode);
			SceneEntry e = sceneEntries.Find(x => x.index == s.index);
			try
			{
				e?.setup?.Invoke();
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
			finally
			{
				SceneManager.Loaded(scene, s.mode);
			}
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation, bool worldSpace)
		{
			if ((object)original == null || original.destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original is Component comp ? comp.gameObject : original as GameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			if (src == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject root = CloneObject(src, map);
			foreach (KeyValuePair<Object, Object> p in new List<KeyValuePair<Object, Object>>(map))
				if (p.Key is Component c)
					CopyFields(c, p.Value, map);
			root.name = src.name + "(Clone)";
			Transform rt = root.transform;
			if (parent != null)
			{
				rt.parentT = parent;
				parent.children.Add(rt);
				if (!root.isAsset)
					Reparented(root, parent.gameObject);
			}
			if (place)
			{
				rt.position = position;
				rt.rotation = rotation;
			}
			else if (parent == null || worldSpace)
			{
				rt.position = src.transform.position;
				rt.rotation = src.transform.rotation;
			}
			if (!root.isAsset)
				ActivationChanged(root);
			return map[original];
		}

		static GameObject CloneObject(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			if (go.transform.GetType() != src.transform.GetType())
				ReplaceTransform(go, src.transform.GetType());
			go.activeSelfFlag = src.activeSelfFlag;
			go.tag = src.tag;
			go.layer = src.layer;
			go.hideFlags = src.hideFlags;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component n = MakeComponent(c.GetType(), go);
				if (c is Behaviour b)
					((Behaviour)n).SetEnabledSilently(b.enabled);
				go.components.Add(n);
				if (n is MonoBehaviour mb && !go.isAsset)
					behaviours.Add(mb);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject cc = CloneObject(child.gameObject, map);
				cc.transform.parentT = go.transform;
				go.transform.children.Add(cc.transform);
			}
			return go;
		}

		static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject), typeof(object) };

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			for (Type t = src.GetType(); t != null && Array.IndexOf(engineBases, t) < 0; t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					if (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
						continue;
					if (!Copyable(f.FieldType, engineType))
						continue;
					f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
				}
			}
		}

		static bool Copyable(Type t, bool engineType)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t == typeof(object))
				return false;
			// Arrays of arrays and lists of lists pass this test and get copied, whereas Unity's
			// serializer skips nested containers.
			if (t.IsArray)
				return t.GetArrayRank() == 1 && Copyable(t.GetElementType(), engineType);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Copyable(t.GetGenericArguments()[0], engineType);
			// Any struct counts as copyable, while Unity serializes a field of a custom struct
			// type only when the struct is marked Serializable.
			if (t.IsValueType)
				return true;
			return UserSerializable(t);
		}

		static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
		{
			// A null field stays null in the copy, whereas Unity's serializer turns a null array,
			// list or Serializable class field into an empty one.
			if (v == null)
				return null;
			if (v is Object o)
				return map.TryGetValue(o, out Object r) ? r : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || depth > 10)
				return v;
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					n.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
					n.Add(CloneValue(e, map, depth + 1));
				return n;
			}
			if (t.IsValueType)
			{
				if (!HoldsReferences(t, 0))
					return v;
				object copy = v;
				CopyFields(v, copy, map, depth + 1);
				return copy;
			}
			if (!UserSerializable(t))
				return v;
			object clone = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, clone, map, depth + 1);
			return clone;
		}

		static bool UserSerializable(Type t)
		{
			if (t.IsInterface || t.IsAbstract || !t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly)
				return false;
			return !t.Assembly.GetName().Name.StartsWith("System", StringComparison.Ordinal);
		}

		static bool HoldsReferences(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || depth > 4)
				return false;
			if (!t.IsValueType)
				return true;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (HoldsReferences(f.FieldType, depth + 1))
					return true;
			return false;
		}
	}
}
