/*
 * Copies an object by creating a new instance of its runtime type and filling each instance field
 * through reflection. Value-type and null fields are copied directly. Reference fields are
 * duplicated by the declared type's own Clone method if it has one; otherwise generic Dictionary,
 * HashSet and List fields are rebuilt entry by entry. A failing field-level Clone is logged and
 * leaves null, while a failing element Clone or an unsupported type throws and aborts the copy.
 */
using System;
using System.Reflection;
using UnityEngine;

public static class Cloner
{
	/// <summary>
	/// Needs a parameterless constructor on the runtime type. Copies instance fields that type
	/// exposes to reflection; private fields declared only in base classes are not among them.
	/// </summary>
	public static T Clone<T>(T source)
	{
		// A null source throws here. The runtime type, not T, decides which constructor runs and
		// which fields are copied.
		object clone = Activator.CreateInstance(source.GetType());
		FieldInfo[] fields = source.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		foreach (FieldInfo fieldInfo in fields)
		{
			Type fieldType = fieldInfo.FieldType;
			object value = fieldInfo.GetValue(source);
			// Value types are copied as they are, and null references stay null.
			if (!fieldType.IsClass && !fieldType.IsInterface)
			{
				fieldInfo.SetValue(clone, value);
			}
			else if (fieldType.IsEnum)
			{
				fieldInfo.SetValue(clone, value);
			}
			else if (value == null)
			{
				fieldInfo.SetValue(clone, value);
			}
			else
			{
				// A reference field with a Clone method uses it, which makes arrays shallow
				// copies. If Clone throws, the error is logged and the field is set to null.
				MethodInfo cloneMethod = fieldType.GetMethod("Clone", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (cloneMethod != null)
				{
					object clonedValue;
					try
					{
						clonedValue = cloneMethod.Invoke(value, null);
					}
					catch (Exception exception)
					{
						Debug.LogError(string.Format("Error while cloning type {0}::{1} ({2})", source.GetType().Name, fieldType.Name, exception));
						clonedValue = null;
					}
					fieldInfo.SetValue(clone, clonedValue);
				}
				else if (fieldType.Name == "Dictionary`2")
				{
					// Keys are reused and only values are cloned, through a public Clone found on
					// each value's runtime type. The new dictionary comes from the parameterless
					// constructor, so it gets the default key comparer.
					object keys = fieldType.GetMethod("get_Keys").Invoke(value, null);
					Type keysType = keys.GetType();
					object enumerator = keysType.GetMethod("GetEnumerator").Invoke(keys, null);
					Type enumeratorType = enumerator.GetType();
					object dictionary = Activator.CreateInstance(fieldType);
					while ((bool)enumeratorType.GetMethod("MoveNext").Invoke(enumerator, null))
					{
						object key = enumeratorType.GetMethod("get_Current").Invoke(enumerator, null);
						object item = fieldType.GetMethod("get_Item").Invoke(value, new object[]
						{
							key
						});
						if (item != null)
						{
							MethodInfo itemClone = item.GetType().GetMethod("Clone");
							if (itemClone != null)
							{
								try
								{
									item = itemClone.Invoke(item, null);
								}
								catch (Exception ex)
								{
									// Unlike a field-level Clone failure, an element failure
									// propagates and ends the whole copy.
									throw new Exception(string.Format("Error while cloning type {0}::{1} ({2})", source.GetType().Name, fieldType.Name, ex));
								}
							}
						}
						fieldType.GetMethod("Add").Invoke(dictionary, new object[]
						{
							key,
							item
						});
					}
					fieldInfo.SetValue(clone, dictionary);
				}
				else if (fieldType.Name == "HashSet`1")
				{
					// Set elements are added as they are, with no Clone attempt, unlike list items
					// and dictionary values.
					object enumerator = fieldType.GetMethod("GetEnumerator").Invoke(value, null);
					Type enumeratorType = enumerator.GetType();
					object set = Activator.CreateInstance(fieldType);
					while ((bool)enumeratorType.GetMethod("MoveNext").Invoke(enumerator, null))
					{
						object item = enumeratorType.GetMethod("get_Current").Invoke(enumerator, null);
						fieldType.GetMethod("Add").Invoke(set, new object[]
						{
							item
						});
					}
					fieldInfo.SetValue(clone, set);
				}
				else
				{
					// Any other reference type without Clone stops the whole clone with an
					// exception.
					if (!(fieldType.Name == "List`1"))
					{
						throw new Exception(string.Format("Cannot clone {0}::{1}::{2}", typeof(T).Name, fieldInfo.Name, fieldType.Name));
					}
					// Count is read once and items are fetched by index. For example, a
					// List<int[]> holding two arrays yields a new list whose two entries are fresh
					// int[] copies made by Array.Clone.
					int count = (int)fieldType.GetMethod("get_Count").Invoke(value, null);
					object list = Activator.CreateInstance(fieldType);
					for (int i = 0; i < count; i++)
					{
						object item = fieldType.GetMethod("get_Item").Invoke(value, new object[]
						{
							i
						});
						if (item != null)
						{
							MethodInfo itemClone = item.GetType().GetMethod("Clone");
							if (itemClone != null)
							{
								try
								{
									item = itemClone.Invoke(item, null);
								}
								catch (Exception ex)
								{
									throw new Exception(string.Format("Error while cloning type {0}::{1} ({2})", source.GetType().Name, fieldType.Name, ex));
								}
							}
						}
						fieldType.GetMethod("Add").Invoke(list, new object[]
						{
							item
						});
					}
					fieldInfo.SetValue(clone, list);
				}
			}
		}
		// This cast succeeds for any non-null source, since clone has the source's runtime type,
		// which is assignable to T.
		return (T)clone;
	}
}
