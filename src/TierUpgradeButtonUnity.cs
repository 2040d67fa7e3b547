/*
 * Inherits all behaviour from SmallUpgradeButtonUnity unchanged and adds only a distinct component
 * type.
 */
using UnityEngine;


public class TierUpgradeButtonUnity : SmallUpgradeButtonUnity
{
}
