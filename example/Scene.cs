/*
 * Builds level 0 from code: a camera, an inactive holder of prefabs, the hero with its monster
 * manager and monster tiers, a canvas with speech balloons and panels, the GameController with its
 * overlays, the Intro and the sword rig. The pieces are wired by direct references: both balloons
 * and their Texts are given to both the controller and the Intro, and the hero's AudioSource
 * doubles as the controller's Horde. Add makes each named child under its parent at the world
 * origin, so callers set positions afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>Builds level 0 in code, as its scene file would hold it: the host's part. Positions are pixels, the hero at the centre.</summary>
public static class Scene {
    public static void Build() {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        // With the camera at the origin, screen point (512, 384) maps to world x, y (0, 0), where
        // the hero stands.
        camera.transform.position = new Vector3(0, 0, -10);
        // Prefabs are assets in Unity: here they wait under an inactive holder.
        var assets = new GameObject("Prefabs");
        // Children of this inactive holder are inactive in the hierarchy, so prefabs are neither
        // woken, started nor found by FindObjectsOfType; an Instantiate copy has no parent and
        // keeps only its own active flag.
        assets.SetActive(false);

        var hero = new GameObject("Hero") { tag = "Player" };
        // This same source becomes controller.Horde below.
        AudioSource horde = hero.AddComponent<AudioSource>();
        hero.AddComponent<HordeAudio>();
        Hero heroScript = hero.AddComponent<Hero>();
        heroScript.HitPoints = 10;
        heroScript.HitEffect = Add<Animation>("HitEffect", hero);
        heroScript.HitSound = Add<AudioSource>("HitSound", hero);
        // Hit radius in pixels: hero 40, monsters 30, blade 50.
        hero.AddComponent<CircleCollider2D>().radius = 40;
        hero.AddComponent<Rigidbody2D>();

        MonsterManager manager = hero.AddComponent<MonsterManager>();
        // Both parents sit at the scene root, not under the hero; Show counts the children of
        // BloodStains.
        manager.monsterParent = new GameObject("Monsters").transform;
        manager.bloodStainsParent = new GameObject("BloodStains").transform;
        Transform effects = new GameObject("Effects").transform;
        // One death effect prefab is shared by all eight monster prefabs.
        GameObject deathEffect = Add<AutoKill>("MonsterDeathEffect", assets).gameObject;
        deathEffect.AddComponent<ParticleSystem>();
        deathEffect.SetActive(false);
        // Four front and four back tiers, named Front0 to Front3 and Back0 to Back3.
        manager.prefabs = Tiers("Front", assets, deathEffect, effects);
        manager.backPrefabs = Tiers("Back", assets, deathEffect, effects);
        manager.bloodStains = new[] { Add<SpriteRenderer>("BloodStain1", assets).gameObject, Add<SpriteRenderer>("BloodStain2", assets).gameObject };
        manager.maxRadius = 600;
        // 768 / 1024 = 0.75, the screen's own aspect.
        manager.heightByWidthRatio = 0.75f;
        manager.gameDuration = 200;
        manager.monstersPerSecond = 1;
        manager.monsterSpeed = 30;
        manager.monsterSpeedVariation = 20;
        manager.swordCuttingVelocity = 360;
        manager.swordCuttingLinearVelocity = 200;

        var canvas = new GameObject("Canvas");
        // Balloons sit 120 pixels above and below the hero's centre.
        GameObject heroBallon = Balloon("HeroBallon", canvas, new Vector2(0, 120));
        GameObject swordBallon = Balloon("SwordBallon", canvas, new Vector2(0, -120));

        var controllerObject = new GameObject("GameController");
        // Made as a direct child before the controller, so Host.Value(controller, "Dark") finds it
        // through FindChild; it starts at 0.5.
        Add<MeshRenderer>("Dark", controllerObject).material.SetFloat("_Value", 0.5f);
        GameController controller = controllerObject.AddComponent<GameController>();
        controller.Music = controllerObject.AddComponent<AudioSource>();
        // Started when the component wakes in the first frame, so Show reports music on from then.
        controller.Music.playOnAwake = true;
        controller.GodSound = controllerObject.AddComponent<AudioSource>();
        controller.Horde = horde;
        controller.WinEffect = controllerObject.AddComponent<ParticleSystem>();
        controller.GodLight = Add<SpriteRenderer>("GodLight", controllerObject);
        // Alpha 0 makes the light start fully transparent.
        controller.GodLight.color = new Color(1, 1, 1, 0);
        controller.HeroImage = Add<SpriteRenderer>("HeroImage", controllerObject);
        // Nine sprites named hero0 to hero8; the image starts at hero0.
        controller.HeroSprites = new Sprite[9];
        for (int i = 0; i < 9; i++) {
            controller.HeroSprites[i] = new Sprite { name = "hero" + i };
        }
        controller.HeroImage.sprite = controller.HeroSprites[0];
        controller.HeroBallon = heroBallon;
        controller.SwordBallon = swordBallon;
        // Finds the Text child that Balloon made.
        controller.HeroText = heroBallon.transform.GetComponentInChildren<Text>();
        controller.SwordText = swordBallon.transform.GetComponentInChildren<Text>();
        // All three panels start inactive, so Show prints "panels none" and a restart line does
        // nothing until one appears.
        controller.PausePanel = Panel("PausePanel", canvas);
        controller.GameOverPanel = Panel("GameOverPanel", canvas);
        controller.WinPanel = Panel("WinPanel", canvas);
        controller.WinPanel.AddComponent<Animation>();

        var introObject = new GameObject("Intro");
        // Dark1 gets no _Value, so it reads 0 while Dark2 starts at 0.5.
        Add<MeshRenderer>("Dark1", introObject);
        Add<MeshRenderer>("Dark2", introObject).material.SetFloat("_Value", 0.5f);
        Intro intro = introObject.AddComponent<Intro>();
        // The Intro gets the very balloons and Texts the controller holds.
        intro.HeroBallon = heroBallon;
        intro.SwordBallon = swordBallon;
        intro.HeroText = controller.HeroText;
        intro.SwordText = controller.SwordText;

        var rig = new GameObject("Sword");
        SwordController point = Add<SwordController>("SwordPoint", rig);
        // 200 pixels below the hero.
        point.transform.position = new Vector3(0, -200);
        point.gameObject.AddComponent<Rigidbody2D>();
        point.gameObject.AddComponent<AudioSource>();
        point.swordIdleEffect = point.gameObject.AddComponent<ParticleSystem>();
        point.swordIdleAnimation = point.gameObject.AddComponent<Animation>();
        point.whooshMaxAngle = 30;
        // A root object, so its world position is set directly.
        point.SwordLastWayTarget = new GameObject("SwordLastWayTarget").transform;
        point.SwordLastWayTarget.position = new Vector3(0, 100);
        GameObject blade = Add<Sword>("Blade", point.gameObject).gameObject;
        blade.tag = "Sword";
        // Local offset from the point: the blade sits at world (0, -150).
        blade.transform.localPosition = new Vector3(0, 50);
        blade.transform.rotation = Quaternion.Euler(0, 0, 180);
        blade.AddComponent<Rigidbody2D>();
        blade.AddComponent<CircleCollider2D>().radius = 50;
        blade.AddComponent<AudioSource>();
        point.sword = blade;
    }

    /// <summary>A new child of parent holding a T.</summary>
    static T Add<T>(string name, GameObject parent) where T : Component, new() {
        var child = new GameObject(name);
        // SetParent keeps the world position, and a new object is at the origin, so the child
        // starts at world (0, 0) whatever its parent's position.
        child.transform.SetParent(parent.transform);
        return child.AddComponent<T>();
    }

    /// <summary>Four inactive monster prefabs, one a tier.</summary>
    static GameObject[] Tiers(string side, GameObject assets, GameObject deathEffect, Transform effects) {
        var tiers = new GameObject[4];
        for (int i = 0; i < tiers.Length; i++) {
            Monster monster = Add<Monster>(side + i, assets);
            monster.MonsterDeathEffect = deathEffect;
            monster.EffectsParent = effects;
            monster.gameObject.AddComponent<SpriteRenderer>();
            monster.gameObject.AddComponent<CircleCollider2D>().radius = 30;
            // Each prefab is inactive twice: by its own flag and by the holder.
            monster.gameObject.SetActive(false);
            tiers[i] = monster.gameObject;
        }
        return tiers;
    }

    static GameObject Balloon(string name, GameObject canvas, Vector2 anchoredPosition) {
        var balloon = new GameObject(name);
        // Must come before SetParent: AddComponent puts the RectTransform in the Transform's
        // place, and the replaced Transform's parent link would be lost.
        balloon.AddComponent<RectTransform>().anchoredPosition = anchoredPosition;
        balloon.transform.SetParent(canvas.transform);
        Add<Text>("Text", balloon);
        return balloon;
    }

    static GameObject Panel(string name, GameObject canvas) {
        var panel = new GameObject(name);
        panel.transform.SetParent(canvas.transform);
        // Stays hidden until the GameController shows it.
        panel.SetActive(false);
        return panel;
    }
}
