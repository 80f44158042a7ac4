// The Host's command reader: what a player's taps and the passing of time would do.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class Commands
{
	public const float FrameTime = 0.05f;

	public void Run(string line)
	{
		try
		{
			string[] words = Split(line);
			switch (words[0])
			{
				case "wait":
					Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
					break;
				case "type":
					TypeInto(words[1], string.Join(" ", words.Skip(2)));
					break;
				case "screen":
					Console.Write(Screen());
					break;
				default:
					Call(words[0], words.Skip(1).ToArray());
					break;
			}
		}
		catch (Exception e)
		{
			Console.WriteLine("Command failed: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
		}
	}

	static string[] Split(string line)
	{
		return Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
	}

	public void Wait(float seconds)
	{
		int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
		for (int i = 0; i < frames; i++) PlayerLoop.Tick(FrameTime);
	}

	public static void TypeInto(string objectName, string text)
	{
		InputField field = UnityEngine.Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.name == objectName);
		if (field == null) throw new ArgumentException("No InputField named " + objectName);
		field.text = text;
	}

	// <Type>.<Method> [args]: a public method on the active component of that type (<Type>[i]: the i-th of them, from 0), or a static one.
	public static object Call(string target, string[] args)
	{
		Match parts = Regex.Match(target, @"^(.+?)(\[\d+\])?\.([^.]+)$");
		string typeName = parts.Groups[1].Value, row = parts.Groups[2].Value, methodName = parts.Groups[3].Value;
		Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
		if (type == null) throw new ArgumentException("No type " + typeName);
		MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
			.Where(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length)
			.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
		if (method == null) throw new ArgumentException("No method " + target + " taking " + args.Length + " arguments");
		object instance = null;
		if (!method.IsStatic)
		{
			instance = UnityEngine.Object.FindObjectsOfType(type).ElementAtOrDefault(row == "" ? 0 : int.Parse(row.Trim('[', ']')));
			// A manager nobody placed in the scene is reached as the game reaches it, through Instance.
			PropertyInfo singleton = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
			if (instance == null && singleton != null && row == "") instance = singleton.GetValue(null);
			if (instance == null) throw new ArgumentException("No active " + typeName + row);
		}
		if (instance != null && IsBehindDisabledButton(instance, method.Name))
		{
			Console.WriteLine("(the button for " + target + " is disabled: nothing happens)");
			return null;
		}
		ParameterInfo[] parameters = method.GetParameters();
		object[] values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
		return method.Invoke(instance, values);
	}

	// A tap reaches the method through the buttons wired to it; when all of them are disabled or hidden, it does not.
	static bool IsBehindDisabledButton(object instance, string methodName)
	{
		var wired = Resources.FindObjectsOfTypeAll(typeof(ButtonController)).Cast<ButtonController>().Where(button => Enumerable.Range(0, button.onClick.GetPersistentEventCount())
			.Any(i => button.onClick.GetPersistentTarget(i) == (UnityEngine.Object)instance && button.onClick.GetPersistentMethodName(i) == methodName)).ToList();
		return wired.Count > 0 && !wired.Any(button => button.IsClickable);
	}

	static object Convert(string text, Type type)
	{
		if (type.IsEnum) return Enum.Parse(type, text);
		if (type == typeof(string)) return text;
		if (type == typeof(float)) return float.Parse(text, CultureInfo.InvariantCulture);
		MethodInfo fromString = type.GetMethod("op_Implicit", new[] { typeof(string) });
		if (fromString != null) return fromString.Invoke(null, new object[] { text });
		return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	// What the player sees: active texts and fields, the GUI labels of the last frame, the open dialogs.
	public static string Screen()
	{
		var lines = new List<string>();
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
		{
			if (!string.IsNullOrEmpty(text.text)) lines.Add("Text " + Row(text) + text.name + ": " + text.text);
		}
		foreach (InputField field in UnityEngine.Object.FindObjectsOfType<InputField>())
		{
			lines.Add("InputField " + field.name + ": " + field.text);
		}
		foreach (string label in GUI.drawnLabels) lines.Add("GUI: " + label);
		foreach (DialogController dialog in DialogController.OpenDialogs()) lines.Add("Dialog: " + dialog.name);
		return string.Join(Environment.NewLine, lines) + Environment.NewLine;
	}

	// The row a text is in, as a command names it: the nearest game component above it of which several are active.
	static string Row(Text text)
	{
		for (Transform t = text.transform; t != null; t = t.parent)
		{
			foreach (MonoBehaviour row in t.gameObject.GetComponents<MonoBehaviour>().Where(c => c.GetType().Assembly == typeof(ButtonController).Assembly && !(c is ButtonController)))
			{
				UnityEngine.Object[] all = UnityEngine.Object.FindObjectsOfType(row.GetType());
				if (all.Length > 1) return row.GetType().Name + "[" + Array.IndexOf(all, row) + "] ";
			}
		}
		return "";
	}
}
