// A plain stand-in for the Unity engine: a straight-line nav agent, the animator, sound, the log
// and gizmos, with only the members that the scripts, the example and the tests call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public enum NavMeshPathStatus
    {
        PathComplete,
        PathPartial,
        PathInvalid
    }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
        public NavMeshPathStatus status;
    }

    /// <summary>
    /// While not stopped it moves its object straight toward destination at speed, across the
    /// floor, turning to face the way it goes, and halts at stoppingDistance.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;
        bool hasDestination;
        Vector3 target;

        public Vector3 destination
        {
            get { return target; }
            set
            {
                target = value;
                hasDestination = true;
            }
        }

        public NavMeshPath path
        {
            // Unlike Unity, which gives the corners of a route found on the nav mesh, this gives
            // just the agent's position and destination, and status stays PathComplete.
            get { return new NavMeshPath { corners = hasDestination ? new[] { transform.position, target } : new Vector3[0] }; }
        }

        public void Stop()
        {
            isStopped = true;
        }

        public void Resume()
        {
            isStopped = false;
        }

        internal void Step(float deltaTime)
        {
            Vector3 way = target - transform.position;
            way.y = 0;
            float left = way.magnitude - stoppingDistance;
            if (isStopped || !hasDestination || left <= 0)
            {
                return;
            }
            transform.rotation = Quaternion.LookRotation(way);
            // As Unity's agent does, it steps on until it is inside stoppingDistance.
            transform.position = transform.position + way.normalized * Math.Min(speed * deltaTime, way.magnitude);
        }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, float> values = new Dictionary<string, float>();

        public void SetFloat(string name, float value)
        {
            values[name] = value;
        }

        /// <summary>
        /// An unknown parameter gives 0 here without a word; Unity logs a warning that the
        /// parameter does not exist.
        /// </summary>
        public float GetFloat(string name)
        {
            float value;
            values.TryGetValue(name, out value);
            return value;
        }

        public void SetBool(string name, bool value)
        {
            SetFloat(name, value ? 1 : 0);
        }

        public bool GetBool(string name)
        {
            return GetFloat(name) == 1;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            SetFloat("layer " + layerIndex, weight);
        }

        public float GetLayerWeight(int layerIndex)
        {
            return GetFloat("layer " + layerIndex);
        }
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Prints a line instead of playing the clip, as Unity would.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine(name + " plays " + clip.name);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 direction)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
            Console.WriteLine("Gizmo " + color + " line " + from + " to " + to);
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
            Console.WriteLine("Gizmo " + color + " wire sphere at " + center + " radius " + radius);
        }
    }
}
