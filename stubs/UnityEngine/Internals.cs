// Stand-in for parts of the Unity engine that have no API of their own: sending messages by name, Instantiate's
// deep copy, and the scene records.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract));
            return cache[(type, name)] = list.ToArray();
        }

        /// <summary>Calls the most derived method of that name on the behaviour; false when it has none.</summary>
        internal static bool Send(MonoBehaviour mb, string name, object arg)
        {
            if (Find(mb.GetType(), name).Length == 0) return false;
            Call(mb, name, arg);
            return true;
        }

        internal static object Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo[] methods = Find(mb.GetType(), name);
            MethodInfo m = methods.FirstOrDefault(x => x.GetParameters().Length == 1 && (arg == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
                ?? methods.FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }

    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is GameObject go) return CloneObject(go, parent, worldPositionStays);
            if (original is Component c)
            {
                GameObject copy = CloneObject(c.gameObject, parent, worldPositionStays);
                int index = c.gameObject.components.IndexOf(c);
                return copy.components[index];
            }
            Object o = original.ShallowCopy();
            o.name = original.name + "(Clone)";
            return o;
        }

        static GameObject CloneObject(GameObject original, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = null;
            Engine.Deferred(() =>
            {
                copy = CopyTree(original, map);
                copy.name = original.name + "(Clone)";
                foreach (object o in map.Values) if (o is Component comp) Remap(comp, map);
                // The copy takes the original's local position and rotation as its own, so a copy
                // of a child made without a parent sits at those local values in world space;
                // Unity's Instantiate places it at the original's world position.
                copy.transform.localPosition = original.transform.localPosition;
                copy.transform.localRotation = original.transform.localRotation;
                copy.transform.localScale = original.transform.localScale;
                if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            });
            return copy;
        }

        static GameObject CopyTree(GameObject original, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name, true);
            copy.sceneData = Engine.SceneForNewObject();
            copy.tag = original.tag; copy.layer = original.layer;
            copy.activeSelfFlag = original.activeSelfFlag;
            map[original] = copy;
            foreach (Component c in original.components)
            {
                if (c.destroyed) continue;
                var cc = (Component)c.ShallowCopy();
                cc.gameObject = copy;
                if (cc is MonoBehaviour mb) { mb.awoken = false; mb.started = false; mb.coroutines = new List<Coroutine>(); }
                if (cc is Transform t) { t._parent = null; t.children = new List<Transform>(); }
                copy.components.Add(cc);
                map[c] = cc;
            }
            Engine.Register(copy);
            foreach (Transform child in original.transform.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform._parent = copy.transform;
                copy.transform.children.Add(cc.transform);
            }
            foreach (Component c in copy.components) if (!(c is Transform)) Engine.ComponentAdded(c);
            return copy;
        }

        /// <summary>Points each field that refers inside the copied hierarchy at the copy; lists and arrays are copied.</summary>
        static void Remap(Component comp, Dictionary<object, object> map)
        {
            for (Type t = comp.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(comp);
                    if (v is Events.UnityEventBase ev) f.SetValue(comp, ev.Copy(o => Map(o, map)));
                    else if (f.DeclaringType.Assembly != typeof(Object).Assembly && !f.IsInitOnly) f.SetValue(comp, Map(v, map));
                }
        }

        static object Map(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Array arr && !(value is string))
            {
                Array copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Map(copy.GetValue(i), map), i);
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object o in (IList)value) list.Add(Map(o, map));
                return list;
            }
            return value;
        }
    }

    /// <summary>A loaded scene: its name and whether it is still loaded.</summary>
    class SceneData
    {
        internal readonly string name;
        internal bool loaded = true;
        internal SceneData(string name) { this.name = name; }
    }
}
