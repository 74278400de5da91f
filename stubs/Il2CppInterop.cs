// Stand-in for the Il2Cpp interop that the BepInEx IL2CPP loader brings (UnhollowerBaseLib,
// UnhollowerRuntimeLib and the Il2CppSystem types): casts, type injection, the Il2Cpp Action and
// List. Here every object is managed already, so TryCast is a plain cast.
using System;
using System.Collections.Generic;

namespace UnhollowerBaseLib
{
    public class Il2CppObjectBase
    {
        /// <summary>
        /// Null when this object is not a T.
        /// </summary>
        public T TryCast<T>() where T : Il2CppObjectBase
        {
            return this as T;
        }
    }
}

namespace UnhollowerRuntimeLib
{
    public static class ClassInjector
    {
        internal static readonly HashSet<Type> s_Registered = new HashSet<Type>();

        /// <summary>
        /// A mod's MonoBehaviour must be registered before it can be added to a GameObject.
        /// </summary>
        public static void RegisterTypeInIl2Cpp<T>() where T : class
        {
            s_Registered.Add(typeof(T));
        }
    }
}

namespace Il2CppSystem
{
    public class Action
    {
        private readonly System.Action m_Action;

        private Action(System.Action action)
        {
            m_Action = action;
        }

        public static implicit operator Action(System.Action action) => new Action(action);

        public static Action operator +(Action a, Action b)
        {
            if (a is null)
                return b;
            if (b is null)
                return a;
            return new Action(a.m_Action + b.m_Action);
        }

        public void Invoke()
        {
            m_Action();
        }
    }
}

namespace Il2CppSystem.Collections.Generic
{
    public class List<T>
    {
        private readonly System.Collections.Generic.List<T> m_Items = new System.Collections.Generic.List<T>();

        public int Count => m_Items.Count;
        public T this[int index] => m_Items[index];

        public void Add(T item)
        {
            m_Items.Add(item);
        }
    }
}

namespace Il2CppSystem.Resources
{
    internal static class Placeholder
    {
    }
}
