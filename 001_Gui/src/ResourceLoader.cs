/*
 * Loads XML data stored as TextAsset resources under the "data/" prefix. The data is parsed either
 * into Storage.CStorageFolder trees or into bare XmlNode roots. The helpers release the resource
 * handles they obtain once parsing is done. The exception is loadData(name), which returns the
 * handle itself to its caller.
 */
using UnityEngine;
using System.Xml;

public static class ResourceLoader 
{
    
    static ResourceLoader() 
    {
    }

    #region Data resource loaders
    
    /// <summary>
    /// Creates the result folder only when the first asset appears. With no assets it returns null
    /// and adds nothing to the parent folder. Every asset found is parsed into that same folder.
    /// The finally block releases all handles even when parsing throws.
    /// </summary>
    private static Storage.CStorageFolder _loadDataHelper( string path, string name, Storage.CStorageFolder folder, bool addRoot, bool rootFilename )
    {
        Storage.CStorageFolder outValue = null;
        Resource<TextAsset>[] arrays = Resource.GetAll<TextAsset>(path);
        try
        {
            if (arrays != null)
            {
                foreach (Resource<TextAsset> resource in arrays)
                {
                    if (null == outValue)
                    {
                        outValue = new Storage.CStorageFolder(name);
						if (null != folder)
						{
                        	folder.AddItem(outValue);
						}
                    }
                    LoadFromXML(outValue, resource, addRoot, rootFilename);
                }
            }
        }
        finally
        {
            if (arrays != null)
            {
                foreach (Resource<TextAsset> resource in arrays)
                {
                    resource.Release();
                }
                arrays = null;
            }
        }
        return outValue;
    }

    private static Resource<TextAsset> _loadDataHelper( string path )
    {
        return Resource.Get<TextAsset>(path);
    }
    
    private static XmlNode _loadDataXmlHelper( string path )
    {
        // Disposing the handle after parsing does not affect the returned node, which belongs to
        // the XmlDocument built from the text.
        using (Resource<TextAsset> res = _loadDataHelper(path))
        {
            return LoadFromXML(res);
        }
    }

    public static void LoadFromXML( Storage.CStorageFolder fld, Resource<TextAsset> textResource, bool addRoot, bool rootFilename )
    {
        XmlDocument xmlDoc = new XmlDocument();
        TextAsset textAsset = textResource.Value();
        xmlDoc.LoadXml(textAsset.text);
        XmlNode root = xmlDoc.FirstChild;
        // Skips the first node, assuming it is the XML declaration. Like the string overload,
        // falls back to the first node when the document has only one top-level node.
        if (root.NextSibling != null)
            root = root.NextSibling;
        Storage.CStorageFolder parseTo = fld;
        // With addRoot the XML goes into a new unnamed child folder of fld rather than into fld
        // itself.
        if (addRoot) 
        {
            Storage.CStorageFolder newFld = new Storage.CStorageFolder();
            fld.AddItem(newFld);
            parseTo = newFld; 
        }
        // A failed Deserialize is only logged; the caller still receives the partly filled folder.
        if (!parseTo.Deserialize(root))
            Log.e( "ModuleCore._loadData: Error loading "+ textAsset.name );
        // Renames the target folder, which is the new child folder when addRoot is set, to the
        // asset's name.
        if (rootFilename)
            parseTo.Name = textAsset.name;  
    }
	
    public static System.Xml.XmlNode LoadFromXML( Resource<TextAsset> textResource )
    {
        if (null == textResource) 
        {
            // A null handle yields null instead of an exception.
            return null;
        }
        TextAsset textAsset = textResource.Value();
        return LoadFromXML(textAsset.text);
    }

    public static System.Xml.XmlNode LoadFromXML( string strData )
    {
        // Empty text yields null; malformed XML makes XmlDocument.LoadXml throw.
        if (string.IsNullOrEmpty(strData))
            return null;
        
        System.Xml.XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml( strData );
        System.Xml.XmlNode root = xmlDoc.FirstChild;
        if (root.NextSibling != null)
            root = root.NextSibling;

        return root;
    }
    
    public static Storage.CStorageFolder loadData( string name, Storage.CStorageFolder folder, bool addRoot, bool rootFilename )
    {
        string fullPath = "data/" + name;
        return _loadDataHelper(fullPath, name, folder, addRoot, rootFilename);
    }
	
    public static Resource<TextAsset> loadData( string name )
    {
        string fullPath = "data/" + name;
        return _loadDataHelper(fullPath);
    }

    public static XmlNode loadDataXml( string name )
    {
        string fullPath = "data/" + name;
        return _loadDataXmlHelper(fullPath);
    }

    #endregion   
    
    
        
}
