// Stand-in for ScriptHookVDotNet (GTA V's .NET script host): a plain world of entities, with no physics and no rendering.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GTA.Math;
using GTA.Native;

namespace GTA
{
    public abstract class Entity
    {
        public Vector3 Position { get; set; }
        public int Health { get; set; } = 100;
        public bool IsDead => Health <= 0;
        public float HeightAboveGround => Position.Z;

        public bool Exists()
        {
            return World.Entities.Contains(this);
        }

        public void Delete()
        {
            World.Entities.Remove(this);
        }

        public Vector3 GetOffsetInWorldCoords(Vector3 offset)
        {
            return Position + offset;
        }
    }

    public sealed class Ped : Entity
    {
        public bool IsPlayer => this == Game.Player.Character;
    }

    public sealed class Vehicle : Entity
    {
    }

    public sealed class Prop : Entity
    {
    }

    public struct Model
    {
        public Model(string name)
        {
        }
    }

    public enum MarkerType
    {
        UpsideDownCone = 0
    }

    public enum ExplosionType
    {
        Rocket = 4
    }

    public static class World
    {
        // Every entity in the world; the ground is at z = 0.
        public static readonly List<Entity> Entities = new List<Entity>();

        public static Ped[] GetNearbyPeds(Ped ped, float radius)
        {
            return Nearby<Ped>(ped, radius);
        }

        public static Vehicle[] GetNearbyVehicles(Ped ped, float radius)
        {
            return Nearby<Vehicle>(ped, radius);
        }

        private static T[] Nearby<T>(Ped ped, float radius) where T : Entity
        {
            return Entities.OfType<T>().Where(e => e != ped && e.Position.DistanceTo(ped.Position) <= radius).ToArray();
        }

        /// <summary>
        /// The model is ignored and a ped is always made, whereas ScriptHookVDotNet returns null
        /// when the model is not a ped or fails to load.
        /// </summary>
        public static Ped CreatePed(Model model, Vector3 position)
        {
            return Add(new Ped(), position);
        }

        public static Vehicle CreateVehicle(Model model, Vector3 position)
        {
            return Add(new Vehicle(), position);
        }

        public static Prop CreateProp(Model model, Vector3 position, bool dynamic, bool placeOnGround)
        {
            return Add(new Prop(), placeOnGround ? new Vector3(position.X, position.Y, 0f) : position);
        }

        private static T Add<T>(T entity, Vector3 position) where T : Entity
        {
            entity.Position = position;
            Entities.Add(entity);
            return entity;
        }

        public static void AddExplosion(Vector3 position, ExplosionType type, float radius, float cameraShake)
        {
            Function.Call(Hash.ADD_EXPLOSION, position.X, position.Y, position.Z, (int)type, radius, true, false, cameraShake);
        }

        public static void DrawMarker(MarkerType type, Vector3 pos, Vector3 dir, Vector3 rot, Vector3 scale, Color color)
        {
            // Only the type and position are recorded; direction, rotation, scale and colour are
            // dropped.
            Function.Call(Hash.DRAW_MARKER, (int)type, pos.X, pos.Y, pos.Z);
        }
    }
}
