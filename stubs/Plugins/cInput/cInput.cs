// Stand-in for the cInput plug-in (not the plug-in): hot keys bound by name, kept in a table and read through the
// engine's Input. A binding is two inputs (primary, secondary), each a key with an optional modifier key.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class cInput
{
    private class Binding
    {
        public KeyCode[] keys = new KeyCode[2];
        public KeyCode[] modifiers = new KeyCode[2];
    }

    private static readonly Dictionary<string, Binding> bindings = new Dictionary<string, Binding>();
    private static readonly List<KeyCode> registeredModifiers = new List<KeyCode>();

    // Starts from an empty table.
    public static void Init() {
        bindings.Clear();
        registeredModifiers.Clear();
    }

    // Key names are KeyCode names ("Alpha1", "F8", "Joystick1Button0"); "None" or an unknown name binds nothing.
    public static void SetKey(string name, string primary, string secondary = "None", string primaryModifier = "None", string secondaryModifier = "None") {
        var binding = new Binding();
        binding.keys[0] = ToKeyCode(primary);
        binding.keys[1] = ToKeyCode(secondary);
        binding.modifiers[0] = ToKeyCode(primaryModifier);
        binding.modifiers[1] = ToKeyCode(secondaryModifier);
        bindings[name] = binding;
    }

    // A registered modifier held down keeps the inputs bound without it from firing.
    public static void AddModifier(KeyCode modifier) {
        if (!registeredModifiers.Contains(modifier)) registeredModifiers.Add(modifier);
    }

    public static bool GetKey(string name) {
        return Check(name, Input.GetKey);
    }

    public static bool GetKeyDown(string name) {
        return Check(name, Input.GetKeyDown);
    }

    // The key code name of the primary input ("None" when unbound), or empty for an unknown action.
    public static string GetTextKeyCode(string name) {
        Binding binding;
        return name != null && bindings.TryGetValue(name, out binding) ? binding.keys[0].ToString() : string.Empty;
    }

    // The primary input as shown to the player, e.g. "Alpha1" shows as "1", with its modifier as "Modifier+Key".
    public static string GetText(string name) {
        Binding binding;
        if (!bindings.TryGetValue(name, out binding)) return string.Empty;
        string key = KeyText(binding.keys[0]);
        return binding.modifiers[0] == KeyCode.None ? key : KeyText(binding.modifiers[0]) + "+" + key;
    }

    private static bool Check(string name, Func<KeyCode, bool> pressed) {
        Binding binding;
        if (name == null || !bindings.TryGetValue(name, out binding)) return false;
        for (int i = 0; i < 2; i++) {
            KeyCode key = binding.keys[i];
            if (key == KeyCode.None || !pressed(key)) continue;
            KeyCode modifier = binding.modifiers[i];
            if (modifier != KeyCode.None ? Input.GetKey(modifier) : !AnyModifierHeld()) return true;
        }
        return false;
    }

    private static bool AnyModifierHeld() {
        foreach (KeyCode modifier in registeredModifiers) {
            if (Input.GetKey(modifier)) return true;
        }
        return false;
    }

    private static KeyCode ToKeyCode(string name) {
        KeyCode key;
        return !string.IsNullOrEmpty(name) && Enum.TryParse(name, out key) ? key : KeyCode.None;
    }

    private static string KeyText(KeyCode key) {
        string text = key.ToString();
        return text.StartsWith("Alpha") && text.Length == 6 ? text.Substring(5) : text;
    }
}
