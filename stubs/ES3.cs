// Replacement for Easy Save 3's ES3 (not the asset itself): the three members the game calls,
// written from those callers. Values really persist: one JSON file in
// Application.persistentDataPath, public fields included; a missing file or key gives the default.
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public static class ES3
{
    static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true };

    static string FilePath => Path.Combine(Application.persistentDataPath, "es3-save.json");

    static JsonObject ReadFile()
        => File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)) as JsonObject ?? new JsonObject() : new JsonObject();

    public static void Save<T>(string key, T value)
    {
        var root = ReadFile();
        root[key] = JsonSerializer.SerializeToNode(value, s_options);
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, root.ToJsonString());
    }

    public static T Load<T>(string key, T defaultValue)
    {
        var node = ReadFile()[key];
        return node == null ? defaultValue : node.Deserialize<T>(s_options);
    }

    public static void DeleteFile()
    {
        if (File.Exists(FilePath)) File.Delete(FilePath);
    }
}
