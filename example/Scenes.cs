// The scenes of the build list and their prefabs, as the editor's files would hold them: only what
// the scripts find, bind or instantiate. Art is placeholder: one character a sprite or tile.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cinemachine;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public static class Scenes
{
    const int ignoreRaycast = 2, minimapLayer = 8;
    // Rooms hold 20 x 20 floor cells around their centre, walled in.
    const int half = 10;

    static readonly Tile floor = tile("floor", '.', false), wall = tile("wall", '#', true), exit = tile("exit", '>', false);
    static readonly Tile minimapWall = tile("minimapWall", '#', false), minimapExit = tile("minimapExit", '>', false);

    static Sprite sprite(string name, char glyph) => new Sprite { name = name, glyph = glyph };

    static Tile tile(string name, char glyph, bool solid)
    {
        return new Tile { name = name, sprite = sprite(name, glyph), colliderType = solid ? Tile.ColliderType.Grid : Tile.ColliderType.None };
    }

    public static void register()
    {
        Engine.addScene("Menu", menu);
        Engine.addScene("Opening", opening);
        Engine.addScene("Game", game);
        Engine.addScene("Respawn", respawn);
    }

    static GameObject child(string name, Transform parent, params Type[] types)
    {
        var go = new GameObject(name, types);
        go.transform.SetParent(parent);
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    // A private serialized field, as the editor sets it.
    static void set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    static void button(GameObject go, Action click, Action hover = null)
    {
        var b = go.AddComponent<Button>();
        b.onClick = click;
        b.onPointerEnter = hover;
    }

    static void menu()
    {
        var sounds = new GameObject("SoundManager").AddComponent<SoundManager>();
        sounds.volume = 1;
        sounds.soundArray = Enum.GetValues<SoundManager.Sound>().Select(s => new SoundManager.SoundAudioClip
        {
            sound = s,
            indVolume = 1,
            clip = new AudioClip { name = s.ToString(), length = s == SoundManager.Sound.dungeonMusic ? 120 : 0.5f },
        }).ToArray();
        set(new GameObject("Cursor").AddComponent<CursorScript>(), "cursorTexture", new Texture2D { name = "arrow" });

        var nav = new GameObject("MenuNav").AddComponent<MenuNav>();
        button(child("Start", nav.transform), () => { nav.buttonClick(); nav.startGame(); }, nav.buttonHover);
        button(child("Quit", nav.transform), () => { nav.buttonClick(); nav.quitGame(); }, nav.buttonHover);

        var options = new GameObject("OptionsMenu").AddComponent<OptionsMenu>();
        options.dropdown = child("Resolution", options.transform, typeof(Dropdown)).GetComponent<Dropdown>();
        options.dropdown.onValueChanged = options.setResolution;
        options.toggle = child("FullScreen", options.transform, typeof(Toggle)).GetComponent<Toggle>();
        options.toggle.onValueChanged = options.setFullScreen;
        var volume = child("Volume", options.transform, typeof(Slider)).GetComponent<Slider>();
        volume.value = sounds.volume;
        volume.onValueChanged = options.setVolume;
        foreach (string name in new[] { "Arrow", "Crosshair" })
        {
            var option = child(name, options.transform, typeof(CursorOption)).GetComponent<CursorOption>();
            option.cursorTexture = new Texture2D { name = name.ToLowerInvariant() };
            button(option.gameObject, option.setCursor);
        }
    }

    static void opening()
    {
        var opening = new GameObject("Opening", typeof(Text), typeof(Opening)).GetComponent<Opening>();
        opening.newTextTime = 1;
        opening.letterSpeed = 20;
    }

    static void game()
    {
        GameObject hit = effect("hit", 'x'), flash = effect("flash", '\''), alert = effect("alert", '!'), blink = effect("blink", '%');
        var info = new GameObject("LevelInfo") { tag = "LevelInfo" }.AddComponent<LevelInfo>();
        info.font = new Font { name = "font" };
        info.floorTile = floor;
        info.wallTile = wall;
        info.exitTile = exit;
        info.minimapTile = minimapWall;
        info.exitMinimapTile = minimapExit;
        info.enemyPrefabs = new[] { enemy<Trooper>('T', flash, alert), enemy<BurstTrooper>('U', flash, alert), enemy<MinigunTrooper>('M', flash, alert), enemy<BatonTrooper>('K', flash, alert) };
        foreach (GameObject prefab in info.enemyPrefabs) Engine.prefab(prefab);
        info.barrelSpawnFactor = 0.15f;
        info.enemySpawnFactor = 0.2f;
        info.enemySpread = 0.3f;
        info.enemyFireRate = 1;
        info.bulletSpeed = 12;
        info.enemyBulletSpeed = 8;
        info.enemySight = 8;
        info.maxHealth = 10;
        info.maxForceBar = 100;
        info.enemySpeed = 2;
        info.playerSpeed = 5;
        info.playerFireRate = 4;
        info.maxRooms = 6;
        info.bossFloor = 3;

        new GameObject("FadeScreen", typeof(Image), typeof(FadeScreen)).GetComponent<Image>().color = new Color(0, 0, 0, 1);
        new GameObject("BulletPool").AddComponent<BulletPool>().pools = new List<BulletPool.Pool>
        {
            new BulletPool.Pool { tag = "PlayerBullet", prefab = bullet("Projectile", '*', hit), size = 20 },
            new BulletPool.Pool { tag = "EnemyBullet", prefab = bullet("EnemyProjectile", 'o', hit), size = 40 },
        };

        var barrel = new GameObject("Barrel", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(Barrel)) { tag = "Object" };
        barrel.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        barrel.GetComponent<SpriteRenderer>().sprite = sprite("barrel", 'O');
        Engine.prefab(barrel);
        var templates = new GameObject("RoomTemplates") { tag = "Rooms" }.AddComponent<RoomTemplates>();
        templates.grid = new GameObject("Grid");
        templates.corridors = new List<GameObject>();
        GameObject cross = room("LURD", barrel), across = room("LR", barrel), upDown = room("UD", barrel);
        templates.starting = new[] { cross };
        templates.left = new[] { room("L", barrel), across, cross };
        templates.right = new[] { room("R", barrel), across, cross };
        templates.up = new[] { room("U", barrel), upDown, cross };
        templates.down = new[] { room("D", barrel), upDown, cross };
        templates.boss = new[] { bossRoom(flash, alert) };

        // Cameras in update order: the target leans toward the pointer, the virtual camera follows
        // it, the brain moves the main camera.
        var target = new GameObject("CameraPos").AddComponent<CameraTarget>();
        target.threshold = 3;
        var virtualCamera = new GameObject("Virtual Camera", typeof(CinemachineVirtualCamera), typeof(CinemachineBasicMultiChannelPerlin), typeof(ScreenShake));
        virtualCamera.GetComponent<CinemachineVirtualCamera>().Follow = target.transform;
        target.cam = camera("Main Camera", 12, ~(1 << minimapLayer));
        target.cam.gameObject.tag = "MainCamera";
        target.cam.gameObject.AddComponent<CinemachineBrain>();
        Camera minimapCamera = camera("Minimap Camera", 15, 1 << minimapLayer);
        minimapCamera.aspect = 1;

        var hero = new GameObject("hero1", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(Animator)) { tag = "Player" };
        hero.transform.position = new Vector3(0.5f, 0.5f, 0);
        hero.GetComponent<BoxCollider2D>().size = new Vector2(0.7f, 0.7f);
        hero.GetComponent<CircleCollider2D>().radius = 0.35f;
        hero.GetComponent<SpriteRenderer>().sprite = sprite("hero", '@');
        hero.GetComponent<SpriteRenderer>().sortingOrder = 1;
        Transform gun = weapon(hero.transform, sprite("weapon", '+'));
        hero.AddComponent<PlayerController>().cam = target.cam;
        var shooting = hero.AddComponent<Shooting>();
        shooting.firePoint = gun;
        set(shooting, "blasterEffectPrefab", flash);
        var abilities = hero.AddComponent<Abilities>();
        abilities.cam = target.cam;
        abilities.forceStrength = 600;
        foreach (string field in new[] { "blinkEffectPrefab", "echoEffectPrefab", "reEchoEffectPrefab", "reverseBlinkEffectPrefab" }) set(abilities, field, blink);
        target.player = hero.transform;
        minimapCamera.gameObject.AddComponent<Minimap>().player = hero.transform;

        var forceBar = new GameObject("ForceBar", typeof(RectTransform), typeof(ForceBar));
        ((RectTransform)forceBar.transform).sizeDelta = new Vector2(200, 20);
        ((RectTransform)child("Bar", forceBar.transform, typeof(Image)).transform).sizeDelta = new Vector2(200, 20);
        var fill = child("Fill", forceBar.transform, typeof(Image));
        fill.GetComponent<Image>().color = new Color(0.2f, 0.4f, 1, 1);
        ((RectTransform)fill.transform).anchorMax = new Vector2(1, 1);
        var health = new GameObject("HealthBar", typeof(RectTransform)).AddComponent<HealthBar>();
        health.fullHeart = sprite("full", 'H');
        health.halfHeart = sprite("half", 'h');
        health.emptyHeart = sprite("empty", '_');
        new GameObject("StatusBar", typeof(Text), typeof(StatusBar));
    }

    static Camera camera(string name, float size, int cullingMask)
    {
        var cam = new GameObject(name).AddComponent<Camera>();
        cam.orthographicSize = size;
        cam.cullingMask = cullingMask;
        cam.transform.position = new Vector3(0, 0, -10);
        return cam;
    }

    static GameObject effect(string name, char glyph)
    {
        var go = new GameObject(name, typeof(SpriteRenderer));
        go.GetComponent<SpriteRenderer>().sprite = sprite(name, glyph);
        Engine.prefab(go);
        return go;
    }

    static GameObject bullet(string tag, char glyph, GameObject hitEffect)
    {
        var go = new GameObject("Bullet", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(Bomb)) { tag = tag };
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        go.GetComponent<CircleCollider2D>().radius = 0.15f;
        go.GetComponent<SpriteRenderer>().sprite = sprite(tag, glyph);
        go.GetComponent<Bomb>().hitEffect = hitEffect;
        Engine.prefab(go);
        return go;
    }

    // FireObject turns about its holder one unit out along the aim, clear of the holder's body.
    static Transform weapon(Transform holder, Sprite look)
    {
        var fire = child("FireObject", holder);
        fire.transform.localPosition = new Vector3(0, 1, 0);
        var gun = child("Weapon", fire.transform, typeof(SpriteRenderer), typeof(Animator));
        gun.GetComponent<SpriteRenderer>().sprite = look;
        return gun.transform;
    }

    static GameObject enemy<T>(char glyph, GameObject flash, GameObject alert) where T : Enemy
    {
        var go = new GameObject(typeof(T).Name, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(Animator)) { tag = "Enemy" };
        go.GetComponent<CircleCollider2D>().radius = 0.4f;
        go.GetComponent<SpriteRenderer>().sprite = sprite(typeof(T).Name, glyph);
        weapon(go.transform, null);
        var script = go.AddComponent<T>();
        script.blasterEffectPrefab = flash;
        script.alertEffectPrefab = alert;
        return go;
    }

    static void paint(Tilemap tiles, Tilemap minimap)
    {
        for (int x = -half - 1; x <= half; x++)
        {
            for (int y = -half - 1; y <= half; y++)
            {
                bool edge = Math.Abs(2 * x + 1) > 2 * half || Math.Abs(2 * y + 1) > 2 * half;
                tiles.SetTile(new Vector3Int(x, y, 0), edge ? wall : floor);
                if (edge) minimap?.SetTile(new Vector3Int(x, y, 0), minimapWall);
            }
        }
    }

    // The cover over a room or corridor, and its trigger.
    static void cover(Transform parent, float x, float y, float size)
    {
        var filter = child("Filter", parent, typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(Activator));
        filter.layer = ignoreRaycast;
        filter.transform.localPosition = new Vector3(x, y, 0);
        filter.transform.localScale = new Vector3(size, size, 1);
        filter.GetComponent<BoxCollider2D>().isTrigger = true;
        filter.GetComponent<SpriteRenderer>().sprite = sprite("cover", ' ');
        filter.GetComponent<SpriteRenderer>().sortingOrder = 10;
    }

    /// <summary>
    /// A room prefab with a gap in the wall for each opening (L, U, R, D): a hidden, open door in
    /// the gap and a corridor one cell outside it, facing out (0 left, 1 up, 2 right, 3 down).
    /// </summary>
    static GameObject room(string openings, GameObject barrel)
    {
        var root = new GameObject("Room", typeof(Tilemap), typeof(TilemapCollider2D)) { tag = "Map" };
        var tiles = root.GetComponent<Tilemap>();
        var minimap = child("Minimap", root.transform, typeof(Tilemap)).GetComponent<Tilemap>();
        minimap.gameObject.layer = minimapLayer;
        paint(tiles, minimap);
        cover(root.transform, 0, 0, 2 * half);
        var field = child("BattleGround", root.transform, typeof(BoxCollider2D), typeof(BattleGround));
        field.layer = ignoreRaycast;
        field.transform.localScale = new Vector3(2 * half - 2, 2 * half - 2, 1);
        field.GetComponent<BoxCollider2D>().isTrigger = true;
        field.GetComponent<BattleGround>().barrelPrefab = barrel;
        foreach (char side in openings)
        {
            int dir = "LURD".IndexOf(side), dx = new[] { -1, 0, 1, 0 }[dir], dy = new[] { 0, 1, 0, -1 }[dir];
            int gx = dx < 0 ? -half - 1 : dx * half, gy = dy < 0 ? -half - 1 : dy * half;
            tiles.SetTile(new Vector3Int(gx, gy, 0), floor);
            minimap.SetTile(new Vector3Int(gx, gy, 0), null);

            var door = child("Door", root.transform, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Door));
            door.tag = "Door";
            door.transform.localPosition = new Vector3(gx + 0.5f, gy + 0.5f, 0);
            door.GetComponent<SpriteRenderer>().sprite = sprite("door", 'D');
            door.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            door.GetComponent<BoxCollider2D>().enabled = false;

            var corridor = child("Corridor", root.transform, typeof(Tilemap), typeof(TilemapCollider2D), typeof(Corridor));
            corridor.tag = "Corridor";
            corridor.transform.localPosition = new Vector3(gx + dx, gy + dy, 0);
            corridor.GetComponent<Corridor>().startDir = dir;
            child("Minimap", corridor.transform, typeof(Tilemap)).layer = minimapLayer;
            cover(corridor.transform, 0.5f, 0.5f, 1);
        }
        set(root.AddComponent<RoomManager>(), "exitTile", exit);
        Engine.prefab(root);
        return root;
    }

    // The boss room: the root's tilemap is the floor and walls; a child tilemap painted the same
    // way carries the BattleGround, which reads its parent when it wakes, and the Boss is its child.
    static GameObject bossRoom(GameObject flash, GameObject alert)
    {
        var root = new GameObject("BossRoom", typeof(Tilemap), typeof(TilemapCollider2D)) { tag = "Map" };
        paint(root.GetComponent<Tilemap>(), null);
        var field = child("BattleGround", root.transform, typeof(Tilemap), typeof(BattleGround));
        paint(field.GetComponent<Tilemap>(), null);
        GameObject boss = enemy<Boss>('B', flash, alert);
        boss.tag = "Boss";
        boss.transform.SetParent(field.transform);
        boss.transform.localPosition = new Vector3(0.5f, 6.5f, 0);
        Engine.prefab(root);
        return root;
    }

    static void respawn()
    {
        var nav = new GameObject("RespawnNav").AddComponent<RespawnNav>();
        child("Panel", nav.transform, typeof(Image)).GetComponent<Image>().color = new Color(0, 0, 0, 1);
        button(child("Respawn", nav.transform), nav.respawnGame);
        button(child("Menu", nav.transform), nav.mainMenu);
        button(child("Quit", nav.transform), nav.quitGame);
    }
}
