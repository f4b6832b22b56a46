// Stand-in for the Unity engine: finding and calling the engine messages (Awake, Update…) by name, logging their exceptions.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy }

	internal static class Messages {
		static readonly string[] names = Enum.GetNames(typeof(Msg));
		static readonly Dictionary<Type, MethodInfo[]> cache = new Dictionary<Type, MethodInfo[]>();
		static readonly HashSet<string> logged = new HashSet<string>();
		const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// The parameterless method of that name declared nearest to the object's own type.
		internal static MethodInfo Find(Type type, string name) {
			for (Type k = type; k != null && k != typeof(MonoBehaviour) && k != typeof(ScriptableObject); k = k.BaseType) {
				MethodInfo m = k.GetMethod(name, Declared, null, Type.EmptyTypes, null);
				if (m != null) return m;
			}
			return null;
		}

		internal static MethodInfo[] For(Type type) {
			MethodInfo[] ms;
			lock (cache) {
				if (!cache.TryGetValue(type, out ms)) {
					ms = new MethodInfo[names.Length];
					for (int i = 0; i < names.Length; i++) ms[i] = Find(type, names[i]);
					cache[type] = ms;
				}
			}
			return ms;
		}

		// Calls the message if the type has it; an exception is logged and swallowed. Returns its result.
		internal static object Call(Object target, Msg msg) {
			MonoBehaviour mb = target as MonoBehaviour;
			MethodInfo[] ms = mb == null ? For(target.GetType()) : (mb.messages ?? (mb.messages = For(target.GetType())));
			MethodInfo m = ms[(int)msg];
			return m == null ? null : Invoke(target, m);
		}

		internal static object Invoke(Object target, MethodInfo m) {
			try {
				return m.Invoke(target, null);
			} catch (TargetInvocationException e) {
				LogException(e.InnerException ?? e, target.GetType().Name + "." + m.Name);
			} catch (Exception e) {
				LogException(e, target.GetType().Name + "." + m.Name);
			}
			return null;
		}

		// One line a distinct failure, as the engine's console shows it.
		internal static void LogException(Exception e, string where) {
			string frame = "";
			if (e.StackTrace != null) {
				string first = e.StackTrace.Split('\n')[0].Trim();
				if (first.Length > 0) frame = " " + first;
			}
			Write(e.GetType().Name + ": " + e.Message.Replace('\n', ' ') + " (in " + where + ")" + frame);
		}

		internal static void LogError(string line) { Write(line); }

		static void Write(string line) {
			lock (logged) {
				if (!logged.Add(line)) return;
			}
			Console.Error.WriteLine(line);
		}

		internal static void Reset() { lock (logged) logged.Clear(); }
	}
}
