/*
 * Maps floats to and from a negated form scaled by 2.21 and shifted by an offset from the device
 * ID hash; Decode inverts Encode.
 */
using UnityEngine;

public static class fastFloat
{
    static float static_random;
    static fastFloat()
    {
        static_random = Encryption.HashInt(GlobalSetup.DeviceID) % 57984 / 100f;
    }

    public static float Decode(float value)
    {
        return - (value - static_random) / 2.21f;
    }

    public static float Encode(float value)
    {
        return -value * 2.21f + static_random;
    }
}
