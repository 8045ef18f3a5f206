// Runs the start's scenes in the engine stand-in: typed commands in, the printed screen out.
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Host
{
    static StringWriter screen;

    public static void boot(int scene = 0)
    {
        Engine.reset();
        Random.InitState(3);
        Scenes.register();
        screen = new StringWriter();
        System.Console.SetOut(screen);
        Engine.start(0);
        if (scene != 0) load(scene);
    }

    public static void load(int scene)
    {
        SceneManager.LoadScene(scene);
        wait(1);
    }

    /// <summary>
    /// Runs the commands, one a line, the way the start reads them, and returns what they printed.
    /// </summary>
    public static string run(string commands)
    {
        screen.GetStringBuilder().Clear();
        Engine.run(new StringReader(commands));
        return screen.ToString();
    }

    /// <summary>
    /// The Game scene after its load fade, with the floor built; tuning set before it is built.
    /// </summary>
    public static void game(System.Action<LevelInfo> tune = null)
    {
        boot(2);
        tune?.Invoke(LevelInfo.Instance);
        wait(250);
    }

    static void wait(int frames) => Engine.run(new StringReader("wait " + frames));

    public static string scene => SceneManager.GetActiveScene().name;

    public static Transform hero => GameObject.Find("hero1").transform;

    public static GameObject room(int index) => GameObject.FindGameObjectWithTag("Rooms").GetComponent<RoomTemplates>().rooms[index];

    // The first room past the entry that holds no exit.
    public static GameObject battleRoom => GameObject.FindGameObjectWithTag("Rooms").GetComponent<RoomTemplates>().rooms.Skip(1).First(r => !hidden<bool>(r.GetComponent<RoomManager>(), "hasExit"));

    /// <summary>
    /// Puts the player into a battle room of a floor whose fights hold one enemy of the kind
    /// given by its index in LevelInfo's enemy prefabs, and no barrels.
    /// </summary>
    public static Enemy fight(int kind, float sight, Vector3 at)
    {
        game(info =>
        {
            info.enemyPrefabs = new[] { info.enemyPrefabs[kind] };
            info.enemySpawnFactor = 0;
            info.barrelSpawnFactor = 0;
            info.enemySight = sight;
        });
        hero.GetComponent<PlayerController>().changePos(battleRoom.transform.position + at);
        wait(2);
        return battleRoom.transform.Find("BattleGround").Cast<Transform>().Select(t => t.GetComponent<Enemy>()).Single(e => e != null);
    }

    public static void waitFor(System.Func<bool> done)
    {
        for (int i = 0; i < 500 && !done(); i++) wait(1);
        Assert.True(done());
    }

    // A pooled bullet fired at the target from a unit to its left, as the shooters spawn them.
    public static void fireAt(string pool, Transform target)
    {
        BulletPool.Instance.spawnFromPool(pool, target.position + new Vector3(-1, 0, 0), 12, new Quaternion { eulerAngles = new Vector3(0, 0, -90) });
        wait(3);
    }

    /// <summary>
    /// A private or protected field of the game's, for state no member shows.
    /// </summary>
    public static T hidden<T>(object target, string name)
    {
        for (System.Type t = target.GetType(); ; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
    }

    public static T find<T>(string name) => GameObject.Find(name).GetComponent<T>();
}
