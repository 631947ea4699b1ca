/*
 * ScriptableObject asset that holds a serializable list of tile parameter rows, each with a Tiled
 * id, block type, level, file, key and comment.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TiledParam : ScriptableObject
{
    [Serializable]
    public class Param
    {
        public int TiledID;
        public int BlockType;
        public int Level;
        public string File;
        public string Key;
        public string Comment;
    }

    public List<Param> param = new List<Param>();
}
