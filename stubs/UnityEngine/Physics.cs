// Stand-in for Unity's physics engine, kept plain: gravity and velocity on rigidbodies, a hinge joint that
// carries its connected body and turns it with the motor, sphere contacts (a capsule counts as a sphere of
// its radius) that send trigger and collision messages, layer filtering and OverlapSphere.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        internal virtual float Radius => 0;
        internal Vector3 WorldCenter => transform.position;
        internal float WorldRadius => Radius * transform.LossyScale;

        internal Rigidbody Body
        {
            get
            {
                for (Transform t = transform; t is not null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody>();
                    if (body is not null) return body;
                }
                return null;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override float Radius => radius;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        internal override float Radius => radius;
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    public struct JointMotor
    {
        public float targetVelocity, force;
        public bool freeSpin;
    }

    public class HingeJoint : Component
    {
        public Rigidbody connectedBody;
        public bool autoConfigureConnectedAnchor = true, useMotor;
        public Vector3 anchor, axis = Vector3.right, connectedAnchor;
        public float connectedMassScale = 1;
        public JointMotor motor;
    }

    public struct LayerMask
    {
        /// <summary>Layer names by number, as the project's tag and layer settings give them.</summary>
        public static readonly string[] names = new string[32];

        public static int GetMask(params string[] layerNames) => layerNames.Select(n => Array.IndexOf(names, n)).Where(i => i >= 0).Sum(i => 1 << i);
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly bool[,] ignored = new bool[32, 32];
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) => ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;

        static bool Live(Component c) => !c.destroyed && c.gameObject.activeInHierarchy && (c is not Behaviour b || b.enabled);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) => Host.SceneColliders()
            .Where(c => Live(c) && (layerMask & (1 << c.gameObject.layer)) != 0 && Vector3.Distance(position, c.WorldCenter) <= radius + c.WorldRadius)
            .OrderBy(c => Vector3.Distance(position, c.WorldCenter)).ToArray();

        internal static void Step(float dt, List<Rigidbody> bodies, List<HingeJoint> joints)
        {
            foreach (Rigidbody body in bodies.Where(Live))
            {
                if (body.useGravity) body.velocity += gravity * dt;
                Vector3 move = body.velocity * dt;
                if ((body.constraints & RigidbodyConstraints.FreezePositionX) != 0) move.x = body.velocity.x = 0;
                if ((body.constraints & RigidbodyConstraints.FreezePositionY) != 0) move.y = body.velocity.y = 0;
                if ((body.constraints & RigidbodyConstraints.FreezePositionZ) != 0) move.z = body.velocity.z = 0;
                body.transform.position += move;
            }
            // A Unity hinge is solved with forces, but this stub moves and turns the connected
            // body directly. The motor's force and freeSpin are ignored, so even a zero-force
            // motor turns the body at once at targetVelocity degrees per second.
            foreach (HingeJoint joint in joints.Where(j => Live(j) && j.connectedBody != null))
            {
                Transform carried = joint.connectedBody.transform;
                if (joint.useMotor)
                    carried.rotation = Quaternion.AngleAxis(joint.motor.targetVelocity * dt, joint.transform.TransformDirection(joint.axis)) * carried.rotation;
                carried.position += joint.transform.TransformPoint(joint.anchor) - carried.TransformPoint(joint.connectedAnchor);
                var own = joint.GetComponent<Rigidbody>();
                joint.connectedBody.velocity = own == null ? Vector3.zero : own.velocity;
            }
            Contacts(Host.SceneColliders());
        }

        static void Contacts(List<Collider> all)
        {
            var live = all.Where(Live).ToList();
            var owners = live.Select(c => c.Body).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                if (owners[i] is null) continue;
                for (int j = 0; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (i == j || owners[j] == (object)owners[i] || owners[j] is not null && j < i || ignored[a.gameObject.layer, b.gameObject.layer]) continue;
                    if (Vector3.Distance(a.WorldCenter, b.WorldCenter) > a.WorldRadius + b.WorldRadius) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b)) || touching.Contains((b, a))) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        Send(a, "OnTriggerEnter", b);
                        Send(b, "OnTriggerEnter", a);
                    }
                    else
                    {
                        Send(a, "OnCollisionEnter", new Collision { gameObject = b.gameObject });
                        Send(b, "OnCollisionEnter", new Collision { gameObject = a.gameObject });
                    }
                }
            }
            // Only trigger pairs get an exit message; this stub never sends OnCollisionExit or
            // either Stay message, all of which Unity sends.
            foreach (var (a, b) in touching)
                if (!now.Contains((a, b)) && !now.Contains((b, a)) && Live(a) && Live(b) && (a.isTrigger || b.isTrigger))
                {
                    Send(a, "OnTriggerExit", b);
                    Send(b, "OnTriggerExit", a);
                }
            touching = now;
        }

        /// <summary>Delivers a contact message to the collider's object and to its rigidbody's object.</summary>
        static void Send(Collider collider, string message, object argument)
        {
            Host.Send(collider.gameObject, message, argument);
            Rigidbody body = collider.Body;
            if (body is not null && body.gameObject != collider.gameObject) Host.Send(body.gameObject, message, argument);
        }
    }
}
