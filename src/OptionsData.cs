/*
 * Stores player options (language, stick inversion, vibration and the two sensitivities) in a
 * line-based text file, reached through a lazily created shared object under the persistent data
 * path. OnWrite emits a header line before each value, and OnRead skips those headers by position.
 * The order of the lines, not their header text, decides which value is which, so the two methods
 * must be changed together.
 */
using System;
using System.IO;
using UnityEngine;

namespace Z
{
/// <summary>
/// 游戏设置存档记录器。
/// </summary>
public class OptionsData : CydaLin.TextDataFile
{
    public Language language;                   // Language.Unknown
    public bool invertXAxis;                    // false
    public bool invertYAxis;                    // false
    public bool controllerVibration;            // true
    public float controllerSensitivity;         // 1.0
    public float mouseSensitivity;              // 1.0

    public OptionsData(string filePath) : base(filePath) {}

    public override void Reset()
    {
        language                = Language.Unknown;
        invertXAxis             = false;
        invertYAxis             = false;
        controllerVibration     = true;
        controllerSensitivity   = 1;
        mouseSensitivity        = 1;
    }

    protected override void OnWrite(StreamWriter writer)
    {
        writer.WriteLine("> Version");
        writer.WriteLine("demo0");

        writer.WriteLine("> Language");
        // Enum and bool values are written as their name text, such as True, which is the form
        // Enum.Parse and bool.Parse expect when the file is read back.
        writer.WriteLine(language);
        writer.WriteLine("> Invert X Axis");
        writer.WriteLine(invertXAxis);
        writer.WriteLine("> Invert Y Axis");
        writer.WriteLine(invertYAxis);
        writer.WriteLine("> Controller Vibration");
        writer.WriteLine(controllerVibration);
        writer.WriteLine("> Controller Sensitivity");
        // Writing a float and float.Parse both follow the current culture's number format.
        writer.WriteLine(controllerSensitivity);
        writer.WriteLine("> Mouse Sensitivity");
        writer.WriteLine(mouseSensitivity);
    }

    protected override void OnRead(StreamReader reader)
    {
        // Each bare ReadLine discards a header line; the header text itself is never checked.
        reader.ReadLine();
        string version = reader.ReadLine();

        if (version != "demo0")
        {
            throw new Exception();
        }

        reader.ReadLine();
        // The language name is matched ignoring case; an unknown name or a missing line makes
        // Parse throw, as does any malformed bool or float below.
        language = (Language)Enum.Parse(typeof(Language), reader.ReadLine(), true);
        reader.ReadLine();
        invertXAxis = bool.Parse(reader.ReadLine());
        reader.ReadLine();
        invertYAxis = bool.Parse(reader.ReadLine());
        reader.ReadLine();
        controllerVibration = bool.Parse(reader.ReadLine());
        reader.ReadLine();
        controllerSensitivity = float.Parse(reader.ReadLine());
        reader.ReadLine();
        mouseSensitivity = float.Parse(reader.ReadLine());
    }

    private static OptionsData _instance;

    /// <summary>
    /// 单例变量。
    /// </summary>
    public static OptionsData instance
    {
        get
        {
            if (_instance == null)
                _instance = new OptionsData(Application.persistentDataPath + "/Options");
            return _instance;
        }
    }
}
}
