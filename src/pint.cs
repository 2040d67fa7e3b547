using Boomlagoon.JSON;

/// <summary>
/// An int kept masked in memory. Its save form holds the value and a check bound to the member
/// path (PintHelper.PushMemberName) and PintHelper.SaveRandom, so a value edited in a save or moved
/// under another name counts as hacking when it is read with PintHelper.CheckSave on.
/// </summary>
public struct pint
{
    static readonly System.Random random = new System.Random();

    int masked;
    int mask;

    public pint(int value)
    {
        mask = random.Next(1, int.MaxValue);
        masked = value ^ mask;
    }

    public int GetValue()
    {
        return masked ^ mask;
    }

    public JsonObject EncryptForSave()
    {
        JsonObject json = new JsonObject();
        int value = GetValue();
        if (!PintHelper.EncryptPint)
        {
            json.Add("v", value);
            return json;
        }
        string path = PintHelper.MemberPath;
        json.Add("v", value ^ Hash(path, 0));
        json.Add("c", Hash(path, value ^ PintHelper.SaveRandom));
        return json;
    }

    /// <summary>
    /// A missing value reads as 0.
    /// </summary>
    public static pint Parse(JsonObject source)
    {
        if (source == null)
        {
            return new pint(0);
        }
        int stored = (int)source.GetNumber("v");
        if (!source.ContainsKey("c"))
        {
            if (PintHelper.CheckSave)
            {
                PintHelper.Hacking++;
            }
            return new pint(stored);
        }
        string path = PintHelper.MemberPath;
        int value = stored ^ Hash(path, 0);
        if (PintHelper.CheckSave && (int)source.GetNumber("c") != Hash(path, value ^ PintHelper.SaveRandom))
        {
            PintHelper.Hacking++;
        }
        return new pint(value);
    }

    // FNV-1a: the same text and seed give the same number in every run.
    static int Hash(string text, int seed)
    {
        unchecked
        {
            uint hash = 2166136261u ^ (uint)seed;
            foreach (char c in text)
            {
                hash = (hash ^ c) * 16777619u;
            }
            return (int)(hash & 0x7fffffff);
        }
    }

    public static implicit operator pint(int value)
    {
        return new pint(value);
    }

    public static implicit operator int(pint value)
    {
        return value.GetValue();
    }

    public static pint operator ++(pint value)
    {
        return new pint(value.GetValue() + 1);
    }

    public static pint operator --(pint value)
    {
        return new pint(value.GetValue() - 1);
    }

    public override string ToString()
    {
        return GetValue().ToString();
    }
}
