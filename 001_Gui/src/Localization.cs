/*
 * MonoBehaviour that points the shared TextManager at the "localization/" resource path and
 * forwards Load(language) to it.
 */
using UnityEngine;
using Common;

public class Localization : MonoBehaviour
{
    public Localization()
    {
        _texts = TextManager.Singleton;
        _texts.ResourcePath = "localization/";
    }

    public string language = "ru_RU";

    public bool Load(string language)
    {
        return _texts.Load(language);
    }

    static private TextManager _texts = null;
}
