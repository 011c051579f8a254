// Stand-in for the Unity engine: objects, components, transforms, behaviours and coroutines,
// with only the members that the scripts, the start and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// Destroys at once, so the object reads as null on the very next line; Unity delays the
        /// actual destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null)
                return;

            GameObject go = obj as GameObject;
            if (go != null)
            {
                go.DestroyAll();
                return;
            }

            Component component = obj as Component;
            if (component != null)
            {
                component.gameObject.components.Remove(component);
                component.Destroyed();
            }
        }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return obj != null;
        }

        public override bool Equals(object other)
        {
            return this == other as Object;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            EngineHost.objects.Add(this);
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only sets the flag; Unity also calls OnEnable or OnDisable on the object's behaviours,
        /// which this stub never does.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
        }

        // Awake runs at once.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            // Awake runs even if the object is inactive, and no OnEnable follows; Unity holds
            // Awake back until the object is active and then calls OnEnable as well.
            if (component is MonoBehaviour)
                EngineHost.Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                    return found;
            }
            return default(T);
        }

        // Finds an active object by name.
        public static GameObject Find(string name)
        {
            // Compares the whole name only; Unity's Find also takes a path with '/' and walks down
            // the hierarchy.
            foreach (GameObject go in EngineHost.objects)
            {
                if (go.name == name && go.activeInHierarchy)
                    return go;
            }
            return null;
        }

        internal void DestroyAll()
        {
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.DestroyAll();

            foreach (Component component in components.ToArray())
                component.Destroyed();

            transform.SetParent(null);
            destroyed = true;
            EngineHost.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual void Destroyed()
        {
            destroyed = true;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Local position, rotation and scale are kept as they are; Unity's SetParent keeps the
        /// world position by default and changes the local values to do so.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (parentTransform != null)
                parentTransform.children.Remove(this);

            parentTransform = newParent;

            if (newParent != null)
                newParent.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine();
            coroutine.owner = this;
            coroutine.routine = routine;

            // Runs at once up to its first yield.
            coroutine.MoveNext();
            if (!coroutine.done)
                EngineHost.coroutines.Add(coroutine);

            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.done = true;
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        internal override void Destroyed()
        {
            base.Destroyed();
            EngineHost.Call(this, "OnDestroy");
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal System.Threading.Tasks.Task task;

        public bool isDone
        {
            get { return task.IsCompleted; }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        object waitingFor;
        float resumeAt;

        internal bool Ready()
        {
            if (waitingFor is WaitForSeconds)
                return Time.time >= resumeAt;

            Coroutine other = waitingFor as Coroutine;
            if (other != null)
                return other.done;

            AsyncOperation operation = waitingFor as AsyncOperation;
            if (operation != null)
                return operation.isDone;

            return true;
        }

        internal void MoveNext()
        {
            if (!routine.MoveNext())
            {
                done = true;
                return;
            }

            waitingFor = routine.Current;

            WaitForSeconds wait = waitingFor as WaitForSeconds;
            if (wait != null)
                resumeAt = Time.time + wait.seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenuAttribute : Attribute
    {
        public ContextMenuAttribute(string itemName)
        {
        }
    }
}
