/*
 * Holds the game's parameter tables in a scene singleton that survives scene loads, together with
 * the ScriptableObject row types for characters and asset blocks. DebugCreate spawns it from a
 * Resources prefab when no object named GameData exists, and Awake then keeps the first instance
 * and strips the component from any duplicate. GetCharaParam searches the character rows by ID.
 */
using System.Collections.Generic;
using UnityEngine;
using Client.Framework.Core;

public class GameData : SceneSingleton<GameData>
{
    public CharaParam charas;
    public AssetBlockParam asset_blocks;
    public TiledParam tileds;

    public static void DebugCreate()
    {
        // The clone is renamed to GameData below, so this check finds it on later calls;
        // Instantiate would otherwise add a suffix to the name.
        if (GameObject.Find("GameData"))
        {
            return;
        }

        var prefab = Resources.Load("Script/GameData") as GameObject;
        Instantiate(prefab, Vector3.zero, Quaternion.identity).name = "GameData";
    }

    public void Awake()
    {
        if (this != Instance)
        {
            // Destroy(this) removes only this component and leaves the duplicate GameObject in
            // place.
            Destroy(this);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    public static string GetString(int id, bool jp = true)
    {
        return string.Empty;
    }

    public CharaParam.Param GetCharaParam(int hunter_id)
    {
        // Linear search that returns the first row with a matching ID, or null when none matches.
        foreach (var n in charas.param)
        {
            if (n.ID == hunter_id)
            {
                return n;
            }
        }
        return null;
    }
}

/// <summary>
/// Table rows stored in a serialized ScriptableObject asset.
/// </summary>
public class AssetBlockParam : ScriptableObject
{
    [SerializeField] public List<Param> param = new List<Param>();

    [System.Serializable]
    public class Param
    {
        public int ID;
        public int Type;
        public int Level;
        public string Prefab;
        public string SpriteSheet;
        public string File;
        public int IsBlock;
        public string Comment;
    }
}

public class CharaParam : ScriptableObject
{
    [SerializeField] public List<Param> param = new List<Param>();

    [System.Serializable]
    public class Param
    {
        public int ID;
        public string Name;
        public int Type;
        public int HP;
        public int SP;
        public int Attack;
        public float AttackSpeed;
        public float MoveSpeed;
        public int MoveType;
        public int AttackLength;
        public string Prefab;
    }
}
