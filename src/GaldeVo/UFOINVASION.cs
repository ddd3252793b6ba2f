/*
 * Runs a game script that lets the player start and stop a UFO invasion from a small numpad menu
 * reached through the shared ValsaTix menu state. The constructor hooks the key and tick handlers
 * and fills the UFO array. Each tick draws the menu if open; while active, it also spawns missing
 * UFOs, drives live ones, makes peds flee and shows a counter. Changing the UFO amount or stopping
 * the invasion rebuilds the Ufos array through UpdateUFOs, which also resets UFOCount. When
 * UFOCount reads zero during a tick, the invasion switches itself off and cleans up.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GTA;
using GTA.Native;
using GTA.Math;
using ZenneTra;

namespace GaldeVo
{
    public class UFOInvasion : Script
    {
        public static bool IsActive = false;
        public static int AmountUFO = 3;
        public static bool CanAbduct = true;
        public static bool MenuShow = false;
        /// <summary>
        /// Shared highlight bar for the menu; its Y is 0 for the on/off row or 30 for the amount
        /// row, and MenuControls reads that Y to decide what a key does.
        /// </summary>
        public static UIRectangle seletion = new UIRectangle(new Point(0, 0), new Size(260, 30), Color.ForestGreen);
        bool[] Alive;
        public static int UFOCount;
        /// <summary>
        /// Sized from AmountUFO when the script is constructed; later size changes replace the
        /// array rather than resize it.
        /// </summary>
        private UFOIA[] Ufos = new UFOIA[AmountUFO];
        private string ModName = "UFO Invasion v1.0";

        /// <summary>
        /// Game time in milliseconds until which the start banner is drawn; set to now plus 3000 on
        /// activation.
        /// </summary>
        private int WarningTimer = 0;

        public UFOInvasion()
        {
            KeyDown += UFOInvasion_KeyDown;
            Interval = 10;
            Tick += UFOInvasion_Tick;
            // Fills every slot with a fresh UFOIA so the tick handler never reads an empty entry.
            UpdateUFOs();
            UIText ModView = new UIText(ModName, new Point(10, 0), 0.6f, Color.White, GTA.Font.ChaletComprimeCologne, false);
            ValsaTix.Mods.Add(ModView);
        }

        private void UFOInvasion_Tick(object sender, EventArgs e)
        {
            // Opens this menu when the shared mod menu is up with entry 0 selected.
            if (ValsaTix.ModMenu && ValsaTix.ModID == 0 && !MenuShow)
            {
                MenuShow = true;
            }

            if (MenuShow)
            {
                MenuHUD();
                // Amounts above 20 are allowed up to 50 but trigger this subtitle every tick the
                // menu is open.
                if (AmountUFO > 20)
                {
                    GTA.UI.ShowSubtitle("Warning: The UFO A.I. may not work!", 10);
                }
            }

            if (IsActive)
            {
                // For example, activating at game time 50000 shows the banner until 53000.
                if (Game.GameTime < WarningTimer)
                {
                    UIText WarningText = new UIText("UFO Invasion has Started!", new Point(UI.WIDTH / 2, UI.HEIGHT / 2 - 300), 1.0f, Color.Green, GTA.Font.Pricedown, true);
                    WarningText.Draw();
                }

                // The native applies only to the current frame, so it is repeated every tick while
                // active.
                Function.Call(Hash.SET_ALL_RANDOM_PEDS_FLEE_THIS_FRAME, Game.Player, true);
                if (UFOCount == 0)
                {
                    IsActive = false;
                    DeactiveMod();
                }
            }

            if (Ufos.Length != 0)
            {
                for (int i = 0; i < Ufos.Length; i++)
                {
                    if (IsActive)
                    {
                        // A UFO that is not in the world is spawned again unless it is marked
                        // dead; dead entries stay empty until UpdateUFOs replaces them.
                        if (!Ufos[i].Exist())
                        {
                            if (!Ufos[i].IsDead)
                            {
                                Ufos[i].CreateUFOIA();
                            }
                        }
                        else
                        {
                            Ufos[i].Main();
                            // Drawn once per existing UFO, so the counter box is redrawn several
                            // times per tick with identical content.
                            UFOSHUD();
                        }
                        // Called for every entry while active, whether or not its UFO currently
                        // exists.
                        Ufos[i].UFOIAshoot();
                    }
                }
            }
        }

        private void UFOSHUD()
        {
            var Boxs = new UIContainer(new Point(100, 20), new Size(113, 43), Color.Black);
            // Widens the box for two-digit counts, e.g. 12 UFOs gives a 128-pixel width instead of
            // 113.
            if (UFOCount >= 10)
            {
                Boxs.Size = new Size(128, 43);
            }
            else
            {
                Boxs.Size = new Size(113, 43);
            }

            var TextUFOs = new UIText("UFOs: " + UFOCount, new Point(3, 0), 1.0f, Color.Green, GTA.Font.ChaletComprimeCologne, false);
            Boxs.Items.Add(TextUFOs);
            Boxs.Draw();
        }

        private void MenuHUD()
        {
            // The whole menu is rebuilt each tick; the two text rows inside Boxs2 sit at Y 0 and
            // 30, matching the two positions the selection bar can take.
            var Boxs = new UIContainer(new Point(50, 90), new Size(280, 130), Color.Green);
            var Boxs2 = new UIContainer(new Point(10, 61), new Size(260, 60), Color.DarkGreen);
            var BoxName = new UIRectangle(new Point(0, 0), new Size(280, 60), Color.Black);
            var Name = new UIText("UFO Invasion v1.0", new Point(140, 5), 0.8f, Color.White, GTA.Font.HouseScript, true);
            var Options = new UIText("Settings", new Point(140, 34), 0.6f, Color.White, GTA.Font.HouseScript, true);
            Boxs.Items.Add(BoxName);
            Boxs.Items.Add(Name);
            Boxs.Items.Add(Options);
            Boxs.Items.Add(Boxs2);
            // Added before the row texts so the highlight draws behind them.
            Boxs2.Items.Add(seletion);

            var BoxText1 = new UIText("UFO Invasion: " + IsActive.ToString(), new Point(10, 0), 0.6f, Color.White, GTA.Font.ChaletComprimeCologne, false);
            var BoxText2 = new UIText("Amount of UFOs: " + AmountUFO, new Point(10, 30), 0.6f, Color.White, GTA.Font.ChaletComprimeCologne, false);
            Boxs2.Items.Add(BoxText1);
            Boxs2.Items.Add(BoxText2);

            Boxs.Draw();
        }

        private void CheckTargets(int UfoID)
        {
            var SafeHeight = new Vector3(Ufos[UfoID].Ufoia.Position.X, Ufos[UfoID].Ufoia.Position.Y, Ufos[UfoID].Ufoia.HeightAboveGround);
            // Marks every ped within 500 units of the player with a red cone two units above its
            // head.
            Ped[] AreaPeds = World.GetNearbyPeds(Game.Player.Character, 500f);

            foreach (var p in AreaPeds)
            {
                World.DrawMarker(MarkerType.UpsideDownCone, p.GetOffsetInWorldCoords(new Vector3(0f, 0f, 2f)), 
                    Vector3.Zero, Vector3.Zero, new Vector3(1.0f, 1.0f,0.5f), Color.Red);
            }
        }

        /// <summary>
        /// Gathers peds in three hops of 500 units: around the player, around the farthest ped
        /// found, then around the farthest ped from that one. Overlapping ranges are not
        /// de-duplicated, so one ped can appear more than once. An empty first or second query
        /// returns the list built so far.
        /// </summary>
        public static List<Ped> GetAllPeds()
        {
            var AllCivilians = new List<Ped>();
            Ped[] AreaPeds1 = World.GetNearbyPeds(Game.Player.Character, 500f);
            Ped farthestPed = null;
            float highestDist1 = 0f;
            bool first1 = false;
            Ped[] AreaPeds2;
            Ped[] AreaPeds3;
            if (AreaPeds1 != null && AreaPeds1.Length > 0)
            {
                foreach (var p in AreaPeds1)
                {
                    AllCivilians.Add(p);
                    // The first ped seeds the running maximum, so farthestPed is never null once
                    // this loop has run.
                    if (!first1)
                    {
                        highestDist1 = p.Position.DistanceTo(Game.Player.Character.Position);
                        farthestPed = p;
                        first1 = true;
                    }
                    else
                    {
                        if (p.Position.DistanceTo(Game.Player.Character.Position) > highestDist1)
                        {
                            highestDist1 = p.Position.DistanceTo(Game.Player.Character.Position);
                            farthestPed = p;
                        }
                    }
                }
            }
            else
            {
                return AllCivilians;
            }
            AreaPeds2 = World.GetNearbyPeds(farthestPed, 500f);
            Ped farthestPed2 = null;
            float highestDist2 = 0f;
            bool first2 = false;
            if (AreaPeds2 != null && AreaPeds2.Length > 0)
            {
                foreach (var p in AreaPeds2)
                {
                    AllCivilians.Add(p);
                    if (!first2)
                    {
                        highestDist2 = p.Position.DistanceTo(farthestPed.Position);
                        farthestPed2 = p;
                        first2 = true;
                    }
                    else
                    {
                        if (p.Position.DistanceTo(farthestPed.Position) > highestDist2)
                        {
                            highestDist2 = p.Position.DistanceTo(farthestPed.Position);
                            farthestPed2 = p;
                        }
                    }
                }
            }
            else
            {
                return AllCivilians;
            }
            AreaPeds3 = World.GetNearbyPeds(farthestPed2, 500f);
            if (AreaPeds3 != null && AreaPeds3.Length > 0)
            {
                foreach (var p in AreaPeds3)
                {
                    AllCivilians.Add(p);
                }
                return AllCivilians;
            }
            else
            {
                return AllCivilians;
            }
        }

        private void UFOInvasion_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Keys are ignored while the menu is closed.
            if (MenuShow)
            {
                MenuControls(e);
            }
        }

        /// <summary>
        /// Each existing UFO has its projectiles exploded, then again after a 100 ms script pause,
        /// and is then destroyed. UpdateUFOs then swaps in fresh objects and restores the count, so
        /// a later activation starts a full wave.
        /// </summary>
        private void DeactiveMod()
        {
            for (int i = 0; i < Ufos.Length; i++)
            {
                if (Ufos[i].Exist())
                {
                    Ufos[i].ExplodeProjectiles();
                    Script.Wait(100);
                    Ufos[i].ExplodeProjectiles();
                    Ufos[i].DestroyUFOIA();
                }
            }
            UpdateUFOs();
        }

        private void UpdateUFOs()
        {
            // Resets the live count to the array size, e.g. AmountUFO 3 gives UFOCount 3.
            UFOCount = Ufos.Length;
            Alive = new bool[Ufos.Length];
            CanAbduct = true;
            for (int i = 0; i < Ufos.Length; i++)
            {
                Ufos[i] = new UFOIA();
            }
        }

        /// <summary>
        /// Turns a rotation in degrees into a unit direction vector; the constant converts degrees
        /// to radians. Example: rotation (0, 0, 90) gives z = pi/2, x = 0, horizontal = 1, so the
        /// result is (-1, 0, 0). Pitch in X tilts the vector up or down and shortens the flat part
        /// by cos(x).
        /// </summary>
        public static Vector3 RotToDir(Vector3 rotation)
        {
            float z = rotation.Z * 0.017453292f;
            float x = rotation.X * 0.017453292f;
            float horizontal = Math.Abs((float)Math.Cos(x));
            return new Vector3
            {
                X = -(float)Math.Sin(z) * horizontal,
                Y = (float)Math.Cos(z) * horizontal,
                Z = (float)Math.Sin(x)
            };
        }

        private void MenuControls(System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.NumPad0)
            {
                // Closes this menu, puts the bar back on the top row and hands control back to the
                // shared main menu.
                MenuShow = false;
                seletion.Position = new Point(0, 0);
                ValsaTix.ModMenu = false;
                ValsaTix.ModID = -1;
                ValsaTix.MainMenu = true;
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "CANCEL", "HUD_FREEMODE_SOUNDSET", 1);
            }

            if (e.KeyCode == System.Windows.Forms.Keys.NumPad2)
            {
                // Moving down wraps from the amount row back to the top row.
                if (seletion.Position.Y < 30)
                {
                    seletion.Position = new Point(seletion.Position.X, seletion.Position.Y + 30);
                }
                else if (seletion.Position.Y == 30)
                {
                    seletion.Position = new Point(seletion.Position.X, 0);
                }
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FREEMODE_SOUNDSET", 1);
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.NumPad8)
            {
                // Moving up wraps from the top row to the amount row.
                if (seletion.Position.Y > 0)
                {
                    seletion.Position = new Point(seletion.Position.X, seletion.Position.Y - 30);
                }
                else if (seletion.Position.Y == 0)
                {
                    seletion.Position = new Point(seletion.Position.X, 30);
                }
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FREEMODE_SOUNDSET", 1);
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.NumPad4)
            {
                switch (seletion.Position.Y)
                {
                    case 30:
                        // The amount stays within 1 to 50 and can change only while inactive,
                        // because a new array replaces the live UFOs. The array is rebuilt even
                        // when the amount is already at its limit.
                        if (!IsActive)
                        {
                            if (AmountUFO > 1)
                            {
                                AmountUFO--;
                            }
                            Ufos = new UFOIA[AmountUFO];
                            UpdateUFOs();
                        }
                        else
                        {
                            GTA.UI.ShowSubtitle("Deactive the Mod to Change Amount of UFOs!");
                        }
                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_LEFT_RIGHT", "HUD_FREEMODE_SOUNDSET", 1);
                        break;
                }
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.NumPad6)
            {
                switch (seletion.Position.Y)
                {
                    case 30:
                        if (!IsActive)
                        {
                            if (AmountUFO < 50)
                            {
                                AmountUFO++;
                            }
                            Ufos = new UFOIA[AmountUFO];
                            UpdateUFOs();
                        }
                        else
                        {
                            GTA.UI.ShowSubtitle("Deactive the Mod to Change Amount of UFOs!");
                        }
                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_LEFT_RIGHT", "HUD_FREEMODE_SOUNDSET", 1);
                        break;
                }
            }
            if (e.KeyCode == System.Windows.Forms.Keys.NumPad5)
            {
                switch (seletion.Position.Y)
                {
                    case 0:
                        // The toggle acts only on the top row, while the select sound plays for
                        // any row. Turning off cleans up immediately; turning on starts the
                        // 3-second banner.
                        IsActive = !IsActive;
                        if (!IsActive)
                        {
                            DeactiveMod();
                        }
                        else
                        {
                            WarningTimer = Game.GameTime + 3000;
                        }
                        break;
                }
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "SELECT", "HUD_FREEMODE_SOUNDSET", 1);
            }
        }
    }
}
