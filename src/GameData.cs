/*
 * Keeps the player's progress (current and highest reached checkpoint, death count and total play
 * time) in one lazily created shared object whose file lives under the persistent data path. Reset
 * zeroes all four values. OnWrite and OnRead store them in one fixed binary order behind a version
 * tag, so the two methods must always be changed together.
 */
using UnityEngine;
using System;
using System.IO;
using CydaLin;

namespace Z
{
/// <summary>
/// 存档记录器。
/// </summary>
public class GameData : BinaryDataFile
{
    public GameData(string filePath) : base(filePath) {}

    public override void Reset()
    {
        _checkPointIndex    = 0;
        _maxCheckPointIndex = 0;
        deathCount          = 0;
        totalTime           = 0;
    }

    private static GameData _instance;

    /// <summary>
    /// 单例。
    /// </summary>
    public static GameData instance
    {
        get
        {
            // The object is created on first access and reused afterwards, always bound to the
            // same file path.
            if (_instance == null)
                _instance = new GameData(Application.persistentDataPath + "/SavedGame");
            return _instance;
        }
    }

    /// <summary>
    /// 当前所处检查点索引。
    /// </summary>
    public int checkPointIndex
    {
        get
        {
            return _checkPointIndex;
        }
        set
        {
            // The highest index only ever grows: setting 5 and then 2 leaves checkPointIndex at 2
            // and maxCheckPointIndex at 5.
            _checkPointIndex     = value;
            _maxCheckPointIndex  = Mathf.Max(_maxCheckPointIndex, _checkPointIndex);
        }
    }

    /// <summary>
    /// 玩家激活过的检查点的最大索引号。
    /// </summary>
    public int maxCheckPointIndex => _maxCheckPointIndex;

    int _checkPointIndex;
    int _maxCheckPointIndex;

    /// <summary>
    /// 死亡次数。
    /// </summary>
    public uint deathCount;

    /// <summary>
    /// 总时长。
    /// </summary>
    public double totalTime;

    protected override void OnRead(BinaryReader reader)
    {
        string version = reader.ReadString();

        // Any tag other than the one OnWrite emits throws, so a file in a different layout is
        // never read field by field.
        if (version != "demo0")
        {
            throw new Exception();
        }

        // The fields are read in exactly the order OnWrite writes them; the indices are stored as
        // 16-bit values, so they round-trip only while they fit the short range.
        _checkPointIndex    = reader.ReadInt16();
        _maxCheckPointIndex = reader.ReadInt16();
        deathCount          = reader.ReadUInt32();
        totalTime           = reader.ReadDouble();
    }

    protected override void OnWrite(BinaryWriter writer)
    {
        writer.Write("demo0");

        writer.Write((short)_checkPointIndex);
        writer.Write((short)_maxCheckPointIndex);
        writer.Write(deathCount);
        writer.Write(totalTime);
    }
}
}
