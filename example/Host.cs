// The host app's part: it listens to the game's Interop events and turns typed lines into clicks.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public static void Subscribe()
    {
        Interop.ShowAdEvent += (sender, e) => Console.WriteLine("host: show ad");
        Interop.HideAdEvent += (sender, e) => Console.WriteLine("host: hide ad");
        Interop.SendFeedbackEvent += (sender, e) => Console.WriteLine("host: send feedback");
        Interop.PlayInterstitialAdEvent += (sender, e) => Console.WriteLine($"host: interstitial {(e.WithSound ? "with" : "without")} sound");
    }

    /// <summary>
    /// The first word names a public method of a script on a loaded object, or of Interop; the
    /// rest of the line is its one argument, typed first into the scene's InputField where the
    /// method takes one.
    /// </summary>
    public static void Click(string line)
    {
        var words = line.Trim().Split(' ', 2);
        var argument = words.Length > 1 ? words[1] : "";
        var (target, method) = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
            .Select(b => (b, Method(b.GetType(), words[0]))).FirstOrDefault(found => found.Item2 != null);
        method ??= typeof(Interop).GetMethod(words[0], BindingFlags.Public | BindingFlags.Static);
        if (method == null)
        {
            Console.WriteLine($"nothing here answers to '{words[0]}'");
            return;
        }

        try
        {
            method.Invoke(target, method.GetParameters().Select(p => Argument(p.ParameterType, argument)).ToArray());
        }
        catch (Exception e)
        {
            Debug.LogException(e.InnerException ?? e);
        }
    }

    static MethodInfo Method(Type type, string name) =>
        type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);

    static object Argument(Type type, string text)
    {
        if (type != typeof(InputField))
        {
            return Convert.ChangeType(text, type);
        }
        var input = UnityEngine.Object.FindObjectOfType<InputField>();
        input.text = text;
        return input;
    }
}
