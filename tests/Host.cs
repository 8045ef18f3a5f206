// Runs the start's scenes in the engine stand-in: typed commands in, the printed screen out.
using System.IO;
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
        Engine.output = screen;
        Engine.start(0);
        if (scene != 0) load(scene);
    }

    public static void load(int scene)
    {
        SceneManager.LoadScene(scene);
        Engine.frames(1);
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
    /// The Game scene after its load fade, with the floor built.
    /// </summary>
    public static void game()
    {
        boot(2);
        Engine.frames(250);
    }

    public static string scene => SceneManager.GetActiveScene().name;

    public static Transform hero => GameObject.Find("hero1").transform;

    public static T find<T>(string name) => GameObject.Find(name).GetComponent<T>();
}
