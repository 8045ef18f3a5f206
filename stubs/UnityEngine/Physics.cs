// Stand-in for the Unity engine, which cannot run here: 2D physics. Bodies and colliders hold their
// state; the queries and the simulation are not written yet and throw.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public Vector2 position => transform.position;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public Vector2 relativeVelocity;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName) => Array.IndexOf(new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Minimap" }, layerName);
    }

    public static class Physics2D
    {
        public static bool queriesStartInColliders = true;

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => throw new NotImplementedException();

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB) => throw new NotImplementedException();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity) => throw new NotImplementedException();

        internal static void step(float dt)
        {
        }

        internal static void reset() => queriesStartInColliders = true;
    }
}
