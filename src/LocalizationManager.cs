/*
 * Holds the game's strings in one language. init maps a Unity system language name to a short code
 * and reads every node of the XML resource Localization/strings into a dictionary by id; GetText
 * then reads the field for that code. Before init the dictionary is empty, so GetText returns each
 * id unchanged.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class LocalizationManager {
    public static LocalizationManager i = new LocalizationManager();

    string language = "en";
    Dictionary<string, XMLLocalizedStringNode> texts = new Dictionary<string, XMLLocalizedStringNode>();

    public static SystemLanguage GetApplicationSystemLanguage() {
        return Application.systemLanguage;
    }

    /* Choose the language by its system name and read the strings */
    public void init(string lan) {
        // Any name not listed, English included, gives en; Chinese and ChineseTraditional share
        // chn.
        switch (lan) {
            case "Slovak": language = "sk"; break;
            case "Spanish": language = "es"; break;
            case "Portuguese": language = "pt"; break;
            case "Italian": language = "it"; break;
            case "German": language = "de"; break;
            case "French": language = "fr"; break;
            case "Chinese":
            case "ChineseTraditional": language = "chn"; break;
            case "ChineseSimplified": language = "chns"; break;
            default: language = "en"; break;
        }

        var serializer = new XmlSerializer(typeof(XMLLocalizedStringContainer));
        string xml = Resources.Load<TextAsset>("Localization/strings").text;
        var container = (XMLLocalizedStringContainer)serializer.Deserialize(new StringReader(xml));

        // Clearing first lets a later init replace the strings; a repeated id keeps its last node.
        texts.Clear();
        foreach (var node in container.xmlLocalizedStringNodes) texts[node.id] = node;
        Log.State("Localization: " + language + ", " + texts.Count + " strings");
    }

    public string GetLanguage() {
        return language;
    }

    /* Text in the current language, English where it has none */
    public string GetText(string id) {
        XMLLocalizedStringNode node;
        if (!texts.TryGetValue(id, out node)) {
            Log.Warning("Missing text: " + id);
            // An unknown id is logged and returned as the text itself.
            return id;
        }

        string text;
        switch (language) {
            case "sk": text = node.sk; break;
            case "es": text = node.es; break;
            case "pt": text = node.pt; break;
            case "it": text = node.it; break;
            case "de": text = node.de; break;
            case "fr": text = node.fr; break;
            case "chn": text = node.chn; break;
            case "chns": text = node.chns; break;
            default: text = node.en; break;
        }
        // A null or empty translation falls back to English: in Spanish, a node with an empty es
        // gives node.en.
        return string.IsNullOrEmpty(text) ? node.en : text;
    }
}
