/*
 * Drives the game's scene through a Host clock, one test at a time, because tests share static
 * engine state such as Time and the set of touching pairs in Physics2D. Play advances the clock by
 * a relative number of seconds, and At injects a mouse, press, release, key or click command
 * stamped with the current time. Scene objects are looked up again on each access, so after a
 * restart they resolve to the new scene. Tests often set public tuning fields before Grab so that
 * long phases happen within a few seconds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test loads the example's scene and plays it through the stand-in, as the start does.</summary>
public class GameTests {
    /// <summary>
    /// xUnit builds a new GameTests per test, so each test gets its own Host and its own scene.
    /// </summary>
    readonly Host _host = new Host();

    /// <summary>
    /// These lookups are not cached, so after a restart they return the fresh scene's objects
    /// instead of destroyed ones.
    /// </summary>
    GameController Controller => Find<GameController>();
    Hero Hero => Find<Hero>();
    MonsterManager Manager => Find<MonsterManager>();
    static Monster[] Monsters => Object.FindObjectsOfType<Monster>();
    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>
    /// Until takes an absolute time, so Play adds seconds to Now. At prefixes the command with Now,
    /// so at 1.02 "press" becomes "1.02 press".
    /// </summary>
    void Play(double seconds) => _host.Until(_host.Now + seconds);
    void At(string command) => _host.Run($"{_host.Now} {command}");

    /// <summary>Grabs the sword at its start (screen pixel 512, 184) once a second has passed.</summary>
    void Grab() {
        Play(1);
        At("mouse 512 184");
        At("press");
        // The short play lets at least one frame handle the press before the caller continues.
        Play(0.02);
    }

    /// <summary>Grabs, lets the first monster spawn, stops the horde and returns that monster.</summary>
    Monster OneMonster() {
        Grab();
        Play(0.1);
        Manager.StopSpawning();
        // Assert.Single fails if the 0.1 s spawned no monster or more than one.
        return Assert.Single(Monsters);
    }

    [Fact]
    public void Intro_SweepsDark1AndTalks() {
        Intro intro = Find<Intro>();
        // Dark1 reads about -0.5 at 1.5 s and, after Play(3), about 0.5 at 4.5 s.
        Play(1.5);
        Assert.Equal(-0.5, Host.Value(intro, "Dark1"), 0.05);
        Play(3);
        Assert.Equal(0.5, Host.Value(intro, "Dark1"), 0.05);
        foreach (var (seconds, text) in new[] { (6.0, "Wake up hero, they are coming"), (13.0, "Oh no, I have to protect him"),
            (17.0, "Hey you!"), (21.0, "Yes, you! Take me and protect the knight!") }) {
            // The loop uses absolute times. After the 6 s line it jumps to 11.2 s for the hero's
            // reply, then continues to 13 s.
            _host.Until(seconds);
            Assert.True(Controller.SwordBallon.activeSelf);
            Assert.Equal(text, Controller.SwordText.text);
            if (seconds == 6) {
                _host.Until(11.2);
                Assert.Equal("...", Controller.HeroText.text);
            }
        }
    }

    [Fact]
    public void FirstGrab_StartsTheFight_AndAFarPressStartsNothing() {
        Intro intro = Find<Intro>();
        Play(1);
        // Screen pixels map to world points as offsets from (512, 384), so 512,184 is the sword's
        // start at (0, -200). Pressing at 562 is 50 pixels to the right of it.
        At("mouse 562 184");
        At("press");
        Play(2);
        Assert.Empty(Monsters);
        Assert.Equal(0, Controller.GameProgress);
        At("release");
        Grab();
        Assert.Equal("Swing me as fast as you can", Controller.SwordText.text);
        Assert.False(Find<SwordController>().swordIdleEffect.isPlaying);
        Play(7);
        Assert.NotEmpty(Monsters);
        Assert.InRange(Controller.GameProgress, 0.03f, 0.033f);
        Assert.True(Manager.GetComponent<AudioSource>().isPlaying);
        Assert.False(intro.gameObject.activeSelf);
    }

    [Fact]
    public void Drag_MovesThePointAndWhooshes_ReleasePlaysTheIdleAgain() {
        Grab();
        SwordController point = Find<SwordController>();
        At("mouse 700 300");
        Play(0.1);
        // Pixel (700, 300) becomes world (700 - 512, 300 - 384) = (188, -84).
        Assert.Equal(new Vector2(188, -84), point.GetComponent<Rigidbody2D>().position);
        Assert.True(point.GetComponent<AudioSource>().time > 0.05f, "the whoosh plays through, not restarted each frame");
        // The pointer is held still here, so even after the rotation is set directly the stopped
        // whoosh must not start again.
        point.sword.transform.rotation = Quaternion.Euler(0, 0, 90);
        point.GetComponent<AudioSource>().Stop();
        Play(0.1);
        Assert.False(point.GetComponent<AudioSource>().isPlaying);
        At("release");
        Play(0.02);
        At("mouse 100 100");
        Play(0.1);
        Assert.True(point.swordIdleEffect.isPlaying && point.swordIdleAnimation.isPlaying);
        // After release, mouse moves no longer drag the point, so it stays at (188, -84).
        Assert.Equal(new Vector2(188, -84), point.GetComponent<Rigidbody2D>().position);
    }

    [Fact]
    public void DragArea_ShrinksWithGameProgress() {
        // Progress counts from the grab. With GameTime 10 it reaches 5.1 / 10 = 0.51 after the 0.1
        // s and 5 s holds.
        Controller.GameTime = 10;
        Hero.HitPoints = 1000;
        Grab();
        foreach (var (seconds, x, y) in new[] { (0.1, 1, -1), (5.0, -1, 1) }) {
            // The corners (1, -1) and (-1, 1) become pixels (1024, 0) and (0, 768). Both lie
            // outside the area, so the point is clamped to half-widths 500 - 300p and 350 - 250p.
            // At p = 0.51 these are 347 and 222.5.
            At($"mouse {512 + 512 * x} {384 + 384 * y}");
            Play(seconds);
            float progress = Controller.GameProgress;
            Vector2 position = Find<SwordController>().GetComponent<Rigidbody2D>().position;
            Assert.Equal(x * (500 - 300 * progress), position.x, 1.0);
            Assert.Equal(y * (350 - 250 * progress), position.y, 1.0);
        }
        Assert.InRange(Controller.GameProgress, 0.5f, 0.52f);
    }

    [Fact]
    public void Horde_WalksToTheHero_MirroredRightOfTheAxis() {
        Grab();
        Play(3);
        Monster[] monsters = Monsters;
        float[] distances = monsters.Select(m => ((Vector2)m.transform.position).magnitude).ToArray();
        Play(1);
        Assert.Equal(3, monsters.Length);
        for (int i = 0; i < monsters.Length; i++) {
            Assert.True(((Vector2)monsters[i].transform.position).magnitude < distances[i]);
            // Monsters right of the axis have x scale -1, and those on the left keep 1.
            Assert.Equal(monsters[i].transform.position.x > 0 ? -1 : 1, monsters[i].transform.localScale.x);
        }
    }

    [Fact]
    public void Spawn_OnTheEllipse_FrontPrefabAbove_TierAndHealthRiseWithTime() {
        // A short gameDuration and a high spawn rate put every tier within the 400 frames of 0.02
        // s, 8 s in all.
        Manager.gameDuration = 4;
        Manager.monstersPerSecond = 10;
        Hero.HitPoints = 1000;
        Grab();
        var seen = new HashSet<Monster>();
        var tiers = new List<int>();
        for (int frame = 0; frame < 400; frame++) {
            Play(0.02);
            foreach (Monster monster in Monsters.Where(seen.Add)) {
                Vector3 p = monster.transform.position;
                // Each spawn point satisfies x²/600² + y²/450² = 1 to three decimal places.
                Assert.Equal(1, p.x * p.x / (600 * 600) + p.y * p.y / (450 * 450), 3);
                // The name is the prefab name plus a one-digit tier. [..^1] drops that digit, and
                // [^1] - '0' reads it.
                Assert.Equal(p.y > 0 ? "Front" : "Back", monster.gameObject.name[..^1]);
                int tier = monster.gameObject.name[^1] - '0';
                float health = (float)typeof(Monster).GetField("health", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(monster);
                // Health is read from the private field and must equal 1 + 2·tier, so tier 3 has
                // 7.
                Assert.Equal(1 + 2 * tier, health);
                tiers.Add(tier);
            }
        }
        Assert.Equal(0, tiers[0]);
        Assert.Equal(new[] { 0, 1, 2, 3 }, tiers.Distinct().OrderBy(t => t));
        // The last 30 spawned monsters must all be at the top tier.
        Assert.All(tiers.Skip(tiers.Count - 30), t => Assert.Equal(3, t));
    }

    [Fact]
    public void TouchingMonster_HurtsTheHeroOnceASecond() {
        OneMonster().transform.position = new Vector3(0, 0);
        Play(3.5);
        // A fresh hero has 10 hit points, so 6 after 3.5 s means four hits of 1 each. Those are
        // the first contact plus one each second after it.
        Assert.Equal(6, Hero.HitPoints);
        Assert.True(Hero.HitEffect.isPlaying && Hero.HitSound.isPlaying);
    }

    [Fact]
    public void FastSwing_CutsAMonsterDown_LeavingAStainAndAnEffect() {
        OneMonster().transform.position = new Vector3(-200, 100);
        // Pixel (312, 434) is world (-200, 50), so the point jumps from (0, -200) to the monster
        // in one frame. That is a fast swing.
        At("mouse 312 434");
        Play(0.04);
        Assert.Empty(Monsters);
        Assert.Equal(1, Manager.bloodStainsParent.childCount);
        Assert.Single(Object.FindObjectsOfType<AutoKill>());
        Play(1.1);
        // The cut leaves one AutoKill effect, and it is gone within 1.1 s.
        Assert.Empty(Object.FindObjectsOfType<AutoKill>());
    }

    [Theory]
    [InlineData(1.4f, 0f)]
    [InlineData(2f, 0.5f)]
    [InlineData(2.6f, 1f)]
    public void Cut_ByRotationOrLinearSpeed_TheLargerWins(float times, float damage) {
        Play(0.1);
        Sword sword = Find<Sword>();
        Transform point = sword.transform.parent;
        // Turn and Move apply their whole change at once. Rigidbody2D.Measure divides it by the
        // step time to give angular or linear speed. Measure also normalises the angle change into
        // -180..180 degrees, so a turn past 360 still counts as small.
        void Turn(float k) => sword.transform.rotation = Quaternion.Euler(0, 0, sword.transform.rotation.eulerAngles.z + 2 * k);
        void Move(float k) => point.position = point.position + new Vector3(2 * k, 0);
        Turn(times);
        Play(0.02);
        // The huge second threshold leaves only rotation able to cut, and the rows expect 0, 0.5
        // or 1 as the speed grows.
        Assert.Equal(damage, sword.Cut(100, 1e9f));
        // The sword's sound plays only when the cut does damage.
        Assert.Equal(damage > 0, sword.GetComponent<AudioSource>().isPlaying);
        Move(times);
        Play(0.02);
        // With no turn in this step, only linear speed counts, against its own threshold of 100.
        Assert.Equal(damage, sword.Cut(1e9f, 100));
        Turn(times);
        Move(2);
        Play(0.02);
        // Move(2) matches the middle row on its own, so the larger of the two results wins and the
        // value is never below 0.5.
        Assert.Equal(Mathf.Max(damage, 0.5f), sword.Cut(100, 100));
    }

    [Fact]
    public void PushBack_MovesTheMonsterFromTheHero_RedFor02Seconds() {
        Monster monster = OneMonster();
        monster.StartMoving(Hero.gameObject, 50, 1, 1, 5, Manager.bloodStains[0]);
        monster.transform.position = new Vector3(-100, 0);
        monster.PushBack();
        // The monster is pushed 10 units further from the hero at the origin, from -100 to -110.
        Assert.Equal(-110, monster.transform.position.x, 0.01);
        Material material = monster.GetComponent<SpriteRenderer>().material;
        Assert.Equal(Color.red, material.color);
        Play(0.1);
        Assert.Equal(Color.red, material.color);
        Play(0.14);
        // The red tint lasts about 0.2 s: it is still red at 0.1 s and white again by 0.24 s.
        Assert.Equal(Color.white, material.color);
    }

    [Fact]
    public void BloodStains_StayAt30_OldestRemovedFirst() {
        Manager.monstersPerSecond = 1000;
        Grab();
        Play(1.3);
        Monster[] monsters = Monsters;
        monsters[0].SendMessage("Die");
        Play(0.02);
        // After one death there is exactly one stain under the parent, and this keeps it.
        SpriteRenderer first = Object.FindObjectsOfType<SpriteRenderer>().Single(r => r.transform.parent == Manager.bloodStainsParent);
        foreach (Monster monster in monsters.Skip(1).Take(59)) {
            monster.SendMessage("Die");
        }
        Play(0.02);
        Assert.Equal(30, Manager.bloodStainsParent.childCount);
        // Sixty deaths leave 30 stains, and the first one counts as false because it has been
        // destroyed.
        Assert.False(first);
    }

    [Fact]
    public void Fight_LightDarkSpritesAndDialogsFollowTheClock() {
        Controller.GameTime = 200;
        Hero.HitPoints = 1e6f;
        Manager.monstersPerSecond = 0.1f;
        Grab();
        double start = _host.Now;
        foreach (var (seconds, sprite, text) in new[] { (51.5, "hero1", "Are you alive, hero?"),
            (100.5, "hero2", "There are too many of them"), (150.5, "hero3", "Is it a snowman there?") }) {
            _host.Until(start + seconds);
            float progress = Controller.GameProgress;
            // With GameTime 200, at 100.5 s progress is 0.5025, GodLight alpha equals it, and Dark
            // is 0.5 - 0.5025 / 2 ≈ 0.249.
            Assert.Equal(seconds / 200, progress, 0.01);
            Assert.Equal(progress, Controller.GodLight.color.a);
            Assert.Equal(0.5 - progress / 2, Host.Value(Controller, "Dark"), 0.001);
            Assert.Equal(sprite, Controller.HeroImage.sprite.name);
            Assert.Equal(text, Controller.SwordText.text);
        }
    }

    [Fact]
    public void Defeat_BelowZeroNotAtZero_ThenNoWin() {
        Controller.GameTime = 6;
        Hero.HitPoints = 1;
        Grab();
        Play(0.1);
        Assert.Single(Monsters).transform.position = new Vector3(0, 0);
        Play(0.9);
        // Reaching 0 hit points does not end the fight, and Dark still reads 0.4 to 0.5.
        Assert.Equal(0, Hero.HitPoints);
        Assert.InRange(Host.Value(Controller, "Dark"), 0.4f, 0.5f);
        Play(0.3);
        // Only the next hit, which drops the hero below zero, starts the defeat.
        Assert.Equal(-1, Hero.HitPoints);
        Play(1.1);
        Assert.True(Controller.GameOverPanel.activeSelf);
        Assert.Equal(-1, Host.Value(Controller, "Dark"), 0.05);
        int count = Monsters.Length;
        Play(7);
        // After defeat, passing GameTime 6 spawns nothing, deals no more damage and shows no win
        // panel.
        Assert.Equal(count, Monsters.Length);
        Assert.Equal(-1, Hero.HitPoints);
        Assert.False(Controller.WinPanel.activeSelf);
    }

    [Fact]
    public void Win_AfterGameTime_FiftyMonstersDieAndTheRestVanish() {
        Controller.GameTime = 3;
        Manager.monstersPerSecond = 100;
        Grab();
        Play(4.2);
        Assert.InRange(Find<SwordController>().transform.position.y, 90, 100);
        Play(1.3);
        Assert.Empty(Monsters);
        // Of the many spawned monsters, exactly 50 die with an effect and the rest vanish without
        // one.
        Assert.Equal(50, Object.FindObjectsOfType<AutoKill>().Length);
        Assert.Null(Find<SwordController>());
        Assert.Equal("hero8", Controller.HeroImage.sprite.name);
        Assert.True(Controller.GodSound.isPlaying && Controller.WinEffect.isPlaying && !Controller.Horde.isPlaying);
        Assert.True(Controller.WinPanel.activeSelf && Controller.WinPanel.GetComponent<Animation>().isPlaying);
    }

    [Fact]
    public void Space_PausesTheFightAndMusic_AndResumes() {
        Grab();
        At("key space");
        Play(0.1);
        float time = Time.time;
        float progress = Controller.GameProgress;
        Play(2);
        Assert.True(Controller.PausePanel.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(time, Time.time);
        // While paused, timeScale 0 freezes Time.time and the game's progress.
        Assert.Equal(progress, Controller.GameProgress);
        Assert.False(Controller.Music.isPlaying);
        At("key space");
        Play(0.1);
        Assert.False(Controller.PausePanel.activeSelf);
        Assert.True(Time.time > time && Controller.Music.isPlaying);
    }

    [Fact]
    public void Pause_ResumesTheMusicOnlyIfItHadBeenPlaying() {
        Play(0.1);
        Controller.Music.Stop();
        At("key space");
        Play(0.1);
        At("key space");
        Play(0.1);
        // Resuming restarts the music only if it was playing when the pause began.
        Assert.False(Controller.Music.isPlaying);
    }

    [Fact]
    public void Restart_LoadsAFreshSceneAtTimeScaleOne() {
        GameController old = Controller;
        // Negative hit points bring the game-over panel with no grab at all.
        Hero.HitPoints = -1;
        Play(1.2);
        Assert.True(old.GameOverPanel.activeSelf);
        At("key space");
        Play(0.1);
        At("click restart");
        Play(0.1);
        // The old controller counts as false because loading the fresh scene destroyed it.
        Assert.False(old);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(10, Hero.HitPoints);
        Assert.False(Controller.GameOverPanel.activeSelf);
        Assert.NotNull(Find<Intro>());
    }
}
