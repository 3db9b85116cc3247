/*
 * Declares the CHARACTERS identifiers and a component that holds the parent object for painted
 * prefabs.
 */
using nTools.PrefabPainter;
using UnityEngine;

public enum CHARACTERS
{
    WELLALOR,
    WELLALOR_PROLOGUE,
    DAUGHTER,
    DAUGHTER_PROLOGUE,
    SOLDIER,
    WAITER,
    ADVENTURER,
    CARDREADER,
    CROCODILE,
    BOUNTY_HUNTER,
    SHOPKEEPER_01,
    SHOPKEEPER_02,
    BROTHER,
    BROTHER_OUT,
    BARTENDER,
    HICKER,
    HOMELESS,
    COWBOY,
    RESEARCHER,
    MERCHANT,
    BROTHER_LAIKAHOUSE,
    BROTHER_PROLOGUE,
    SOLDIER_TUTORIAL,
    OFFICER_PROLOGUE,
    REBEL_PROLOGUE,
    WELLALOR_BONFIRE,
    DAUGHTER_BONFIRE,
    BROTHER_BONFIRE,
    WELLALOR_OLDHOUSE,
    BROTHER_OLDHOUSE,
    DAUGHTER_OLDHOUSE,
    REBEL,
    /// <summary>
    /// NONE comes last, so its value, 32, equals the number of real characters before it.
    /// </summary>
    NONE
}

namespace nTools.PrefabPainter
{
    public class PrefabPainterSceneSettings : MonoBehaviour
    {
        public GameObject parentForPrefabs;
    }
}
