// Stand-in for the Unity engine: Instantiate's copy of a hierarchy, and blank placeholders for missing art.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Serialized
    {
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        // The fields Unity's serializer would keep: public or [SerializeField], not static, not [NonSerialized].
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (s_fields.TryGetValue(type, out fields)) return fields;
            var list = new List<FieldInfo>();
            // Unlike Unity, the field's type is not checked, so public fields of types Unity would
            // not serialize, such as a Dictionary, are listed too.
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
            return s_fields[type] = list.ToArray();
        }
    }

    static class Init
    {
        // Unity's serializer creates the null serialized fields of a new component: [Serializable] classes, arrays, lists, strings.
        internal static void Fields(Component c)
        {
            foreach (FieldInfo f in Serialized.Fields(c.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(c) != null || typeof(Object).IsAssignableFrom(t)) continue;
                if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t == typeof(string)) f.SetValue(c, "");
                else if (!t.IsAbstract && !t.IsInterface && (t.IsSerializable && t.Assembly != typeof(object).Assembly || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && t.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(c, Activator.CreateInstance(t));
            }
        }
    }

    static class Cloner
    {
        internal static GameObject Clone(GameObject source, Transform parent)
        {
            return Clone(source, parent, new Dictionary<Object, Object>());
        }

        internal static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = Copy(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform)) Remap((Component)pair.Value, from, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            Wake(copy);
            return copy;
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false, source.transform.GetType())
            {
                tag = source.tag, layer = source.layer, m_placeholder = source.m_placeholder, m_activeSelf = source.m_activeSelf
            };
            Transform t = copy.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            if (t is RectTransform rt && source.transform is RectTransform rs)
            {
                rt.sizeDelta = rs.sizeDelta; rt.anchorMin = rs.anchorMin; rt.anchorMax = rs.anchorMax; rt.pivot = rs.pivot;
            }
            map[source] = copy;
            map[source.transform] = t;
            foreach (Component c in source.m_components.Skip(1).Where(c => !c.m_destroyed))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_gameObject = copy;
                Init.Fields(cc);
                if (c is Behaviour b) ((Behaviour)cc).enabled = b.enabled;
                copy.m_components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.m_children)
            {
                GameObject cg = Copy(child.m_gameObject, map);
                cg.transform.m_parent = t;
                t.m_children.Add(cg.transform);
            }
            return copy;
        }

        static void Remap(Component to, Component from, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Serialized.Fields(from.GetType()))
            {
                object value = f.GetValue(from);
                object fresh = f.GetValue(to);
                if (value is Object o) f.SetValue(to, map.TryGetValue(o, out Object m) ? m : o);
                else if (value is Array a)
                {
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    // Elements that are not Unity objects go in as the same references, so the
                    // copy shares instances of serializable classes with the source, unlike Unity,
                    // which duplicates them.
                    for (int i = 0; i < a.Length; i++) na.SetValue(Map(a.GetValue(i), map), i);
                    f.SetValue(to, na);
                }
                else if (value is IList l && f.FieldType.IsGenericType)
                {
                    var nl = (IList)Activator.CreateInstance(f.FieldType);
                    foreach (object item in l) nl.Add(Map(item, map));
                    f.SetValue(to, nl);
                }
                else if (value == null || value is string || f.FieldType.IsValueType || fresh == null) f.SetValue(to, value);
            }
        }

        static object Map(object item, Dictionary<Object, Object> map)
        {
            return item is Object o && map.TryGetValue(o, out Object m) ? m : item;
        }

        static void Wake(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray()) EngineLoop.ComponentAdded(c);
            foreach (Transform child in go.transform.m_children.ToArray()) Wake(child.m_gameObject);
        }
    }

    static class Placeholders
    {
        [ThreadStatic] static int s_depth;

        // A blank prefab: an asset that answers GetComponent<T> with a blank T.
        internal static GameObject Prefab(string name)
        {
            return new GameObject(name, true, null) { m_placeholder = true };
        }

        internal static Object Blank(Type type, string name)
        {
            if (type == typeof(GameObject) || type == typeof(Object)) return Prefab(name);
            if (typeof(Component).IsAssignableFrom(type)) return Prefab(name).GetComponent(Concrete(type) ?? type);
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
            if (type.IsAbstract) return null;
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        // A component made on a placeholder gets blank placeholders for its null serialized references.
        internal static void Fill(Component c)
        {
            if (s_depth > 3) return;
            s_depth++;
            try
            {
                foreach (FieldInfo f in Serialized.Fields(c.GetType()))
                {
                    if (f.GetValue(c) != null) continue;
                    Type t = f.FieldType;
                    if (t == typeof(GameObject)) f.SetValue(c, Child(c, f.Name));
                    else if (typeof(Component).IsAssignableFrom(t))
                    {
                        t = Concrete(t);
                        if (t != null) f.SetValue(c, t == typeof(Transform) ? Child(c, f.Name).transform : Child(c, f.Name).AddComponent(t));
                    }
                    else if (typeof(Object).IsAssignableFrom(t)) f.SetValue(c, Blank(t, f.Name));
                }
            }
            finally { s_depth--; }
        }

        internal static Type Concrete(Type t)
        {
            if (t.IsInterface) return null;
            return t.IsAbstract ? t.Assembly.GetTypes().FirstOrDefault(x => !x.IsAbstract && t.IsAssignableFrom(x)) : t;
        }

        // A field named for a prefab holds an asset: outside the scene, it gets no messages.
        static GameObject Child(Component owner, string name)
        {
            bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            var go = new GameObject(name) { m_placeholder = true, m_asset = prefab || owner.m_gameObject.m_asset };
            if (!prefab) go.transform.SetParent(owner.transform, false);
            return go;
        }
    }
}
