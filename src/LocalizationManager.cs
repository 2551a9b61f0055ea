/*
 * Loads a key/value JSON language file from the streaming assets folder into a dictionary and
 * serves text by key. LoadLocalizedText resets the dictionary and starts a coroutine that reads
 * the file, using a web request when the path has a scheme and the disk otherwise. A successful
 * read is then parsed, which sets the finished flag. Awake keeps one persistent instance in the
 * static field, and the path and raw text pass between coroutine and parser through static fields.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// This is the shape JsonUtility expects: a top-level object whose items array holds key/value
/// pairs.
/// </summary>
[System.Serializable]
public class LocalizationData
{
    public LocalizationItem[] items;
}

[System.Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}

public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance;

    private Dictionary<string, string> localizedText;
    private string missingTextString = "Localized text not found";

    private bool isReady = false;
    private bool isFinished = false;

    private bool deepDebug = false;

    // Data being imported
    public static string fileToRead = string.Empty;
    public static string readResult = string.Empty;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);

        isReady = true;
    }

    public void LoadLocalizedText(string fileName)
    {
        // A new load starts from an empty dictionary and clears isFinished, so callers wait on
        // GetIsFinished while the file is still being read.
        localizedText = new Dictionary<string, string>();
        isFinished = false;

        fileToRead = Path.Combine(Application.streamingAssetsPath, fileName);

        StartCoroutine(ReadInFile());

    }

    public void ParseLocalizedText()
    {
        localizedText = new Dictionary<string, string>();

        string dataAsJson = readResult.Trim();

        LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(dataAsJson);

        for (int ii = 0; ii < loadedData.items.Length; ii++)
        {
            // Dictionary.Add throws on a repeated key, so each key must appear only once in the
            // file.
            localizedText.Add(loadedData.items[ii].key, loadedData.items[ii].value);
        }

        if (deepDebug)
            Debug.Log("[LM] Data loaded, language dictionary contains: " + localizedText.Count + " entries");

        isFinished = true;

    }

    public string GetLocalizedValue(string key)
    {
        string result = missingTextString;

        if (localizedText.ContainsKey(key))
        {
            result = localizedText[key];
        }
        else
        {
            // Unknown keys fall back to the file's defaultText entry, so the file needs one.
            result = localizedText["defaultText"];
        }

        return result;
    }

    public bool GetIsAwake()
    {
        return isReady;
    }

    public bool GetIsFinished()
    {
        return isFinished;
    }

    public int GetLocalizedTextCount()
    {
        return localizedText.Count;
    }

    private IEnumerator ReadInFile()
    {
        readResult = string.Empty;

        bool readError = false;

        // File cannot open a path that carries a scheme, so WWW fetches it instead and is polled
        // once per frame until done.
        if (fileToRead.Contains("://"))
        {
            WWW www = new WWW(fileToRead);
            while (!www.isDone)
            {
                yield return null;
            }

            if (www.error == null || www.error == string.Empty)
            {
                readResult = www.text;
            }
            else
            {
                Debug.LogError("<color=red>[LM] Could not read language file!</color>");
                readError = true;
            }
            www.Dispose();
        }
        else if (File.Exists(fileToRead))
        {
            readResult = File.ReadAllText(fileToRead);
        }
        else
        {
            Debug.LogError("<color=red>[LM] Cannot find language file!</color>");
            readError = true;
        }

        // On a read error the parser is skipped, so isFinished stays false and readResult stays
        // empty.
        if (!readError)
        {
            ParseLocalizedText();
        }

    }

}
