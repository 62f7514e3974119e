// Stand-in for the Unity player's frame loop (the host's part): calls the scripts' messages by
// name, runs coroutines and destroys objects at the end of each frame. An exception in a message is
// logged and the loop goes on, as in Unity.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        private static readonly List<Coroutine> running = new List<Coroutine>();
        private static readonly HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static int frame;

        private static MonoBehaviour[] Active()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
        }

        /// <summary>One frame: Awake and Start where due, Update, coroutines, Destroy, then the frame's end.</summary>
        public static void Step()
        {
            frame++;
            foreach (MonoBehaviour b in Active()) if (awoken.Add(b)) Call(b, "Awake");
            foreach (MonoBehaviour b in Active()) if (started.Add(b)) Call(b, "Start");
            foreach (MonoBehaviour b in Active()) if (started.Contains(b)) Call(b, "Update");
            foreach (Coroutine c in running.ToArray()) if (c.ready != null && c.ready()) Resume(c);
            foreach (Object o in toDestroy.ToArray()) Remove(o);
            toDestroy.Clear();
            foreach (Coroutine c in running.ToArray()) if (c.ready == null) Resume(c);
        }

        /// <summary>Steps frames until done holds or the time-out passes; tells whether done held.</summary>
        public static bool RunUntil(Func<bool> done, double seconds)
        {
            Stopwatch wait = Stopwatch.StartNew();
            while (!done())
            {
                if (wait.Elapsed.TotalSeconds > seconds) return false;
                Step();
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>A click as the host makes it: the button's object becomes the selected one.</summary>
        public static void Click(GameObject button)
        {
            EventSystems.EventSystem.current.currentSelectedGameObject = button;
            button.GetComponent<UI.Button>().onClick.Invoke();
        }

        /// <summary>Calls the named message with its argument on every script of the object.</summary>
        public static void SendMessage(GameObject target, string message, object arg)
        {
            foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>()) Call(b, message, arg);
        }

        /// <summary>OnApplicationQuit, then OnDisable, then the world is emptied.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in Active()) Call(b, "OnApplicationQuit");
            foreach (MonoBehaviour b in Active()) Call(b, "OnDisable");
            objects.Clear();
            running.Clear();
            awoken.Clear();
            started.Clear();
            toDestroy.Clear();
        }

        internal static void Resume(Coroutine c)
        {
            running.Remove(c);
            if (!c.owner) return;
            try
            {
                if (!c.routine.MoveNext()) return;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return;
            }
            object wait = c.routine.Current;
            int now = frame;
            if (wait is WaitForSeconds s)
            {
                double until = clock.Elapsed.TotalSeconds + s.seconds;
                c.ready = () => clock.Elapsed.TotalSeconds >= until;
            }
            else if (wait is WWW www) c.ready = () => www.isDone;
            else if (wait is WaitForEndOfFrame) c.ready = null;
            else c.ready = () => frame > now;
            running.Add(c);
        }

        private static void Call(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null || b.destroyed) return;
            try
            {
                m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        private static void Remove(Object o)
        {
            o.destroyed = true;
            if (o is not GameObject g) return;
            objects.Remove(g);
            foreach (Component c in g.components) c.destroyed = true;
            foreach (Transform child in g.transform.children.ToArray()) Remove(child.gameObject);
            g.transform.SetParent(null);
        }
    }
}
