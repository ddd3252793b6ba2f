/*
 * Runs the ValsaTix and UFOInvasion scripts end to end through Host with the same text lines
 * standard input would carry. The tests check what the stubs record: UI.Drawn strings, native
 * calls in Function.Calls, UI.Subtitle and World.Entities. xUnit builds a new ModTests for every
 * test, so each gets a fresh Host, and Dispose resets the scripts' static fields. The helpers read
 * only the last line's report. A few tests call UFOInvasion.GetAllPeds, RotToDir and IniFile
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Example;
using GaldeVo;
using GTA;
using GTA.Math;
using GTA.Native;
using INI;
using Xunit;
using ZenneTra;

// Each test plays the real scripts through the example's host: keys to ValsaTix, then UFOInvasion, then a frame.
public class ModTests : IDisposable
{
    /// <summary>
    /// Its constructor clears World.Entities and GameTime, so no entity survives from another test.
    /// </summary>
    private readonly Host Host = new Host();

    // The scripts' state is static: each test leaves it as it found it.
    public void Dispose()
    {
        ValsaTix.Mods.Clear();
        ValsaTix.MainMenu = ValsaTix.ModMenu = false;
        ValsaTix.ModID = -1;
        UFOInvasion.IsActive = UFOInvasion.MenuShow = false;
        UFOInvasion.AmountUFO = 3;
        UFOInvasion.CanAbduct = true;
        UFOInvasion.seletion.Position = new Point(0, 0);
    }

    private void Play(params string[] lines)
    {
        foreach (var line in lines)
        {
            // Run is false only for a line it cannot parse; the line then serves as the failure
            // message.
            Assert.True(Host.Run(line), line);
        }
    }

    /// <summary>
    /// Drawn text looks like "\"UFOs: 3\" at x,y". The closing quote and space keep "UFOs: 3" from
    /// matching "UFOs: 30".
    /// </summary>
    private static bool Shows(string caption) => UI.Drawn.Any(d => d.StartsWith("\"" + caption + "\" "));
    private static bool Sounds(string name) => Function.Calls.Any(c => c.Key == Hash.PLAY_SOUND_FRONTEND && (string)c.Value[1] == name);
    private static IEnumerable<T> All<T>() => World.Entities.OfType<T>();
    /// <summary>
    /// World.AddExplosion records x, y and z as the first three float arguments.
    /// </summary>
    private static IEnumerable<Vector3> Explosions() => Function.Calls.Where(c => c.Key == Hash.ADD_EXPLOSION)
        .Select(c => new Vector3((float)c.Value[0], (float)c.Value[1], (float)c.Value[2]));

    private void StartInvasion()
    {
        // Opens the hub, enters the UFO Invasion settings and toggles its first row on, then runs
        // one more frame.
        Play("Ctrl+X", "NumPad5", "NumPad5", "wait 1");
    }

    [Fact]
    public void HubMenuHandsTheModItsMenuAndTakesItBack()
    {
        Play("Ctrl+X");
        Assert.True(Shows("ValsaTix Mods") && Shows("UFO Invasion v1.0"));
        Play("NumPad5");
        Assert.True(Shows("UFO Invasion: False") && Shows("Amount of UFOs: 3"));
        Assert.True(Sounds("SELECT"));
        Play("NumPad0");
        Assert.True(Shows("ValsaTix Mods") && !Shows("Settings"));
    }

    [Fact]
    public void HubMenuWrapsRoundAndDoesNothingWithoutMods()
    {
        // With an empty list, navigating plays no sound and selecting plays SELECT but opens no
        // mod menu.
        ValsaTix.Mods.Clear();
        Play("Ctrl+X", "NumPad2");
        Assert.False(Sounds("NAV_UP_DOWN"));
        Play("NumPad5");
        Assert.False(ValsaTix.ModMenu);
        Assert.True(Sounds("SELECT"));

        foreach (var name in new[] { "First", "Second" })
        {
            ValsaTix.Mods.Add(new UIText(name, new Point(10, 30 * ValsaTix.Mods.Count), 0.6f, Color.White, GTA.Font.ChaletComprimeCologne, false));
        }
        // Up from the first of two entries wraps to the last. The highlight then moves 30 pixels
        // back up on the next press down, matching the spacing of the entries. Two more presses,
        // down and select, leave ModID at 1.
        Play("NumPad8");
        Assert.Contains("box ForestGreen 260x30 at 60,181", UI.Drawn);
        Assert.True(Sounds("NAV_UP_DOWN"));
        Play("NumPad2");
        Assert.Contains("box ForestGreen 260x30 at 60,151", UI.Drawn);
        Play("NumPad2", "NumPad5");
        Assert.True(ValsaTix.ModMenu && ValsaTix.ModID == 1);
        Assert.False(Shows("Settings"));
    }

    [Fact]
    public void SettingsKeepTheAmountWithinOneToFiftyAndWarnAboveTwenty()
    {
        // NumPad2 moves to the amount row. Five presses from 3 stop at 1, and 19 presses reach 20
        // with no subtitle. Since Run clears the subtitle, the warning must be set again on the
        // final press at 50.
        Play("Ctrl+X", "NumPad5", "NumPad2");
        for (int i = 0; i < 5; i++)
        {
            Play("NumPad4");
        }
        Assert.True(Shows("Amount of UFOs: 1"));
        for (int i = 0; i < 19; i++)
        {
            Play("NumPad6");
        }
        Assert.True(Shows("Amount of UFOs: 20"));
        Assert.Null(UI.Subtitle);
        for (int i = 0; i < 40; i++)
        {
            Play("NumPad6");
        }
        Assert.True(Shows("Amount of UFOs: 50"));
        Assert.Equal("Warning: The UFO A.I. may not work!", UI.Subtitle);
    }

    [Fact]
    public void InvasionStartsAndStops()
    {
        StartInvasion();
        Assert.Equal(3, All<Vehicle>().Count());
        Assert.True(Shows("UFOs: 3") && Shows("UFO Invasion has Started!"));
        // 150 frames is 3000 ms of game time, after which the start banner is gone.
        Play("wait 150");
        Assert.False(Shows("UFO Invasion has Started!"));
        Play("NumPad2", "NumPad6");
        Assert.Equal("Deactive the Mod to Change Amount of UFOs!", UI.Subtitle);
        Assert.True(Shows("Amount of UFOs: 3"));

        // Waits up to 500 frames for a shot in flight. Turning the mod off must remove every
        // vehicle and prop and explode each shot still flying in that same frame.
        Play("NumPad8");
        for (int i = 0; i < 500 && !All<Prop>().Any(); i++)
        {
            Play("wait 1");
        }
        int inFlight = All<Prop>().Count();
        Assert.NotEqual(0, inFlight);
        Play("NumPad5");
        Assert.True(Shows("UFO Invasion: False"));
        Assert.Empty(All<Vehicle>());
        Assert.Empty(All<Prop>());
        Assert.Equal(inFlight, Explosions().Count());
    }

    [Fact]
    public void UFOsAbductOnePedAtATime()
    {
        // Leaves only the player, then puts one ped 30 units from the origin for each UFO.
        World.Entities.RemoveAll(e => e is Ped && !((Ped)e).IsPlayer);
        var peds = new[] { new Vector3(30f, 0f, 0f), new Vector3(0f, 30f, 0f), new Vector3(-30f, 0f, 0f) }
            .Select(at => World.CreatePed(new Model("a_m_y_hipster_01"), at)).ToArray();
        Play("Ctrl+X", "NumPad5", "NumPad5");
        var ufos = All<Vehicle>().ToArray();
        for (int i = 0; i < ufos.Length; i++)
        {
            // Each UFO starts at hover height above its own ped, so all three can try to abduct at
            // once.
            ufos[i].Position = peds[i].Position + new Vector3(0f, 0f, 40f);
        }
        for (int i = 0; i < 1000 && peds.Any(p => p.Exists()); i++)
        {
            Play("wait 1");
            // Counts peds off the ground: at most one may be lifted, and only while the slot is
            // taken.
            int lifted = peds.Count(p => p.Exists() && p.HeightAboveGround > 0f);
            Assert.True(lifted == 0 || lifted == 1 && !UFOInvasion.CanAbduct);
        }
        Assert.Equal(new[] { Game.Player.Character }, All<Ped>());
    }

    [Fact]
    public void UFOsShotDownAreCountedOffAndTheLastEndsTheInvasion()
    {
        StartInvasion();
        // Shooting zeroes the nearest UFO's health, and the counter shows 2 after the following
        // frame.
        Play("shoot", "wait 1");
        Assert.True(Shows("UFOs: 2") && !Shows("UFOs: 3"));
        Assert.Equal(2, All<Vehicle>().Count());
        Play("shoot", "shoot", "wait 2");
        Assert.True(Shows("UFO Invasion: False"));
        Assert.Empty(All<Vehicle>());
        // UFOCount reads 3 again once the invasion has ended.
        Assert.Equal(3, UFOInvasion.UFOCount);
    }

    [Fact]
    public void UFOsShotsExplodeWhereThePlayerStands()
    {
        StartInvasion();
        // The player never moves in the stub, so a shot aimed at the player's position lands
        // within 5 units of it.
        for (int i = 0; i < 1000 && !Explosions().Any(); i++)
        {
            Play("wait 1");
        }
        Assert.Contains(Explosions(), e => e.DistanceTo(Game.Player.Character.Position) < 5f);
    }

    [Fact]
    public void GetAllPedsFollowsTheFarthestPedOfEachRing()
    {
        World.Entities.RemoveAll(e => e is Ped && !((Ped)e).IsPlayer);
        // A lone ped at 1300 is not found, but with peds at 100, 400 and 850 it is, while a ped at
        // 1800 still is not.
        var far = World.CreatePed(new Model("a_m_y_hipster_01"), new Vector3(1300f, 0f, 0f));
        Assert.Empty(UFOInvasion.GetAllPeds());

        var near = World.CreatePed(new Model("a_m_y_hipster_01"), new Vector3(100f, 0f, 0f));
        var ring1 = World.CreatePed(new Model("a_m_y_hipster_01"), new Vector3(400f, 0f, 0f));
        var ring2 = World.CreatePed(new Model("a_m_y_hipster_01"), new Vector3(850f, 0f, 0f));
        var beyond = World.CreatePed(new Model("a_m_y_hipster_01"), new Vector3(1800f, 0f, 0f));
        var found = UFOInvasion.GetAllPeds();
        Assert.True(found.Contains(near) && found.Contains(ring1) && found.Contains(ring2) && found.Contains(far));
        Assert.DoesNotContain(beyond, found);
    }

    [Fact]
    public void RotToDirFacesTheHeadingAndPitch()
    {
        // A heading of 90 degrees about Z points along -X, and a pitch of 90 about X points
        // straight up.
        var heading = UFOInvasion.RotToDir(new Vector3(0f, 0f, 90f));
        Assert.Equal(-1f, heading.X, 4);
        Assert.Equal(0f, heading.Y, 4);
        var pitch = UFOInvasion.RotToDir(new Vector3(90f, 0f, 0f));
        Assert.Equal(1f, pitch.Z, 4);
        Assert.Equal(0f, pitch.X, 4);
        Assert.Equal(0f, pitch.Y, 4);
    }

    [Fact]
    public void IniFileReadsBackWhatItWrote()
    {
        // A unique temporary file per run. Writing a key again replaces its value, and a missing
        // key or section reads back as an empty string.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
        var ini = new IniFile(path);
        ini.IniWriteValue("UFO Invasion", "Amount", "3");
        ini.IniWriteValue("ValsaTix", "Open", "Ctrl+X");
        ini.IniWriteValue("UFO Invasion", "Amount", "21");
        Assert.Equal("21", ini.IniReadValue("UFO Invasion", "Amount"));
        Assert.Equal("Ctrl+X", ini.IniReadValue("ValsaTix", "Open"));
        Assert.Equal("", ini.IniReadValue("UFO Invasion", "Open"));
        Assert.Equal("", ini.IniReadValue("Missing", "Amount"));
        File.Delete(path);
    }
}
