// A plain stand-in for the Unity engine: the host's loop, the part that Unity's player plays. It
// runs frames over the scene's objects, Invokes and coroutines, runs the editor's gizmo pass and
// clears the scene for a new level.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public static class Engine
    {
        class Pending
        {
            public MonoBehaviour Owner;
            public string Method;
            public IEnumerator Routine;
            public float Due;
            public int Frame;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        static List<Pending> pending = new List<Pending>();
        static int frame;

        /// <summary>
        /// Calls a method of that name, public or private, with these arguments; an exception is
        /// logged, as Unity does, and the frame goes on.
        /// </summary>
        internal static object Call(object target, string methodName, object[] arguments)
        {
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == arguments.Length);
            if (method == null || ((Object)target).destroyed)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        internal static void Schedule(MonoBehaviour owner, string methodName, IEnumerator routine, float delay)
        {
            pending.Add(new Pending { Owner = owner, Method = methodName, Routine = routine, Due = Time.timeSinceLevelLoad + delay, Frame = frame });
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            try
            {
                if (routine.MoveNext())
                {
                    WaitForSeconds wait = routine.Current as WaitForSeconds;
                    Schedule(owner, null, routine, wait == null ? 0 : wait.seconds);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        internal static List<T> Active<T>()
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();
        }

        static List<Behaviour> Behaviours()
        {
            return Active<Behaviour>().Where(b => b.enabled).ToList();
        }

        /// <summary>
        /// Runs one frame: Start once on each new behaviour, Update, agents and rigidbodies, then
        /// the Invokes and coroutines that are due. What a frame schedules runs in a later frame.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.timeSinceLevelLoad += deltaTime;
            foreach (Behaviour b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start", new object[0]);
            }
            foreach (Behaviour b in Behaviours().Where(b => b.started))
            {
                Call(b, "Update", new object[0]);
            }
            foreach (NavMeshAgent agent in Active<NavMeshAgent>().Where(a => a.enabled))
            {
                agent.Step(deltaTime);
            }
            foreach (Rigidbody body in Active<Rigidbody>())
            {
                body.Step(deltaTime);
            }
            foreach (Pending p in pending.Where(p => p.Frame < frame && p.Due <= Time.timeSinceLevelLoad + 1e-4f).ToList())
            {
                pending.Remove(p);
                if (p.Owner.destroyed)
                {
                    continue;
                }
                if (p.Routine == null)
                {
                    Call(p.Owner, p.Method, new object[0]);
                }
                else
                {
                    Resume(p.Owner, p.Routine);
                }
            }
        }

        /// <summary>
        /// Calls OnDrawGizmos on every behaviour, as the editor's scene view does.
        /// </summary>
        public static void DrawGizmos()
        {
            foreach (Behaviour b in Behaviours())
            {
                Call(b, "OnDrawGizmos", new object[0]);
            }
        }

        /// <summary>
        /// Empties the scene and restarts the clock for a new level.
        /// </summary>
        public static void Clear()
        {
            objects.Clear();
            pending.Clear();
            frame = 0;
            Time.timeSinceLevelLoad = 0;
        }
    }
}
