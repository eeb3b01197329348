// The host's part of the program: does what the engine's player does for the boot scene (creates the root
// object with GameRoot and runs the frame loop) and turns typed lines into the input a person gives a phone.
using System;
using System.Linq;
using System.Reflection;
using BelriTra;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    // Game seconds that pass after each typed action, so what it started can settle.
    const float SettleSeconds = 3f;

    static int Main()
    {
        var root = EngineLoop.CreatePlaceholder("GameRoot");
        root.AddComponent<GameRoot>();
        // The ad SDK's own boot-scene component connects it.
        TapjoyUnity.Tapjoy.Connect();
        EngineLoop.RunSeconds(10f);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (words[0])
                {
                    case "tap": Tap(words[1], words.Skip(2).ToArray()); break;
                    case "click": Click(line.Substring(6).Trim()); break;
                    case "send": Send(words[1], words[2]); break;
                    case "pause": EngineLoop.Pause(true); break;
                    case "resume": EngineLoop.Pause(false); break;
                    case "wait": EngineLoop.RunSeconds(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); continue;
                    case "screen": Screen(); continue;
                    case "quit": EngineLoop.Quit(); return 0;
                    default: Console.WriteLine("unknown command: " + words[0]); continue;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e));
            }
            EngineLoop.RunSeconds(SettleSeconds);
        }
        EngineLoop.Quit();
        return 0;
    }

    // A button wired to ViewType.Method in a scene: call that public method on the active component.
    static void Tap(string target, string[] rest)
    {
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
        var view = EngineLoop.FindComponents<MonoBehaviour>(false).LastOrDefault(c => c.GetType().Name == typeName && c.isActiveAndEnabled);
        if (view == null) { Console.WriteLine("no active " + typeName); return; }
        // A state's input is off while it is not active (a dialog lies above it): its views take no taps.
        var state = (view.GetComponentInParent<PrineFen.Foundation.IAppView>() as PrineFen.Foundation.Unity.UnityAppView)?.Owner as PrineFen.Foundation.IAppState;
        if (state != null && !state.IsActive) { Console.WriteLine(typeName + ": input is off"); return; }
        var args = rest.Length > 0 ? rest[0].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
        var method = view.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .First(m => m.Name == methodName && m.GetParameters().Length == args.Length);
        method.Invoke(view, method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray());
    }

    static void Click(string objectName)
    {
        var button = EngineLoop.FindComponents<Button>(false).LastOrDefault(b => b.gameObject.name == objectName);
        if (button == null) { Console.WriteLine("no active button " + objectName); return; }
        if (!button.interactable) { Console.WriteLine("button " + objectName + " is off"); return; }
        button.onClick.Invoke();
    }

    // A native message to the behaviours of an object, as the platform sends deep links and notifications.
    static void Send(string objectName, string rest)
    {
        var parts = rest.Split(' ', 2);
        foreach (var behaviour in EngineLoop.FindComponents<MonoBehaviour>(true).Where(b => b.gameObject.name == objectName))
            {
                var method = behaviour.GetType().GetMethod(parts[0], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (method != null)
                    method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new object[] { parts.Length > 1 ? parts[1] : null });
            }
    }

    static object Convert(string value, Type type)
    {
        return type.IsEnum ? Enum.Parse(type, value) : System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    // The state stack, every active Text, and every active Button (by object name, for `click`) with the Texts on it.
    static void Screen()
    {
        var manager = EngineLoop.FindComponents<PrineFen.Foundation.IAppStateManager>(true).FirstOrDefault();
        Console.WriteLine("states: " + (manager == null ? "" : string.Join(" > ", manager.States.Select(s => s.Name))));
        var texts = EngineLoop.FindComponents<Text>(false).Where(t => !string.IsNullOrEmpty(t.text)).Select(t => (t.transform, line: t.gameObject.name + ": " + t.text)).ToArray();
        foreach (var text in texts)
            Console.WriteLine("  " + text.line);
        Console.WriteLine("buttons: " + string.Join(" ", EngineLoop.FindComponents<Button>(false).Select(b => "[" + b.gameObject.name
            + (b.interactable ? "" : " (off)") + string.Concat(texts.Where(t => Under(t.transform, b.transform)).Select(t => " " + t.line)) + "]")));
    }

    static bool Under(Transform t, Transform ancestor)
    {
        for (; t != null; t = t.parent) if (t == ancestor) return true;
        return false;
    }
}
