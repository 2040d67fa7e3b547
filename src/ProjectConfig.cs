using System;
using System.Collections.Generic;

/// <summary>
/// What one build holds: its flags, its text and voice languages, and when, where, by whom and how
/// it was built.
/// </summary>
[Serializable]
public class ProjectConfig
{
    public BuildFlags Flags;
    public List<Language> Languages = new List<Language>();
    public List<Language> AudioLanguages = new List<Language>();
    public string BuildDate = string.Empty;
    public string BuildConfig = string.Empty;
    public string LastBuildMachine = string.Empty;
    public string LastBuildUser = string.Empty;

    public bool HasFlag(BuildFlags flag) {
        return (Flags & flag) == flag && flag != BuildFlags.None;
    }
}
