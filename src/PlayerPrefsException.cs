using System;

/// <summary>
/// A save could not be written to the prefs storage (for instance it is full); SessionPlayer then
/// drops its oldest backup and tries again.
/// </summary>
public class PlayerPrefsException : Exception
{
	public PlayerPrefsException(string message) : base(message)
	{
	}
}
