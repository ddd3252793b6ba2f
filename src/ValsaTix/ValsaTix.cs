using System;
using System.Windows.Forms;
using GTA;
using GTA.Native;
using System.Drawing;
using System.Collections.Generic;

namespace ZenneTra
{
    /// <summary>
    /// Menu driven by keys. Ctrl+X opens it, NumPad8/2 move the highlight with wrap-around, NumPad0
    /// closes it, and NumPad5 stores the chosen index in ModID and switches to ModMenu.
    /// </summary>
    public class ValsaTix : Script
    {
        // Initiate
        public static bool MainMenu = false, ModMenu = false;
        /// <summary>
        /// Stays -1 until an entry has been selected with NumPad5.
        /// </summary>
        public static int ModID = -1;
        private int selectID = 0;
        public static List<UIText> Mods = new List<UIText>();
        private UIRectangle seletion = new UIRectangle(new Point(0, 0), new Size(260, 30), Color.ForestGreen);
        public static List<int> ModsIDs = new List<int>();


        public ValsaTix()
        {
            // Tick and KeyDown
            Interval = 10;
            // Drawing lasts a single frame, so while the menu is open the HUD is rebuilt and drawn
            // on every tick.
            Tick += ValsaTix_Tick;
            KeyDown += ValsaTix_KeyDown;
        }

        private void ValsaTix_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.X)// Open menu
            {
                MainMenu = true;
            }
            // The Ctrl+X press that opens the menu also reaches MenuControls, but it matches none
            // of the numpad keys, so nothing else happens.
            if (MainMenu)// Enable Select and move with mod menu only if main menu is open
            {
                MenuControls(e);
            }
        }

        private void ValsaTix_Tick(object sender, EventArgs e)
        {
            if (MainMenu)// Set Mod Menu only if Main menu is open
            {
                MenuHUD();
            }
        }

        private void MenuHUD()
        {
            // Draw main menu
            UIContainer modHUB = new UIContainer(new Point(50, 90), new Size(280, Mods.Count * 30 + 10 + 60), Color.Green);// Background
            UIContainer mods = new UIContainer(new Point(10, 61), new Size(260, Mods.Count * 30), Color.DarkGreen);// List
            
            // Texts
            UIRectangle border = new UIRectangle(new Point(0, 0), new Size(280, 60), Color.Black);// top border rectangle
            UIText hubTitle = new UIText("ValsaTix Mods", new Point(140, 5), 0.8F, Color.White, GTA.Font.HouseScript, true);// Title
            UIText subTitle = new UIText("Main", new Point(140, 34), 0.6F, Color.White, GTA.Font.HouseScript, true);

            // draw main menu
            modHUB.Items.Add(border);
            modHUB.Items.Add(hubTitle);
            modHUB.Items.Add(subTitle);
            modHUB.Items.Add(mods);


            // The highlight goes in first so the mod texts added after it are drawn on top of it.
            mods.Items.Add(seletion);// order is important
            if (Mods.Count != 0)
            {
                for (int i = 0; i < Mods.Count; i++)
                {
                    mods.Items.Add(Mods[i]);
                }
            }
            modHUB.Draw();
        }

        public void MenuControls(KeyEventArgs e)
        {
            // Close Menu
            if (e.KeyCode == Keys.NumPad0)
            {
                MainMenu = false;
                // Reset to the first row so the menu reopens at the top.
                seletion.Position = new Point(0, 0);
                selectID = 0;
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "CANCEL", "HUD_FREEMODE_SOUNDSET", 1);// Play a sound
            }
            // Scroll Down
            if (e.KeyCode == Keys.NumPad2)
            {
                // With an empty list the highlight never moves and no sound plays.
                if (Mods.Count > 0)
                { 
                    // Rows are 30 px apart. With 4 mods the last row is at Y = 90, and from there
                    // the highlight wraps to 0.
                    if (seletion.Position.Y < (Mods.Count - 1) * 30)// If the seletion didn't touched the last item, it can move
                    {
                        seletion.Position = new Point(seletion.Position.X, seletion.Position.Y + 30);
                    }
                    else if (seletion.Position.Y == (Mods.Count - 1) * 30)// If the seletion touched the last item, it will be put at the first
                    {
                        seletion.Position = new Point(seletion.Position.X, 0);
                    }
                    selectID = GetSelectionID();
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FREEMODE_SOUNDSET", 1);// Play a sound
                }
            }
            // Scroll Up
            else if (e.KeyCode == Keys.NumPad8)
            {
                if (Mods.Count > 0)
                {
                    if (seletion.Position.Y > 0)// If the seletion didn't touched the first item, it can move
                    {
                        seletion.Position = new Point(seletion.Position.X, seletion.Position.Y - 30);
                    }
                    else if (seletion.Position.Y == 0)// If the seletion touched the first item, it will be put at the last
                    {
                        seletion.Position = new Point(seletion.Position.X, (Mods.Count - 1) * 30);
                    }
                    selectID = GetSelectionID();
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FREEMODE_SOUNDSET", 1);// Play a sound
                }
            }
            else if (e.KeyCode == Keys.NumPad4)// not implamented
            {
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_LEFT_RIGHT", "HUD_FREEMODE_SOUNDSET", 1);// Play a sound
            }
            else if (e.KeyCode == Keys.NumPad6)// not implamented
            {
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_LEFT_RIGHT", "HUD_FREEMODE_SOUNDSET", 1);// Play a sound
            }
            // Select
            if (e.KeyCode == Keys.NumPad5)
            {
                // Checked against Count because the list may have shrunk since the highlight was
                // last moved.
                if (selectID < Mods.Count && Mods[selectID] != null)
                {
                    // Use Selected Menu
                    MainMenu = false;
                    ModID = selectID;
                    ModMenu = true;
                }
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "SELECT", "HUD_FREEMODE_SOUNDSET", 1);// Play a sound
            }
        }

        /// <summary>
        /// Maps the highlight's Y offset to a row index (Y / 30). Only offsets 0 to 210 are listed,
        /// and any other Y gives 0.
        /// </summary>
        public int GetSelectionID()
        {
            int id = 0;
            switch (seletion.Position.Y)
            {
                case 0: id = 0;
                    break;

                case 30: id = 1;
                    break;

                case 60: id = 2;
                    break;

                case 90: id = 3;
                    break;

                case 120: id = 4;
                    break;

                case 150: id = 5;
                    break;

                case 180: id = 6;
                    break;

                case 210: id = 7;
                    break;
            }
            return id;
        }

    }
}
