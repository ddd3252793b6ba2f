/*
 * Controls one hostile flying vehicle spawned near the player. Each call to Main either flies it
 * to hover Height above its target ped or, once it holds the shared abduction slot, lifts that ped
 * up into it and deletes the ped. The target is the living non-player ped nearest the vehicle,
 * taken from UFOInvasion.GetAllPeds; with none left, it hovers over the player instead. UFOIAshoot
 * separately fires a prop every ShootDelay ms toward where the player stood when it fired.
 * UFOInvasion.CanAbduct is shared by all instances, so only one abducts at a time.
 */
using System.Collections.Generic;
using GTA;
using GTA.Math;

namespace GaldeVo
{
    public class UFOIA
    {
        public Vehicle Ufoia;
        public bool IsDead = false;
        private Ped Target;
        private bool Abducting = false;
        private int ShootTimer = 0;
        private List<Prop> Projectiles = new List<Prop>();
        /// <summary>
        /// Target point of each shot, kept at the same index as Projectiles. Explode removes from
        /// both lists together so they stay aligned.
        /// </summary>
        private List<Vector3> Aims = new List<Vector3>();

        private const float Height = 40f, FlySpeed = 1f, LiftSpeed = 0.5f, ShotSpeed = 3f;
        private const int ShootDelay = 2000;

        public bool Exist()
        {
            return Ufoia != null && Ufoia.Exists();
        }

        public void CreateUFOIA()
        {
            Ufoia = World.CreateVehicle(new Model("buzzard2"), Game.Player.Character.Position.Around(150f) + new Vector3(0f, 0f, 100f));
            ShootTimer = Game.GameTime + ShootDelay;
        }

        public void Main()
        {
            // On death it lowers the shared UFOCount, then releases the abduction slot and deletes
            // the vehicle. CreateUFOIA must have run first, since Ufoia is not null-checked here.
            if (Ufoia.IsDead)
            {
                IsDead = true;
                UFOInvasion.UFOCount--;
                DestroyUFOIA();
                return;
            }

            // A target deleted or killed elsewhere gives up the slot, so another instance may
            // abduct.
            if (Target != null && (!Target.Exists() || Target.IsDead))
            {
                FreeAbduction();
                Target = null;
            }
            if (Target == null)
            {
                Target = NearestPed();
            }

            if (!Abducting)
            {
                var Above = (Target != null ? Target.Position : Game.Player.Character.Position) + new Vector3(0f, 0f, Height);
                Ufoia.Position = Step(Ufoia.Position, Above, FlySpeed);
                // Abducting starts only within 1 unit of the hover point and only while the slot
                // is free. Claiming it clears CanAbduct for every other instance.
                if (Target != null && UFOInvasion.CanAbduct && Ufoia.Position.DistanceTo(Above) < 1f)
                {
                    Abducting = true;
                    UFOInvasion.CanAbduct = false;
                }
            }
            else
            {
                // At 0.5 per tick from 40 below, the gap drops under 1 after 79 ticks; the ped is
                // then deleted and the slot freed.
                Target.Position = Step(Target.Position, Ufoia.Position, LiftSpeed);
                if (Target.Position.DistanceTo(Ufoia.Position) < 1f)
                {
                    Target.Delete();
                    Target = null;
                    FreeAbduction();
                }
            }
        }

        private Ped NearestPed()
        {
            Ped Nearest = null;
            foreach (var p in UFOInvasion.GetAllPeds())
            {
                // Nearness is measured to the vehicle, not to the player.
                if (!p.IsPlayer && !p.IsDead && (Nearest == null || p.Position.DistanceTo(Ufoia.Position) < Nearest.Position.DistanceTo(Ufoia.Position)))
                {
                    Nearest = p;
                }
            }
            return Nearest;
        }

        public void UFOIAshoot()
        {
            // The first shot can come no sooner than ShootDelay after CreateUFOIA.
            if (Exist() && Game.GameTime >= ShootTimer)
            {
                ShootTimer = Game.GameTime + ShootDelay;
                Projectiles.Add(World.CreateProp(new Model("w_lr_rpg_rocket"), Ufoia.Position, true, false));
                Aims.Add(Game.Player.Character.Position);
            }

            // Walks backwards because Explode removes entries at i.
            for (int i = Projectiles.Count - 1; i >= 0; i--)
            {
                Projectiles[i].Position = Step(Projectiles[i].Position, Aims[i], ShotSpeed);
                // A shot ends when it reaches the ground or comes within 1 unit of the spot the
                // player held when it fired.
                if (Projectiles[i].HeightAboveGround <= 0f || Projectiles[i].Position.DistanceTo(Aims[i]) < 1f)
                {
                    Explode(i);
                }
            }
        }

        public void ExplodeProjectiles()
        {
            for (int i = Projectiles.Count - 1; i >= 0; i--)
            {
                Explode(i);
            }
        }

        private void Explode(int i)
        {
            World.AddExplosion(Projectiles[i].Position, ExplosionType.Rocket, 5f, 1f);
            Projectiles[i].Delete();
            Projectiles.RemoveAt(i);
            Aims.RemoveAt(i);
        }

        public void DestroyUFOIA()
        {
            FreeAbduction();
            Ufoia.Delete();
        }

        private void FreeAbduction()
        {
            if (Abducting)
            {
                Abducting = false;
                UFOInvasion.CanAbduct = true;
            }
        }

        private static Vector3 Step(Vector3 From, Vector3 To, float Speed)
        {
            var Way = To - From;
            // Moves at most Speed toward To and snaps onto To when closer. For example, from the
            // origin to (0,0,2.5) at speed 3 this returns To, while at speed 1 it returns (0,0,1).
            // This also keeps a zero-length Way from being normalized.
            return Way.Length() <= Speed ? To : From + Way.Normalized * Speed;
        }
    }
}
