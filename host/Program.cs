// The start: does the engine's part and no more. Builds scenes 0 and 1, loads scene 0 as the
// built game does, then reads one command a line from standard input:
//   tap | key NAME | wait SECONDS | click TYPE.METHOD [ARG...] | show | quit
// End of input quits too. The PlayerPrefs file is the one the PLAYERPREFS_FILE setting names.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Engine.Boot();
        Engine.Wait(0.1f);
        string line;
        while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            Console.WriteLine("> " + line.Trim());
            try
            {
                Run(words);
            }
            catch (Exception e)
            {
                Console.WriteLine("? " + e.Message);
            }
        }
        Application.Quit();
    }

    static void Run(string[] words)
    {
        if (words.Length < 2 && (words[0] == "key" || words[0] == "wait" || words[0] == "click"))
            throw new ArgumentException(words[0] + " needs a word after it");
        switch (words[0])
        {
            case "tap":
                Engine.Tap();
                break;
            case "key":
                Engine.Key(Enum.Parse<KeyCode>(words[1]));
                break;
            case "wait":
                Engine.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "click":
                Console.WriteLine(Click(words[1], words.Skip(2).ToArray()));
                break;
            case "show":
                foreach (Text text in Object.FindObjectsOfType<Text>())
                    Console.WriteLine(text.name + ": " + text.text);
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
    }

    /// <summary>Grants that only a paid purchase or a boss win calls: no button does.</summary>
    static readonly string[] grants = { "StartUIController.BuyWeaponPack", "StartUIController.UnlockWeapon" };

    /// <summary>A button press: calls the first public method of that name on the scene's object
    /// of that type that takes the words; optional parameters left out take their defaults.</summary>
    public static string Click(string call, params string[] args)
    {
        if (grants.Contains(call))
            return "refused: " + call + " is granted only by a paid purchase or a boss win";
        EventSystem events = Object.FindObjectOfType<EventSystem>();
        if (events != null && !events.enabled)
            return "refused: touches are disabled";
        string[] parts = call.Split('.');
        if (parts.Length != 2)
            throw new ArgumentException("click needs TYPE.METHOD");
        MonoBehaviour target = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(b => b.GetType().Name == parts[0])
            ?? throw new ArgumentException("no " + parts[0] + " in the scene");
        Exception refusal = new ArgumentException("no " + call + " with " + args.Length + " arguments");
        foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == parts[1]))
        {
            ParameterInfo[] parameters = method.GetParameters();
            if (args.Length > parameters.Length || parameters.Skip(args.Length).Any(p => !p.IsOptional))
                continue;
            object[] values;
            try
            {
                values = parameters.Select((p, i) => i < args.Length ? Argument(target, p.ParameterType, args[i]) : Type.Missing).ToArray();
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                refusal = e;
                continue;
            }
            try
            {
                method.Invoke(target, values);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return "clicked " + call;
        }
        throw refusal;
    }

    /// <summary>Numbers and words as given; a Transform or GameObject by the name of the field
    /// that holds it on the target.</summary>
    static object Argument(MonoBehaviour target, Type type, string text)
    {
        if (type == typeof(PointerEventData))
            return new PointerEventData(EventSystem.current);
        if (type.IsEnum)
            return Enum.Parse(type, text);
        if (!typeof(Object).IsAssignableFrom(type))
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        FieldInfo field = target.GetType().GetField(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?? throw new ArgumentException("no field " + text + " on " + target.GetType().Name);
        object value = field.GetValue(target);
        GameObject go = value as GameObject ?? (value as Component)?.gameObject
            ?? throw new ArgumentException("field " + text + " holds no Transform or GameObject");
        return type == typeof(GameObject) ? go : go.GetComponent(type);
    }
}
