/*
 * Keeps a table of texture paths with their width and height, loaded from and saved to JSON text
 * through PropertyBinder. LoadFromFile returns an empty table when the file is missing. Refresh
 * updates the entry with a given path, or appends a new one. RemoveAbsent drops entries whose
 * resource check fails and then sorts the table by path. SaveToFile writes the JSON with each
 * table object on its own line. The static fields name the primary database file and the SD and HD
 * derivative ones under assets/resources.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Logic;

namespace Graphics
{

public class TextureResourceMetadataList
{
    static public readonly string PrimaryTexturesDBName = "textures_db";
    static public readonly string DerivativeTexturesDBName = "atlas_textures_db";
    static public readonly string PrimaryTexturesDBPath = "assets/resources/" + TextureResourceMetadataList.PrimaryTexturesDBName + ".txt";
    static public readonly string DerivativeTexturesDBPathSD = "assets/resources/sd/" + TextureResourceMetadataList.DerivativeTexturesDBName + ".txt";
    static public readonly string DerivativeTexturesDBPathHD = "assets/resources/hd/" + TextureResourceMetadataList.DerivativeTexturesDBName + ".txt";

    // ------------------------------------------------------------------------
    // load / save

    public static TextureResourceMetadataList LoadFromFile(string filePath)
    {
        // A missing file gives an empty table rather than an error; otherwise the whole text is
        // parsed as JSON by the constructor.
        if (File.Exists(filePath)) {
            StreamReader io = File.OpenText(filePath);
            string jsonText = io.ReadToEnd();
            io.Close();

            return new TextureResourceMetadataList(jsonText);
        }
        return new TextureResourceMetadataList(); // empty
    }

    public void SaveToFile(string filePath)
    {
        string jsonText = PropertyBinder.writeDataModel_Json(data).ToJson();
        // Puts each array element on its own line; [{a},{b}] becomes "[\n{a},\n{b}\n]".
        jsonText = jsonText.Replace("},{", "},\n{");
        jsonText = jsonText.Replace("[{", "[\n{");
        jsonText = jsonText.Replace("}]", "}\n]");

        // StreamWriter with only a path overwrites any existing file.
        var file = new StreamWriter(filePath);
        file.Write(jsonText);
        file.Close();
    }
    
    // ------------------------------------------------------------------------
    // access

    public void Refresh(string path, Texture2D texture)
    {
        bool found = false;
        // Linear search on the exact path string; only the first match is updated.
        for (int i = 0; i < data.mTable.Count; ++i) {
            if (data.mTable[i].path == path) {
                data.mTable[i].Refresh(texture); found = true;
                break;
            }
        }
        if (!found) {
            data.mTable.Add(new Metadata(path, texture));
        }
    }

    public int RemoveAbsent(Func<string, bool> isResourceExists)
    {
        int oldCount = data.mTable.Count;
        // Walks backward and fills a removed slot with the last element, which has already been
        // checked. This scrambles the order, and the sort below restores it.
        for (int i = data.mTable.Count - 1; i >= 0; i--) {
            if (!isResourceExists(data.mTable[i].path)) {
                data.mTable[i] = data.mTable[data.mTable.Count - 1];
                data.mTable.RemoveAt(data.mTable.Count - 1);
            }
        }
        // string.CompareTo is culture-sensitive, so the order follows the current culture. The
        // return value is the number of entries removed.
        data.mTable.Sort((l, r) => l.path.CompareTo(r.path));
        return oldCount - data.mTable.Count;
    }

    public void ForEach(Action<Metadata> action)
    {
        data.mTable.ForEach(action);
    }

    // ------------------------------------------------------------------------

    [DataModel]
    public class Metadata
    {
        [DataModelProperty(0)] public string path;
        [DataModelProperty(1)] public int width;
        [DataModelProperty(2)] public int height;

        public Metadata() {}
        /// <summary>
        /// New entries take their size from the texture immediately.
        /// </summary>
        public Metadata(string path, Texture2D texture)
        {
            this.path = path;
            Refresh(texture);
        }
        public void Refresh(Texture2D texture)
        {
            this.width = texture.width; this.height = texture.height;
        }
    }

    [DataModel]
    public class DATA
    {
        [DataModelProperty(0)] public List<Metadata> mTable = new List<Metadata>();
    }

    // ------------------------------------------------------------------------

    public TextureResourceMetadataList(string jsonText) {
        // The text is first parsed by JsonExtention.getJsonData and then mapped onto DATA.
        data = PropertyBinder.readDataModel_Json<DATA>(JsonExtention.getJsonData(jsonText));
    }
    /// <summary>
    /// Used by LoadFromFile when there is no file to read.
    /// </summary>
    private TextureResourceMetadataList() {
        data = new DATA();
    }

    // ------------------------------------------------------------------------

    private DATA data;
}

}
