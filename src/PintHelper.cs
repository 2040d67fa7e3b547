/*
 * Holds static state: two stacks of member names that are joined into slash-separated paths, plus
 * flags and a counter whose nonzero value makes WasHacked true.
 */
using System.Collections.Generic;

public static class PintHelper
{
    private static Stack<string> MemberNameStackNew = new Stack<string>();
    private static Stack<string> MemberNameStack = new Stack<string>();
    internal static int SaveRandom = 0;
    internal static bool CheckSave = false;
    internal static int Hacking = 0;

    public static bool EncryptPint = true;

    internal static bool WasHacked
    {
        get { return Hacking != 0; }
    }

    public static void PushMemberName(string s)
    {
        MemberNameStack.Push(s);
    }

    /// <summary>
    /// Each pop must match an earlier push; Stack.Pop throws on an empty stack.
    /// </summary>
    public static void PopMemberName()
    {
        MemberNameStack.Pop();
    }

    public static void PushMemberNameNew(string s)
    {
        MemberNameStackNew.Push(s);
    }

    public static void PopMemberNameNew()
    {
        MemberNameStackNew.Pop();
    }

    /// <summary>
    /// Stack order puts the newest name first. After pushing "a" then "b", MemberPath is "b/a",
    /// while MemberPathNew reverses its copy and gives "a/b".
    /// </summary>
    public static string MemberPath
    {
        get { return string.Join("/", MemberNameStack.ToArray()); }
    }

    public static string MemberPathNew
    {
        get
        {
            var strings = new List<string>(MemberNameStackNew);
            strings.Reverse();
            return string.Join("/", strings.ToArray());
        }
    }

    public static void ClearPath()
    {
        MemberNameStack.Clear();
        MemberNameStackNew.Clear();
    }

    public static void ClearHacking()
    {
        Hacking = 0;
    }
}
