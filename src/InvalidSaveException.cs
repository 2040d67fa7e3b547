/*
 * Exception that carries two extra strings, an error and a description.
 */
using System;

public class InvalidSaveException : Exception
{
	public readonly string error;

	public readonly string description;

	public InvalidSaveException(string error, string description)
	{
		this.error = error;
		this.description = description;
	}

	public override string ToString()
	{
		// Both fields are appended to the base text, since the constructor passes no message to
		// Exception.
		return $"{base.ToString()}, Error: {error}, Description: {description}";
	}
}
