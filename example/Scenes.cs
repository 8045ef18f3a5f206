// The scenes of the build list and their prefabs, as the editor's files would hold them: only what
// the scripts find, bind or instantiate. Art is placeholder: one character a sprite or tile.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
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
